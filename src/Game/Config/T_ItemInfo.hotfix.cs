/*
 * Holds one item row and two sets of int codes, ItemTypeDefine and ItemSubTypeDefine. Each set has
 * a GetName switch that returns Chinese display text, or string.Empty for any code it does not
 * list.
 */
namespace Game.Config
{
    public class ItemInfo
    {
        public ItemInfo() { }

        public int id { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public int sub_type { get; set; }
        public int rank { get; set; }
        public int limit { get; set; }
        public int stacked { get; set; }
        public int usable { get; set; }
        public int once { get; set; }
        public int relation { get; set; }
        public string desc { get; set; }
        public int icon { get; set; }
        public int level_id { get; set; }
        public int route_group { get; set; }
    }

    /// <summary>
    /// Codes 1 to 6 are consecutive, then Equip and RTool jump to 100 and 101; nothing from 7 to 99
    /// has a label.
    /// </summary>
    public static class ItemTypeDefine
    {
        public const int EXP = 1;
        public const int Consume = 2;
        public const int Spirit = 3;
        public const int RandomHero = 4;
        public const int TimeItem = 5;
        public const int Drug = 6;
        public const int Equip = 100;
        public const int RTool = 101;

        /// <summary>
        /// Example: GetName(100) returns "装备" (equipment) and GetName(7) returns string.Empty;
        /// RTool's label reads as an unknown item.
        /// </summary>
        public static string GetName(int val)
        {
            switch (val)
            {
                case EXP:
                    return "经验";
                case Consume:
                    return "消耗品";
                case Spirit:
                    return "残片";
                case RandomHero:
                    return "英雄随机卡";
                case TimeItem:
                    return "时间道具";
                case Drug:
                    return "内力丹药";
                case Equip:
                    return "装备";
                case RTool:
                    return "未知道具";
                default:
                    return string.Empty;
            }
        }
    }
    /// <summary>
    /// Six sub type codes, 1 to 6; 0 and anything above 6 have no label.
    /// </summary>
    public static class ItemSubTypeDefine
    {
        public const int Weapon = 1;
        public const int Armor = 2;
        public const int Treasure = 3;
        public const int Decoration = 4;
        public const int Hidden = 5;
        public const int Book = 6;

        /// <summary>
        /// Labels follow the switch, not the constant names: Treasure returns "护腕" (wrist guard)
        /// and Decoration returns "鞋子" (shoes). Any value the switch does not match gives
        /// string.Empty.
        /// </summary>
        public static string GetName(int val)
        {
            switch (val)
            {
                case Weapon:
                    return "武器";
                case Armor:
                    return "防具";
                case Treasure:
                    return "护腕";
                case Decoration:
                    return "鞋子";
                case Hidden:
                    return "暗器";
                case Book:
                    return "秘籍";
                default:
                    return string.Empty;
            }
        }
    }
}
