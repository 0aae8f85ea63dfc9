/*
 * Holds one NPC row: name, rank, camp, icon, grade and description, an int chief column, and a
 * fight_id column.
 */
namespace Game.Config
{
    public class NpcInfo
    {
        public NpcInfo() { }

        public int id { get; set; }
        public string name { get; set; }
        public int rank { get; set; }
        public int camp { get; set; }
        public int icon { get; set; }
        public int grade { get; set; }
        public string desc { get; set; }
        public int chief { get; set; }
        public int fight_id { get; set; }
    }
}
