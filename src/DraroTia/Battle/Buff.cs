using System.Collections.Generic;

namespace DraroTia.Battle {

	/// <summary>
	/// A state on a fighter. The same buff added again stacks (multiple, up to MaxMultiple) and
	/// starts its rounds anew; it wears off after Rounds of its bearer's own turns. A buff listed in
	/// effects changes one attribute by a percentage per stack; any other only marks its bearer,
	/// for skills that look for it with HasBuff.
	/// </summary>
	public class Buff {
		public const int Rounds = 3;
		public const int MaxMultiple = 5;

		// 1011 寒毒: the cold slows the hands, agi (兵器) -10% a stack.
		private static readonly Dictionary<int, KeyValuePair<string, int>> effects = new Dictionary<int, KeyValuePair<string, int>> {
			{ 1011, new KeyValuePair<string, int>("agi", -10) },
		};

		public int id;
		public int multiple = 1;
		public int round = Rounds;

		public Buff(int id) {
			this.id = id;
		}

		/// <summary>
		/// Percent this buff adds to the attribute.
		/// </summary>
		public int Percent(string attrName) {
			KeyValuePair<string, int> e;
			return effects.TryGetValue(id, out e) && e.Key == attrName ? e.Value * multiple : 0;
		}
	}
}
