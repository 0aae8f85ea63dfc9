using Swift.Lib;

namespace DraroTia
{
    /// <summary>
    /// A good on sale in one of the shops ("type").
    /// </summary>
    public class ShopData : Entity
    {
    }
}
