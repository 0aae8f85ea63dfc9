using System.Collections.Generic;

namespace DraroTia.Battle {

	/// <summary>
	/// What a skill may do to the fight. The kind codes are 0 for energy moved by a skill and 2 for
	/// a skill's heal.
	/// </summary>
	public interface IBattle {
		void SkillDamage(BattleHeroData target, int damageType, int value, bool canDodge);
		void Heal(BattleHeroData h, int amount, int kind);
		void EarnEnergy(BattleHeroData h, int amount, int kind);
		void LoseEnergy(BattleHeroData h, int amount, int kind);
		void AddBuff(BattleHeroData target, int buffId);
		bool HasBuff(BattleHeroData h, int buffId);
		List<Buff> GetBuffList(BattleHeroData h);
	}
}
