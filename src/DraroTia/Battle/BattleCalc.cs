using System;
using Game.Config;

namespace DraroTia.Battle {

	public static class BattleCalc {
		/// <summary>
		/// The fighter whose skill is being worked out; the battle sets it around each skill, so
		/// that DamageAdjust rolls with its critical chance.
		/// </summary>
		internal static BattleHeroData actor;

		/// <summary>
		/// A critical hit (chance actor.ctc per 10000) multiplies by actor.ctcp / 10000; with no
		/// actor the value stays. Dodging is rolled where the damage lands (IBattle.SkillDamage).
		/// </summary>
		public static float DamageAdjust(float damage) {
			if (actor != null && Swift.RandomUtil.Instance.RandomRange(0, 10000) < actor.ctc)
				damage = damage * actor.ctcp / 10000f;
			return damage;
		}

		/// <summary>
		/// Chance (per 10000) that skill group gid follows skill group preGid in one turn: the
		/// SkillComboInfo row of the two groups' categories, times rate (the screens use 1.0 from
		/// the first to the second skill and 0.8 from the second to the third). 0 when either slot
		/// is empty.
		/// </summary>
		public static int CalcSkillProb_Gid(int preGid, int gid, float rate) {
			var pre = ConfigHelper.GetSkillGroupInfo(preGid);
			var cur = ConfigHelper.GetSkillGroupInfo(gid);
			if (pre == null || cur == null)
				return 0;
			var combo = ConfigMgr.Instance.GetSkillComboInfo(pre.category, cur.category);
			return combo == null ? 0 : (int)Math.Round(combo.probability * rate);
		}
	}
}
