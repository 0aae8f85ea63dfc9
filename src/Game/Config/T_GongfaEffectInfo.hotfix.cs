/*
 * Holds one gongfa effect row for a grade and floor: reward, effect text, gongfa point, key point
 * and item count columns, plus a score, with no logic.
 */
namespace Game.Config
{
    public class GongfaEffectInfo
    {
        public GongfaEffectInfo() { }
        public int id { get; set; }
        public int grade { get; set; }
        public int floor { get; set; }
        public int reward { get; set; }
        public string effect_desc { get; set; }
        public int gongfa_point { get; set; }
        public int key_point { get; set; }
        public int item_num { get; set; }
        public int score { get; set; }
    }
}
