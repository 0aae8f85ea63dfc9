/*
 * Holds one rank row: name and color text, sign art ids, grade and skill level caps, loot
 * cooldown, a float star_value, and two requirement strings left unparsed.
 */
namespace Game.Config
{
    public class RankInfo
    {
        public RankInfo() { }
        public int rank { get; set; }
        public string name { get; set; }
        public string color { get; set; }
        public int sign_bg { get; set; }
        public int sign_icon { get; set; }
        public int grade_limit { get; set; }
        public string ordinary_required { get; set; }
        public string special_required { get; set; }
        public int skill_grade { get; set; }
        public int loot_cd { get; set; }
        public int skill_level_limit { get; set; }
        public float star_value { get; set; }

    }
}
