using Swift.Lib;

namespace DraroTia
{
    public static class BonusUtil
    {
        /// <summary>
        /// One reward as the server sends it in "bonusLst": type, amount, and the hero or item id.
        /// </summary>
        public static Dbase BuildBonus(int type, int count, int para)
        {
            var bonus = new Dbase();
            bonus["type"] = type;
            bonus["num"] = count;
            bonus["para"] = para;
            return bonus;
        }
    }
}
