/*
 * Holds one loot type row: id, name and description text.
 */
namespace Game.Config
{
    public class LootTypeInfo
    {
        public LootTypeInfo() { }

        public int id { get; set; }
        public string name { get; set; }
        public string desc { get; set; }
    }
}
