using System;
using System.Collections.Generic;

namespace DraroTia.Battle {

	/// <summary>
	/// One fighter: its stats, hp, energy, buffs and skills. skills[i + 1] follows skills[i] in the
	/// same turn with the chance combos[i] (per 10000). skillcost_1 is the energy the first skill
	/// costs (its vitality). Resistances, hit, dodge and ctc are per 10000; ctcp is the critical
	/// damage per 10000 (15000 = 1.5 times).
	/// </summary>
	public class BattleHeroData {
		public int side;
		public int id;
		public bool npc;
		public string name;
		public int hp, maxHp;
		public int attack, defence, agi, str, mag;
		public int weapon_resistance, surgery_resistance, magic_resistance;
		public int quick, hit, dodge, ctc, ctcp;
		public int energy;
		public List<BattleSkill> skills = new List<BattleSkill>();
		public List<int> combos = new List<int>();
		public List<Buff> buffs = new List<Buff>();
		private readonly SkillAdd skillAdd = new SkillAdd();

		public bool alive { get { return hp > 0; } }

		public int skillcost_1 { get { return skills.Count > 0 ? skills[0].info.vitality : 0; } }

		public SkillAdd GetSkillAdd() {
			return skillAdd;
		}

		/// <summary>
		/// attack, defence, agi, str or mag, changed by the buffs the battle holds on this fighter
		/// (none without a battle); never below 0.
		/// </summary>
		public int GetAttrib(IBattle battle, string attrName) {
			int val = 0;
			switch (attrName) {
				case "attack": val = attack; break;
				case "defence": val = defence; break;
				case "agi": val = agi; break;
				case "str": val = str; break;
				case "mag": val = mag; break;
			}
			int percent = 0;
			if (battle != null) {
				foreach (var b in battle.GetBuffList(this))
					percent += b.Percent(attrName);
			}
			return Math.Max(0, val * (100 + percent) / 100);
		}
	}
}
