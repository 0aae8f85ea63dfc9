/*
 * Holds one shop row: page and goods, lower and upper bounds, a weight, a loot id, and the cost
 * type and amount.
 */
namespace Game.Config
{
    public class ShopInfo
    {
        public ShopInfo() { }

        public int id { get; set; }
        public int page { get; set; }
        public int goods { get; set; }
        public int lower { get; set; }
        public int upper { get; set; }
        public int weight { get; set; }
        public int loot_id { get; set; }
        public int cost_type { get; set; }
        public int cost_num { get; set; }
    }
}
