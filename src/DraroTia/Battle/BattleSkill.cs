using System;

namespace DraroTia.Battle {

	/// <summary>
	/// Base skill: applies the configured buffs, then deals damage or heals according to
	/// info.effect_type. Subclasses named SkillGp&lt;classID&gt; override RunSkill.
	/// </summary>
	public class BattleSkill {
		public int id;
		public Game.Config.SkillInfo info;
		private IBattle ibattle;

		public BattleSkill(int sid) {
			id = sid;
			info = Game.Config.ConfigMgr.Instance.GetSkillInfo(id);
		}

		/// <summary>
		/// Buffs go on before RunSkill so that damage and heal calculations already see them.
		/// ibattle is stored here because the attribute lookups read it; calling DamageCalc before
		/// any Fire would pass a null battle.
		/// </summary>
		public void Fire(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			if(CheckFire(me, enemy)) {
				ibattle = Ibat;
				DealBuff(me, enemy, Ibat);
				RunSkill(me, enemy, Ibat);
			}
		}
		
		protected virtual bool CheckFire(BattleHeroData me, BattleHeroData enemy) {
			return me != null && me.alive;
		}
		
		/// <summary>
		/// effect_type 1 damages the enemy and 2 heals the caster. Type 4 and any other value do
		/// nothing after the buffs.
		/// </summary>
		protected virtual void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			switch (info.effect_type) {
				case 1:
					int attack = DamageCalc(me, enemy);
					Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
					break;
				case 2:
					int heal = HealCalc(me, enemy);
					Ibat.Heal(me, heal, 2);
					break;
				case 4:

					break;
			}
		}

		/// <summary>
		/// Buff ids are '#'-separated lists. Self buffs are always added before enemy buffs.
		/// </summary>
		protected virtual void DealBuff(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			var buffids = Game.Config.ConfigHelper.SplitToIntList(info.self_buff, '#');
			for(int i = 0; i < buffids.Count; i++)
				Ibat.AddBuff(me, buffids[i]);
			buffids = Game.Config.ConfigHelper.SplitToIntList(info.enemy_buff, '#');
			for(int i = 0; i < buffids.Count; i++)
				Ibat.AddBuff(enemy, buffids[i]);
		}
		
		/// <summary>
		/// times is a percentage applied to the base value (200 doubles it). addDamage -1 means use
		/// the configured add_damage. ignore_defense -1 defers to config, 0 forces defence to
		/// count, and 1 skips it.
		/// </summary>
		protected virtual int DamageCalc(BattleHeroData me, BattleHeroData enemy, int addDamage = -1, int times = 100, int ignore_defense = -1) {
			Game.Config.SkillInfo Info = info;
			//基础伤害
			int fm1 = (int)Math.Round(PropDamageCalc(me, enemy) * times/100f); //技能系数修正
			// When the base rounds to zero or below, the result is 0 and the minimum of 1 below is
			// not applied.
			if (fm1 <= 0)
				return 0;

			float fm2 = 0;
			//对防御的削减
			float fm3 = 0;
            if (addDamage == -1) {
				addDamage = me.GetSkillAdd().ApplyToVal_Int(Info.add_damage, true);
			}

			if(ignore_defense == 0
				|| (ignore_defense == -1 && Info.ignore_defense == 0))
				fm3 = enemy.GetAttrib(ibattle, "defence");

			// Example with fm1 100, addDamage 20, defence 50 and resistance 2000: (120*0.8 - 35) *
			// 0.8 = 48.8. An unknown damage_type leaves fm2 at 0, so the result is 1 after
			// adjustment.
			switch (Info.damage_type) {
				case 2: //物理伤害
					fm2 = ((fm1 + addDamage) * 0.8f - fm3 * 0.7f) * (1 - enemy.weapon_resistance/10000f);
                    break;
				case 1: //外科伤害
					fm2 = ((fm1 + addDamage) * 0.8f - fm3 * 0.7f) * (1 - enemy.surgery_resistance / 10000f);
					break;
				case 3: //魔法伤害
					fm2 = ((fm1 + addDamage) * 0.8f - fm3 * 0.7f) * (1 - enemy.magic_resistance / 10000f);
					break;
			}

			//闪避率和暴击率修正
			fm2 = BattleCalc.DamageAdjust(fm2);
			//总伤害值不能小于1
			fm2 = Math.Max(1, fm2);

			return (int)Math.Round(fm2);
		}

		/// <summary>
		/// Heal ignores defence and resistance and may return 0, unlike damage.
		/// </summary>
		protected virtual int HealCalc(BattleHeroData me, BattleHeroData enemy, int times = 100) {
			Game.Config.SkillInfo Info = info;
			//基础治疗量
			int interval_1 = (int)Math.Round(
				PropDamageCalc(me, enemy) * times / 100f);//技能系数修正
			if (interval_1 <= 0) return 0;
			int addDamage = me.GetSkillAdd().ApplyToVal_Int(Info.add_damage, true);
            float interval_2 = (interval_1 + addDamage) * 0.8f;
			interval_2 = BattleCalc.DamageAdjust(interval_2);
			interval_2 = Math.Max(0, interval_2);

			return (int)Math.Round(interval_2);
		}
		
		/// <summary>
		/// Ratios are per mille: attack_ratio 1500 contributes 1.5 times attack.
		/// </summary>
		private float PropDamageCalc(BattleHeroData me, BattleHeroData enemy) {
			Game.Config.SkillInfo Info = info;
			int attack = me.GetAttrib(ibattle, "attack");
			float PDFinal = attack * (Info.attack_ratio/1000f) //攻击者属性修正
							+ AdditionTypeCalc(me, enemy, 1) * (Info.agi_ratio / 1000f)
							+ AdditionTypeCalc(me, enemy, 2) * (Info.str_ratio / 1000f)
							+ AdditionTypeCalc(me, enemy, 3) * (Info.magi_ratio / 1000f);
			//计算属性修正
			return PDFinal;
		}

		private int AdditionTypeCalc(BattleHeroData me, BattleHeroData enemy, int proptype) {
			int type1 = 0;
			int type2 = 0;
			int type3 = 0;
			switch (proptype) {
				case 1://agi
					type1 = me.GetAttrib(ibattle, "agi");
					type2 = enemy.GetAttrib(ibattle, "agi");
					type3 = info.agi_ratio_type;
					break;
				case 2://str
					type1 = me.GetAttrib(ibattle, "str");
					type2 = enemy.GetAttrib(ibattle, "str");
					type3 = info.str_ratio_type;
					break;
				case 3://mag
					type1 = me.GetAttrib(ibattle, "mag");
					type2 = enemy.GetAttrib(ibattle, "mag");
					type3 = info.magi_ratio_type;
					break;
			}
			// Ratio type 2 uses the attacker minus the target and can go negative, lowering the
			// base.
			switch (type3) {
				case 0:
					return type1; //0：自己属性
				case 1:
					return type2;//1：对方属性
				case 2:
					return type1 - type2; //2：对比属性
				default:
					return 0;
			}
		}
	}
}
