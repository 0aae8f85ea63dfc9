/*
 * Holds one loot row: the loot id and group it belongs to, a type and result id with a count, and
 * a rate level with bottom and top bounds as ints.
 */
namespace Game.Config
{
    public class LootInfo
    {
        public LootInfo() { }

        public int index { get; set; }
        public int lootid { get; set; }
        public int lootgroup { get; set; }
        public int loottype { get; set; }
        public int lootresultid { get; set; }
        public int lootcount { get; set; }
        public int lootratelevel { get; set; }
        public int lootratebottom { get; set; }
        public int lootratetop { get; set; }
    }
}
