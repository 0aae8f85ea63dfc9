/*
 * Holds one lottery row with type and quality, lower and upper limit ints, and the loot id it
 * points to.
 */
namespace Game.Config
{
    public class LotteryInfo
    {
        public LotteryInfo() { }
        public int id { get; set; }
        public int type { get; set; }
        public int quality { get; set; }
        public int lower_limit { get; set; }
        public int upper_limit { get; set; }
        public int loot_id { get; set; }
    }
}
