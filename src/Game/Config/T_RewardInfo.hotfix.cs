/*
 * Holds one reward line keyed by index, with reward_id as a separate column, plus a type, result
 * id and count.
 */
namespace Game.Config
{
    public class RewardInfo
    {
        public RewardInfo() { }
        public int index { get; set; }
        public int reward_id { get; set; }
        public int reward_type { get; set; }
        public int reward_result_id { get; set; }
        public int reward_count { get; set; }
    }
}
