/*
 * Holds one equipment bonus row: for each of six stats (hp, attack, defend, agi, str, mag) a flat
 * add_ value and an _percent value, both plain ints, plus an id and a score. No logic runs here.
 */
namespace Game.Config
{
    public class EquipPropInfo
    {
        public EquipPropInfo() { }
        public int id { get; set; }
        public int add_hp { get; set; }
        public int add_attack { get; set; }
        public int add_defend { get; set; }
        public int add_agi { get; set; }
        public int add_str { get; set; }
        public int add_mag { get; set; }
        public int add_hp_percent { get; set; }
        public int add_attack_percent { get; set; }
        public int add_defend_percent { get; set; }
        public int add_agi_percent { get; set; }
        public int add_str_percent { get; set; }
        public int add_mag_percent { get; set; }
        public int score { get; set; }

    }
}
