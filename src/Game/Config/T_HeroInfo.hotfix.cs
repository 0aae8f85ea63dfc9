/*
 * Holds one hero definition row: identity columns (group, name, rank, camp, type, icon, dialogue),
 * a first skill id, and, for each of six stats, an int starting value and a float growth value.
 */
namespace Game.Config
{
    public class HeroInfo
    {
        public HeroInfo() { }

        public int id { get; set; }
        public int group { get; set; }
        public string name { get; set; }
        public int rank { get; set; }
        public int camp { get; set; }
        public int type { get; set; }
        public int skill_1 { get; set; }
        public int hp_init { get; set; }
        public int attack_init { get; set; }
        public int defend_init { get; set; }
        public int agi_init { get; set; }
        public int str_init { get; set; }
        public int mag_init { get; set; }
        /// <summary>
        /// Growth columns are float while the matching _init columns are int, so arithmetic that
        /// mixes them is done in floating point.
        /// </summary>
        public float hp_grow { get; set; }
        public float attack_grow { get; set; }
        public float defend_grow { get; set; }
        public float agi_grow { get; set; }
        public float str_grow { get; set; }
        public float mag_grow { get; set; }
        public int icon { get; set; }
        public string dialogue { get; set; }

    }
}
