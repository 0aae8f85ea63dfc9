/*
 * Holds one report row: description text, an int type and an int target.
 */
namespace Game.Config
{
    public class ReportInfo
    {
        public ReportInfo() { }
        public int id { get; set; }
        public string desc { get; set; }
        public int type { get; set; }
        public int target { get; set; }
        
    }
}
