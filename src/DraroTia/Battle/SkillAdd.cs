using System;

namespace DraroTia.Battle {

	/// <summary>
	/// What a fighter adds to its skills' values, in percent; nothing gives fighters any yet, so it
	/// is 0 for all of them.
	/// </summary>
	public class SkillAdd {
		public int percent;

		/// <summary>
		/// round: nearest whole number, else cut down.
		/// </summary>
		public int ApplyToVal_Int(int baseVal, bool round) {
			float v = baseVal * (100 + percent) / 100f;
			return round ? (int)Math.Round(v) : (int)v;
		}
	}
}
