/*
 * Holds the sect exp cost for one sect grade.
 */
namespace Game.Config
{
    public class SectGradeInfo
    {
        public SectGradeInfo() { }
        public int grade { get; set; }
        public int cost_sect_exp { get; set; }
    }
}
