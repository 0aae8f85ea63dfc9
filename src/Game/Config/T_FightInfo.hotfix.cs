/*
 * Holds one fight stat row and maps damage type codes to display text. The row has base stats,
 * three resistances, skill slots with combo columns, neili, and further int combat columns.
 * DamageTypeDefine.GetName turns a code into a label and returns an empty string for anything it
 * does not match.
 */
namespace Game.Config
{
    public class FightInfo
    {
        public FightInfo() { }

        public int id { get; set; }
        /// <summary>
        /// 生命
        /// </summary>
        public int hp { get; set; }
        /// <summary>
        /// 攻击
        /// </summary>
        public int attack { get; set; }
        /// <summary>
        /// 防御
        /// </summary>
        public int defend { get; set; }

        public int agi { get; set; }
        public int str { get; set; }
        public int mag { get; set; }

        public int weapon_resistance { get; set; }
        public int surgery_resistance { get; set; }
        public int magic_resistance { get; set; }

        public int skill_1 { get; set; }
        public int skill_2_combo { get; set; }
        public int skill_2 { get; set; }
        public int skill_3_combo { get; set; }
        public int skill_3 { get; set; }
        public int neili { get; set; }

        public int quick { get; set; }
        public int hit { get; set; }
        public int dodge { get; set; }
        public int block { get; set; }
        public int ctc { get; set; }
        public int ctcp { get; set; }
    }

    public static class DamageTypeDefine
    {
        public const int None = 0;
        public const int Weapon = 2;
        public const int Surgery = 1;
        public const int Magic = 3;

        /// <summary>
        /// Matches the constants, so GetName(2) returns the weapon label "兵器" and GetName(1)
        /// returns "外功"; Surgery is 1 and Weapon is 2 despite the declaration order. None (0) and
        /// every other value fall to default and give string.Empty, never null.
        /// </summary>
        public static string GetName(int dt)
        {
            switch (dt)
            {
                case Weapon:
                    return "兵器";
                case Surgery:
                    return "外功";
                case Magic:
                    return "内功";
                default:
                    return string.Empty;
            }
        }
    }
}
