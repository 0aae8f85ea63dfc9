/*
 * Holds one row linking an rg_id to a loot id, with description text.
 */
namespace Game.Config
{
    public class RoleGrowInfo
    {
        public RoleGrowInfo() { }

        public int id { get; set; }
        public int rg_id { get; set; }
        public int loot { get; set; }
        public string desc { get; set; }
    }
}
