// Stand-in of the game server: a new account's player, made from the tables.
using DraroTia;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        private static readonly int[] ShopTypes = { };

        private static PlayerData NewPlayer()
        {
            var p = new PlayerData();
            p.Profile.Set("name", string.Empty);
            p.HeroMgr.Apply(new Dbase("token", NewKey()) { ["id"] = 1 });
            return p;
        }
    }
}
