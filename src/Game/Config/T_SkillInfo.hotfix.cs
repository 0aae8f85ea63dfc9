/*
 * Holds one skill row and SkillCategoryDefine, whose GetName gives display text for category codes
 * 0 to 3. Codes 1, 2 and 3 carry the same text here as in DamageTypeDefine, but this switch also
 * names 0.
 */
namespace Game.Config
{
    public class SkillInfo
    {
        public SkillInfo() { }
        public int id { get; set; }
        public int group { get; set; }
        public string name { get; set; }
        public int category { get; set; }
        public int damage_type { get; set; }
        public int rank { get; set; }
        public int grade { get; set; }
        public int need_item { get; set; }
        public int vitality { get; set; }
        public int understand { get; set; }
        public int effect_type { get; set; }
        /// <summary>
        /// Each stat ratio (agi, str, magi) comes with its own _ratio_type int column; attack_ratio
        /// has none.
        /// </summary>
        public int attack_ratio { get; set; }
        public int agi_ratio { get; set; }
        public int agi_ratio_type { get; set; }
        public int str_ratio { get; set; }
        public int str_ratio_type { get; set; }
        public int magi_ratio { get; set; }
        public int magi_ratio_type { get; set; }
        public int add_damage { get; set; }
        /// <summary>
        /// Buff columns are raw strings and are not parsed in this class.
        /// </summary>
        public string self_buff { get; set; }
        public string enemy_buff { get; set; }
        public int script { get; set; }
        public int combo_update_type { get; set; }
        public int combo_update_effect { get; set; }
        public int ignore_defense { get; set; }
        public int ignore_dodge { get; set; }
        public string desc { get; set; }
        public string guide { get; set; }
        public string label { get; set; }
        public int icon { get; set; }
        public int exp { get; set; }
        public int reward_id { get; set; }
        public string reward_desc { get; set; }
    }

    public static class SkillCategoryDefine
    {
        public const int None = 0;
        public const int Surgery = 1;
        public const int Weapon = 2;
        public const int Magic = 3;

        /// <summary>
        /// Matches the literals 0 to 3, which equal the constants above: GetName(0) returns "奇术",
        /// GetName(2) returns "兵器", and any other value returns string.Empty.
        /// </summary>
        public static string GetName(int category)
        {
            switch (category)
            {
                case 0:
                    return "奇术";
                case 1:
                    return "外功";
                case 2:
                    return "兵器";
                case 3:
                    return "内功";
                default:
                    return string.Empty;
            }
        }
    }
}
