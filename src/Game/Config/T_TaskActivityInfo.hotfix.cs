/*
 * Holds one activity reward row: activity type, the amount needed and a loot id.
 */
namespace Game.Config
{
    public class TaskActivityInfo
    {
        public TaskActivityInfo() { }

        public int id { get; set; }
        public int activity_type { get; set; }
        public int activity_need { get; set; }
        public int loot_id { get; set; }
    }
}
