/*
 * Holds one phase row whose growth_rate and convert columns are '&'-separated text. Init parses
 * them into growthrates (ints) and convertrates (floats); both lists stay null until Init runs.
 */
using System.Collections.Generic;

namespace Game.Config
{
    public class PhaseInfo
    {
        public PhaseInfo() { }
        public int id { get; set; }
        public string name { get; set; }
        public int mode { get; set; }
        public int cycle_type { get; set; }
        public string cycle_name { get; set; }
        public int cycle_time { get; set; }
        public int cycles_per_year { get; set; }
        public string growth_rate { get; set; }
        public string convert { get; set; }
        public int start_age { get; set; }
        public string function { get; set; }
        public int fatigue_limit { get; set; }
        public string tip { get; set; }

        public List<int> growthrates;
        public List<float> convertrates;

        /// <summary>
        /// Init replaces both lists on each call and always returns true, so a caller cannot detect
        /// a bad cell from the result.
        /// </summary>
        public bool Init()
        {
            growthrates = ConfigHelper.SplitToIntList(growth_rate, '&');
            convertrates = ConfigHelper.SplitToFloatList(convert, '&');
            return true;
        }
    }
}
