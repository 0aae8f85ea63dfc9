/*
 * Holds one task row: type, main group, a pre_id, description, effect type and parameter,
 * requirement, unlock, reward id and sort order, all plain columns.
 */
namespace Game.Config
{
    public class TaskInfo
    {
        public TaskInfo() { }

        public int id { get; set; }
        public int task_type { get; set; }
        public int main_group { get; set; }
        public int pre_id { get; set; }
        public string task_desc { get; set; }
        public int effect_type { get; set; }
        public int effect_para { get; set; }
        public int task_require { get; set; }
        public int unlock { get; set; }
        public int reward_id { get; set; }
        public int sort { get; set; }
    }
}
