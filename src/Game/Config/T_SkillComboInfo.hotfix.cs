/*
 * Holds one skill combo row with used, now and probability int columns.
 */
namespace Game.Config
{
    public class SkillComboInfo
    {
        public SkillComboInfo() { }
        public int id { get; set; }
        public int used { get; set; }
        public int now { get; set; }
        public int probability { get; set; }

    }
}
