using System.Collections.Generic;
using Swift.Lib;

namespace DraroTia.Battle {

	/// <summary>
	/// The whole fight as data, for playback. GetData():
	/// fighters: [{side 0 left / 1 right, id, npc, name, hp, maxhp, skills: [skill id], combos:
	/// [chance per 10000 from one skill to the next]}], left side first;
	/// actions: [{actor, target (fighter indexes), skill, damage, dodge, heal, buffs: [buff id],
	/// energy (the actor's after the skill)}], one a skill fired, in order;
	/// winner: the side that won.
	/// </summary>
	public class BattleReport {
		public int winner;
		private readonly List<BattleHeroData> fighters = new List<BattleHeroData>();
		private readonly List<Dbase> fighterData = new List<Dbase>();
		private readonly List<Dbase> actions = new List<Dbase>();

		internal void Begin(List<BattleHeroData> left, List<BattleHeroData> right) {
			fighters.AddRange(left);
			fighters.AddRange(right);
			foreach (var h in fighters) {
				var d = new Dbase("side", h.side) { ["id"] = h.id, ["npc"] = h.npc, ["name"] = h.name, ["hp"] = h.hp, ["maxhp"] = h.maxHp, ["combos"] = h.combos };
				d["skills"] = h.skills.ConvertAll(s => s.id);
				fighterData.Add(d);
			}
		}

		internal Dbase Action(BattleHeroData actor, int skill, BattleHeroData target) {
			var d = new Dbase("actor", fighters.IndexOf(actor)) { ["target"] = fighters.IndexOf(target), ["skill"] = skill, ["buffs"] = new List<int>() };
			actions.Add(d);
			return d;
		}

		public Dbase GetData() {
			return new Dbase("fighters", fighterData) { ["actions"] = actions, ["winner"] = winner };
		}
	}
}
