using Swift.Lib;

namespace DraroTia
{
    public class HeroMgr : Container<Hero>
    {
        /// <summary>
        /// The player's own hero.
        /// </summary>
        public string GetHeroToken()
        {
            foreach (var hero in Values)
                return hero.Token;
            return null;
        }
    }

    /// <summary>
    /// A hero: its table id ("id") and its equipment ("equip": slot number as a string -> item
    /// token).
    /// </summary>
    public class Hero : Entity
    {
        public int id { get { return Data.QueryInt("id"); } }

        public Dbase Equip { get { return Data.QueryDbase("equip") ?? new Dbase(); } }

        public bool HasEquip(int index)
        {
            return !string.IsNullOrEmpty(Equip.QueryString(index.ToString()));
        }

        public bool HasEquip(string token)
        {
            foreach (var kv in Equip)
                if (token == kv.Value as string)
                    return true;
            return false;
        }
    }
}
