/*
 * Holds one gongfa row: id, display name, grade and an int condition, with no logic of its own.
 */
namespace Game.Config
{
    public class GongfaInfo
    {
        public GongfaInfo() { }
        public int id { get; set; }
        public string name { get; set; }
        public int grade { get; set; }
        public int condition { get; set; }
     
    }
}
