/*
 * Holds one guide row: id, group, description text and an int replace column.
 */
namespace Game.Config
{
    public class GuideInfo
    {
        public GuideInfo() { }

        public int id { get; set; }
        public int group { get; set; }
        public string desc { get; set; }
        public int replace { get; set; }
    }
}
