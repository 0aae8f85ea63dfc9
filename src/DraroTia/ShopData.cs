using Game.Config;
using Swift.Lib;

namespace DraroTia
{
    /// <summary>
    /// A good on sale in one of the shops ("type"): the ShopInfo row "id" (its goods, price and cost type).
    /// </summary>
    public class ShopData : Entity
    {
        public ShopInfo Info { get { return ConfigMgr.Instance.GetShopInfo(Data.QueryInt("id")); } }
    }
}
