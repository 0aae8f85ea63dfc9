/*
 * Holds a key-point row tied to a gongfa by gongfa_id and to a floor, with its reward id and
 * effect text.
 */
namespace Game.Config
{
    public class GongfaKeyPInfo
    {
        public GongfaKeyPInfo() { }
        public int id { get; set; }
        public int gongfa_id { get; set; }
        public int floor { get; set; }
        public int reward { get; set; }
        public string effect_desc { get; set; }
    }
}
