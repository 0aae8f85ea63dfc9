/*
 * Holds one lottery reward step: times, loot id and the id of the next row.
 */
namespace Game.Config
{
    public class LotteryRewardsInfo
    {
        public LotteryRewardsInfo() { }
        public int id { get; set; }
        public int next_id { get; set; }
        public int times { get; set; }
        public int loot_id { get; set; }
    }
}
