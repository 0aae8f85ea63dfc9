namespace Game
{
    /// <summary>
    /// 商城分页的跳转 id，接在商城页签 eJumpTab.Shop 之后（"0&amp;2&amp;202" 打开散伙币分页）。
    /// </summary>
    public enum JumpType
    {
        JumpShopMoney = 201,
        JumpShopSectJu = 202,
        JumpShopGem = 203,
    }
}
