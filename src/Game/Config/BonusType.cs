/*
 * Fixed reward type ids, with GetBonusName reading a type's display name from the loot-type table.
 */
namespace Game.Config
{
    /// <summary>
    /// Reward types are loot types: their names come from LootTypeInfo.
    /// </summary>
    public static class BonusType
    {
        public const int Gem = 1;
        public const int Money = 3;
        public const int DisbandCoin = 8;
        public const int GongfaPoint = 12;
        public const int Hero = 21;
        public const int Item = 22;
        public const int SkillExp = 24;
        public const int Fatigue = 100;

        public static string GetBonusName(int type)
        {
            var info = ConfigMgr.Instance.GetLootTypeInfo(type);
            // A type missing from the table yields an empty string rather than null, so callers
            // can display the result directly.
            return info == null ? string.Empty : info.name;
        }
    }
}
