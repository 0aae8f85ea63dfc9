using System;
using System.Collections.Generic;
using Swift;
using Swift.Lib;

namespace DraroTia.Battle {

	/// <summary>
	/// A fight of two lines of fighters, one bout (场) at a time: the first living fighter of each
	/// side against the other's; the one left standing keeps its hp, energy and buffs for the next
	/// bout. Each round both act, the quicker first (the left side on a tie). A fighter's turn
	/// gives it EnergyPerTurn energy; once it has its first skill's cost it pays it and fires that
	/// skill, then each next skill with its combo chance, until a roll fails or someone falls. A
	/// side wins when the other has no one left; after MaxRound rounds the right side (the
	/// defender) wins.
	/// </summary>
	public class Battle : IBattle {
		public const int EnergyPerTurn = 100;
		public const int MaxRound = 200;

		public readonly List<BattleHeroData> left, right;
		public readonly BattleReport report = new BattleReport();
		private BattleHeroData cur;
		private Dbase act;

		public Battle(List<BattleHeroData> left, List<BattleHeroData> right) {
			this.left = left;
			this.right = right;
		}

		public void RunBattle() {
			report.Begin(left, right);
			BattleHeroData l = Next(left), r = Next(right);
			for (int round = 0; l != null && r != null && round < MaxRound; round++) {
				bool rightFirst = r.quick > l.quick;
				Turn(rightFirst ? r : l, rightFirst ? l : r);
				Turn(rightFirst ? l : r, rightFirst ? r : l);
				l = Next(left);
				r = Next(right);
			}
			report.winner = r == null ? 0 : 1;
		}

		private static BattleHeroData Next(List<BattleHeroData> side) {
			return side.Find(h => h.alive);
		}

		private void Turn(BattleHeroData me, BattleHeroData enemy) {
			if (!me.alive || !enemy.alive)
				return;
			me.energy += EnergyPerTurn;
			if (me.energy >= me.skillcost_1) {
				me.energy -= me.skillcost_1;
				for (int i = 0; i < me.skills.Count && me.alive && enemy.alive; i++) {
					if (i > 0 && RandomUtil.Instance.RandomRange(0, 10000) >= me.combos[i - 1])
						break;
					Fire(me, me.skills[i], enemy);
				}
			}
			foreach (var b in me.buffs)
				b.round--;
			me.buffs.RemoveAll(b => b.round <= 0);
		}

		private void Fire(BattleHeroData me, BattleSkill skill, BattleHeroData enemy) {
			cur = BattleCalc.actor = me;
			act = report.Action(me, skill.id, enemy);
			skill.Fire(me, enemy, this);
			act["energy"] = me.energy;
			cur = BattleCalc.actor = null;
			act = null;
		}

		private void Note(string key, int value) {
			if (act != null)
				act[key] = act.QueryInt(key) + value;
		}

		/// <summary>
		/// The target dodges with its dodge chance less the attacker's hit short of 10000.
		/// </summary>
		public void SkillDamage(BattleHeroData target, int damageType, int value, bool canDodge) {
			int miss = target.dodge + (cur == null ? 0 : 10000 - cur.hit);
			if (canDodge && RandomUtil.Instance.RandomRange(0, 10000) < miss) {
				if (act != null)
					act["dodge"] = true;
				return;
			}
			target.hp = Math.Max(0, target.hp - value);
			Note("damage", value);
		}

		public void Heal(BattleHeroData h, int amount, int kind) {
			if (!h.alive)
				return;
			amount = Math.Min(amount, h.maxHp - h.hp);
			h.hp += amount;
			Note("heal", amount);
		}

		public void EarnEnergy(BattleHeroData h, int amount, int kind) {
			h.energy += amount;
		}

		public void LoseEnergy(BattleHeroData h, int amount, int kind) {
			h.energy = Math.Max(0, h.energy - amount);
		}

		public void AddBuff(BattleHeroData target, int buffId) {
			var b = target.buffs.Find(x => x.id == buffId);
			if (b == null)
				target.buffs.Add(new Buff(buffId));
			else {
				b.multiple = Math.Min(Buff.MaxMultiple, b.multiple + 1);
				b.round = Buff.Rounds;
			}
			if (act != null)
				((List<int>)act["buffs"]).Add(buffId);
		}

		public bool HasBuff(BattleHeroData h, int buffId) {
			return h.buffs.Exists(b => b.id == buffId);
		}

		public List<Buff> GetBuffList(BattleHeroData h) {
			return h.buffs;
		}
	}
}
