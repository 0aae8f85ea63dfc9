/*
 * Runs one configured skill for an attacker against a target. Fire checks the caster, applies the
 * configured self and enemy buffs, then lets RunSkill deal damage or heal through the IBattle
 * interface. Damage and healing both start from PropDamageCalc, which mixes attack with agi, str
 * and mag terms weighted in thousandths, then scales the result by a percentage multiplier. Fire
 * stores the battle in a field that every attribute lookup reads, so the calc methods rely on Fire
 * having run first.
 */
using System;

namespace DraroTia.Battle {

	public class BattleSkill {
		public int id;
		public Game.Config.SkillInfo info;
		private IBattle ibattle;

		public BattleSkill(int sid) {
			id = sid;
			info = Game.Config.ConfigMgr.Instance.GetSkillInfo(id);
		}

		public void Fire(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			if(CheckFire(me, enemy)) {
				// Must be set before DealBuff and RunSkill because every GetAttrib call in the
				// calc methods reads this field rather than the parameter.
				ibattle = Ibat;
				DealBuff(me, enemy, Ibat);
				RunSkill(me, enemy, Ibat);
			}
		}
		
		protected virtual bool CheckFire(BattleHeroData me, BattleHeroData enemy) {
			return me != null && me.alive;
		}
		
		protected virtual void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			switch (info.effect_type) {
				case 1:
					int damage = DamageCalc(me, enemy);
					Ibat.SkillDamage(enemy, info.damage_type, damage, info.ignore_dodge == 0);
					break;
				case 2:
					int heal = HealCalc(me, enemy);
					Ibat.Heal(me, heal, 2);
					break;
				case 4:

					break;
			}
		}

		protected virtual void DealBuff(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			// Buff ids are '#'-separated lists. Self buffs are added before enemy buffs, and both
			// are added before any damage or heal from RunSkill.
			var buffids = Game.Config.ConfigHelper.SplitToIntList(info.self_buff, '#');
			for(int i = 0; i < buffids.Count; i++)
				Ibat.AddBuff(me, buffids[i]);
			buffids = Game.Config.ConfigHelper.SplitToIntList(info.enemy_buff, '#');
			for(int i = 0; i < buffids.Count; i++)
				Ibat.AddBuff(enemy, buffids[i]);
		}
		
		/// <summary>
		/// An addDamage of -1 means the configured add_damage, passed through the caster's skill
		/// modifier, while 0 drops the flat bonus. An ignore_defense of -1 defers to config, 0
		/// forces defence in and 1 leaves it out. The times value is a percentage: 80 from
		/// PropDamageCalc with times 150 gives a base of 120.
		/// </summary>
		protected virtual int DamageCalc(BattleHeroData me, BattleHeroData enemy, int addDamage = -1, int times = 100, int ignore_defense = -1) {
			//基础伤害
			int baseDamage = (int)Math.Round(PropDamageCalc(me, enemy) * times/100f); //技能系数修正
			if (baseDamage <= 0)
				return 0;

			float damage = 0;
			//对防御的削减
			float defence = 0;
            if (addDamage == -1) {
				addDamage = me.GetSkillAdd().ApplyToVal_Int(info.add_damage, true);
			}

			if(ignore_defense == 0
				|| (ignore_defense == -1 && info.ignore_defense == 0))
				defence = enemy.GetAttrib(ibattle, "defence");

			// Example with baseDamage 100, addDamage 20, defence 50 and resistance 2000:
			// (120*0.8 - 35) * 0.8 = 48.8. An unknown damage_type leaves damage at 0, so the result
			// is 1 after adjustment.
			switch (info.damage_type) {
				case 2: //物理伤害
					damage = ((baseDamage + addDamage) * 0.8f - defence * 0.7f) * (1 - enemy.weapon_resistance/10000f);
                    break;
				case 1: //外科伤害
					damage = ((baseDamage + addDamage) * 0.8f - defence * 0.7f) * (1 - enemy.surgery_resistance / 10000f);
					break;
				case 3: //魔法伤害
					damage = ((baseDamage + addDamage) * 0.8f - defence * 0.7f) * (1 - enemy.magic_resistance / 10000f);
					break;
			}

			//闪避率和暴击率修正
			damage = BattleCalc.DamageAdjust(damage);
			//总伤害值不能小于1
			damage = Math.Max(1, damage);

			return (int)Math.Round(damage);
		}

		protected virtual int HealCalc(BattleHeroData me, BattleHeroData enemy, int times = 100) {
			//基础治疗量
			int baseHeal = (int)Math.Round(
				PropDamageCalc(me, enemy) * times / 100f);//技能系数修正
			// A non-positive base returns 0 before any adjustment, and the final heal is floored
			// at 0, where damage is floored at 1.
			if (baseHeal <= 0) return 0;
			int addDamage = me.GetSkillAdd().ApplyToVal_Int(info.add_damage, true);
            float heal = (baseHeal + addDamage) * 0.8f;
			heal = BattleCalc.DamageAdjust(heal);
			heal = Math.Max(0, heal);

			return (int)Math.Round(heal);
		}
		
		private float PropDamageCalc(BattleHeroData me, BattleHeroData enemy) {
			int attack = me.GetAttrib(ibattle, "attack");
			// Ratios are in thousandths: attack 100 with attack_ratio 1500 contributes 150.
			float PDFinal = attack * (info.attack_ratio/1000f) //攻击者属性修正
							+ AdditionTypeCalc(me, enemy, 1) * (info.agi_ratio / 1000f)
							+ AdditionTypeCalc(me, enemy, 2) * (info.str_ratio / 1000f)
							+ AdditionTypeCalc(me, enemy, 3) * (info.magi_ratio / 1000f);
			//计算属性修正
			return PDFinal;
		}

		private int AdditionTypeCalc(BattleHeroData me, BattleHeroData enemy, int proptype) {
			int myValue = 0;
			int enemyValue = 0;
			int ratioType = 0;
			switch (proptype) {
				case 1://agi
					myValue = me.GetAttrib(ibattle, "agi");
					enemyValue = enemy.GetAttrib(ibattle, "agi");
					ratioType = info.agi_ratio_type;
					break;
				case 2://str
					myValue = me.GetAttrib(ibattle, "str");
					enemyValue = enemy.GetAttrib(ibattle, "str");
					ratioType = info.str_ratio_type;
					break;
				case 3://mag
					myValue = me.GetAttrib(ibattle, "mag");
					enemyValue = enemy.GetAttrib(ibattle, "mag");
					ratioType = info.magi_ratio_type;
					break;
			}
			// Type 2 goes negative when the enemy's stat is higher, which lowers the total. Any
			// other type adds nothing.
			switch (ratioType) {
				case 0:
					return myValue; //0：自己属性
				case 1:
					return enemyValue;//1：对方属性
				case 2:
					return myValue - enemyValue; //2：对比属性
				default:
					return 0;
			}
		}
	}
}
