/*
 * Holds one skill tree node: floor, skill group, name, an initial column, and item id and count
 * columns.
 */
namespace Game.Config
{
    public class SkillTreeInfo
    {
        public SkillTreeInfo() { }
        public int id { get; set; }
        public int floor { get; set; }
        public int skill_group { get; set; }
        public string name { get; set; }
        public int initial { get; set; }
        public int item_id { get; set; }
        public int item_num { get; set; }

    }
}
