using System.Collections.Generic;
using Game.Config;

namespace DraroTia.Battle {

	public static class BattleMgr {
		/// <summary>
		/// HeroInfo has no such rates; heroes get what the fight rows give their fighters.
		/// </summary>
		private const int HeroHit = 9500, HeroDodge = 500, HeroCtc = 500, HeroCtcp = 15000;

		/// <summary>
		/// Each entry of left and right is a token of one of the player's heroes or a hero/npc id
		/// (an npc id first, as its fight row; else a hero at level 1). Every caller passes true for
		/// the two flags, and nothing tells what they switch: they change nothing here.
		/// </summary>
		public static Battle NewBattle(PlayerData player, List<string> left, List<string> right, bool flag1, bool flag2) {
			return new Battle(left.ConvertAll(t => Fighter(player, t, 0)), right.ConvertAll(t => Fighter(player, t, 1)));
		}

		private static BattleHeroData Fighter(PlayerData player, string token, int side) {
			Hero hero = player == null ? null : player.HeroMgr.Query(token);
			if (hero != null)
				return FromHero(player, hero, side);
			int id = int.Parse(token);
			var npc = ConfigMgr.Instance.GetNpcInfo(id);
			if (npc == null)
				return FromHeroInfo(ConfigMgr.Instance.GetHeroInfo(id), side);
			var f = ConfigMgr.Instance.GetFightInfo(npc.fight_id);
			var h = new BattleHeroData {
				side = side, id = id, npc = true, name = npc.name, hp = f.hp, maxHp = f.hp,
				attack = f.attack, defence = f.defend, agi = f.agi, str = f.str, mag = f.mag,
				weapon_resistance = f.weapon_resistance, surgery_resistance = f.surgery_resistance, magic_resistance = f.magic_resistance,
				quick = f.quick, hit = f.hit, dodge = f.dodge, ctc = f.ctc, ctcp = f.ctcp, energy = f.neili,
			};
			AddSkills(h, new[] { f.skill_1, f.skill_2, f.skill_3 }, new[] { f.skill_2_combo, f.skill_3_combo });
			return h;
		}

		/// <summary>
		/// The player's hero: stats from Hero, named after the player; it fights with the player's
		/// skills in use (all learnt ones when none is), at most three, else its own table skill.
		/// </summary>
		private static BattleHeroData FromHero(PlayerData player, Hero hero, int side) {
			var h = new BattleHeroData {
				side = side, id = hero.id, name = player.Profile.NickName, hp = hero.HP, maxHp = hero.HP,
				attack = hero.Attack, defence = hero.Defend, agi = hero.Agi, str = hero.Str, mag = hero.Mag,
				quick = hero.Quick, hit = HeroHit, dodge = HeroDodge, ctc = HeroCtc, ctcp = HeroCtcp, energy = hero.Neili,
			};
			if (string.IsNullOrEmpty(h.name))
				h.name = ConfigMgr.Instance.GetHeroInfo(hero.id).name;
			var skills = new List<Skill>(player.SkillMgr.Values);
			if (skills.Exists(s => s.Used))
				skills.RemoveAll(s => !s.Used);
			if (skills.Count > 3)
				skills.RemoveRange(3, skills.Count - 3);
			if (skills.Count == 0) {
				AddSkills(h, new[] { ConfigMgr.Instance.GetHeroInfo(hero.id).skill_1 }, new int[0]);
				return h;
			}
			var combos = new int[skills.Count - 1];
			for (int i = 1; i < skills.Count; i++)
				combos[i - 1] = BattleCalc.CalcSkillProb_Gid(skills[i - 1].gid, skills[i].gid, i == 1 ? 1.0f : 0.8f);
			AddSkills(h, skills.ConvertAll(s => s.GetSkillID(0)).ToArray(), combos);
			return h;
		}

		/// <summary>
		/// A hero by its table id alone: its level-1 values and table skill.
		/// </summary>
		private static BattleHeroData FromHeroInfo(HeroInfo info, int side) {
			var h = new BattleHeroData {
				side = side, id = info.id, name = info.name, hp = info.hp_init, maxHp = info.hp_init,
				attack = info.attack_init, defence = info.defend_init, agi = info.agi_init, str = info.str_init, mag = info.mag_init,
				quick = (info.agi_init * 2 + info.str_init) / 3, hit = HeroHit, dodge = HeroDodge, ctc = HeroCtc, ctcp = HeroCtcp,
			};
			AddSkills(h, new[] { info.skill_1 }, new int[0]);
			return h;
		}

		/// <summary>
		/// Skill ids of 0 are empty slots; each skill runs as the SkillGp class of its script.
		/// </summary>
		private static void AddSkills(BattleHeroData h, int[] ids, int[] combos) {
			for (int i = 0; i < ids.Length && ids[i] > 0; i++) {
				if (i > 0)
					h.combos.Add(combos[i - 1]);
				h.skills.Add(SkillFactory.Instance.CreateSkill(ConfigMgr.Instance.GetSkillInfo(ids[i]).script, ids[i]));
			}
		}
	}
}
