/*
 * Turns a class id into a skill object and defines the per-id BattleSkill subclasses. Create<T>
 * throws when no matching type exists, while CreateSkill falls back to a plain BattleSkill driven
 * only by config. Every subclass overrides only RunSkill, keeps the base buff handling, and picks
 * a percentage multiplier for DamageCalc or HealCalc. The choice comes from a fire counter, a
 * random roll, a buff on the target, or a grade table that SetParams refills on each fire. Counter
 * and ratio fields live on the instance, so each skill object keeps its own cycle across fires.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace DraroTia.Battle {
    /// <summary>
    /// Builds a skill by reflecting on "DraroTia.Battle.SkillGp&lt;classID&gt;". Both the type and
    /// the int constructor are cached per name, including a null type when no class was found.
    /// </summary>
    public class SkillFactory {
        private readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        private readonly Dictionary<string, ConstructorInfo> constructors = new Dictionary<string, ConstructorInfo>();

        public static SkillFactory Instance = new SkillFactory();

        public SkillFactory() {
        }

        /// <summary>
        /// Type.GetType with a namespace-qualified name and no assembly part searches the calling
        /// assembly and the core library, so the SkillGp classes must sit in this assembly. The
        /// found type must declare a public constructor taking a single int.
        /// </summary>
        public T Create<T>(int classID, int sid) where T : class {
            Type type;
            string name = string.Format("DraroTia.Battle.SkillGp{0}", classID);
            if (!types.ContainsKey(name)) {
                type = Type.GetType(name);
                types[name] = type;
            }
            else {
                type = types[name];
            }
            // Unlike CreateSkill, a missing class is an error here, and the cached null makes
            // later calls for the same id throw as well.
            if (type == null)
                throw new Exception("no such a class: " + classID);

            ConstructorInfo c;
            if (!constructors.ContainsKey(name)) {
                // These arguments match only a public instance constructor taking exactly one int.
                c = type.GetConstructor(new Type[] { typeof(int) });
                constructors[name] = c;
            }
            else {
                c = constructors[name];
            }

            // The 'as T' cast yields null instead of throwing when the created object is not a T.
            var o = c.Invoke(new object[] { sid }) as T;

            return o;
        }

        /// <summary>
        /// For example, classID 1047 resolves to SkillGp1047. A classID with no such class returns
        /// a BattleSkill for sid, whose RunSkill follows info.effect_type.
        /// </summary>
        public BattleSkill CreateSkill(int classID, int sid) {
            Type type;
            string name = string.Format("DraroTia.Battle.SkillGp{0}", classID);
            if (!types.ContainsKey(name)) {
                type = Type.GetType(name);
                types[name] = type;
            }
            else {
                type = types[name];
            }
            // The null cached in types sends later calls for the same id straight to this
            // fallback, with no new lookup.
            if (type == null)
                return new BattleSkill(sid);

            ConstructorInfo c;
            if (!constructors.ContainsKey(name)) {
                c = type.GetConstructor(new Type[] { typeof(int) });
                constructors[name] = c;
            }
            else {
                c = constructors[name];
            }

            var o = c.Invoke(new object[] { sid }) as BattleSkill;

            return o;
        }
    }

	public class SkillGp1001 : BattleSkill {
		private int count;

		public SkillGp1001(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			// The count starts at 0, so the first fire is count 1. Counts 1-4 give a nonzero
			// remainder and normal damage, while count 5 gives 0 and doubles the base.
			count++;
			int attack = 0;
			if (count % 5 > 0)
				attack = DamageCalc(me, enemy);
			else
				attack = DamageCalc(me, enemy, -1, 200);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	public class SkillGp1002 : BattleSkill {
		private int count;

		public SkillGp1002(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			count++;
			int attack = 0;
			// Every third fire (counts 3, 6, 9 and so on) triples the base. The others use config
			// defaults.
			if (count % 3 > 0)
				attack = DamageCalc(me, enemy);
			else
				attack = DamageCalc(me, enemy, -1, 300);

            Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}
	
	public class SkillGp1033 : BattleSkill {
		public SkillGp1033(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;

			// This check runs after DealBuff, so an enemy buff that this skill's own config adds
			// is already in place when it is tested.
			if (Ibat.HasBuff(enemy, 1011)) {
				attack = DamageCalc(me, enemy, -1, 200);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	// 残影狂舞
	public class SkillGp1038 : BattleSkill {
		public SkillGp1038(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;
			// Drawn on every fire but passed to DamageCalc only when the roll below is 30 or less.
			int ratio = Swift.RandomUtil.Instance.RandomRange(200, 301);

			if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= 30) {
				attack = DamageCalc(me, enemy, -1, ratio);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	//吸血拳击
	public class SkillGp1043 : BattleSkill {
		public SkillGp1043(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			// The heal uses the value computed here and passed to SkillDamage, not anything
			// returned from SkillDamage.
			int attack = DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);

			Ibat.Heal(me, attack, 2);
		}
	}

	// 最后一击
	public class SkillGp1045 : BattleSkill {
		public SkillGp1045(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;
			// An addDamage of 0 leaves the flat add_damage bonus out of the 17 lesser hits. Only
			// the final hit at times 1000 includes it. Example: damage1 10 and damage2 120 give
			// 10*17+120 = 290.
			int damage1 = DamageCalc(me, enemy, 0);
			int times = 18;
			attack = damage1 * (times - 1);

			int damage2 = DamageCalc(me, enemy, -1, 1000);
			attack += damage2;

			// Passes false where most skills pass info.ignore_dodge == 0, whatever the config
			// says.
			Ibat.SkillDamage(enemy, info.damage_type, attack, false);
		}
	}

	//火箭发射炮
	public class SkillGp1047 : BattleSkill {
		/// <summary>
		/// Percentage of the enemy's energy to move to the caster. Grades missing from SetParams
		/// keep the last value, which is 0 on a fresh instance.
		/// </summary>
		private int ratio;

		public SkillGp1047(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			SetParams();
			// Energy moves only when the enemy's skillcost_1 is 300 or less. Example: energy 500
			// at grade 3 (60) moves 300 from enemy to caster.
			if(enemy.skillcost_1 <= 300) {
				int drain = (int)Math.Round(enemy.energy * ratio/100f);
				Ibat.LoseEnergy(enemy, drain, 0);
				Ibat.EarnEnergy(me, drain, 0);
			}
			int attack = DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}

		private void SetParams() {
			switch (info.grade) {
				case 1:
					ratio = 50;
					break;
				case 3:
					ratio = 60;
					break;
				case 5:
					ratio = 70;
					break;
				case 6:
					ratio = 75;
					break;
				case 8:
					ratio = 85;
					break;
				case 9:
					ratio = 90;
					break;
			}
		}
	}

	//快速回血
	public class SkillGp1049 : BattleSkill {
		public SkillGp1049(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			// Plain damage with config defaults. It matches the base effect_type 1 path, except
			// that effect_type is not consulted.
			int attack = DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	//致命一击X
	public class SkillGp1052 : BattleSkill {
		public SkillGp1052(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;

			// Rolls of 50 or less triple the base. Other rolls use defaults.
			if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= 50) {
				attack = DamageCalc(me, enemy, -1, 300);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	// 吸血枪击
	public class SkillGp1054 : BattleSkill {
		public SkillGp1054(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);

			Ibat.Heal(me, attack, 2);
		}
	}
	
	// 严厉训诫
	public class SkillGp1056 : BattleSkill {
		public SkillGp1056(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;
			// The multiplier comes from RandomRange(100, 200) and is drawn before the roll of 50
			// or less decides whether it is used.
			int ratio = Swift.RandomUtil.Instance.RandomRange(100, 200);
			if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= 50) {
				attack = DamageCalc(me, enemy, -1, ratio);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	//防御调查
	public class SkillGp1057 : BattleSkill {
		public SkillGp1057(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;
			int ratio = Swift.RandomUtil.Instance.RandomRange(100, 200);
			// Same shape as SkillGp1056, with a threshold of 40 instead of 50.
			if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= 40) {
				attack = DamageCalc(me, enemy, -1, ratio);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	//休整一击
	public class SkillGp1061 : BattleSkill {
		public SkillGp1061(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;
			// Rolls of 25 or less double the base.
			if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= 25) {
				attack = DamageCalc(me, enemy, -1, 200);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	//强击核按钮
	public class SkillGp1067 : BattleSkill {
		private int ratio;

		public SkillGp1067(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			// Same drain rule as SkillGp1047, with a separate grade table (grade 1 gives 40, grade
			// 9 gives 80).
			SetParams();
			if (enemy.skillcost_1 <= 300) {
				int drain = (int)Math.Round(enemy.energy * ratio / 100f);
				Ibat.LoseEnergy(enemy, drain, 0);
				Ibat.EarnEnergy(me, drain, 0);
			}
			int attack = DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}

		private void SetParams() {
			switch (info.grade) {
				case 1:
					ratio = 40;
					break;
				case 6:
					ratio = 65;
					break;
				case 7:
					ratio = 70;
					break;
				case 8:
					ratio = 75;
					break;
				case 9:
					ratio = 80;
					break;
			}
		}
	}

	 //性急狙击
	public class SkillGp1071 : BattleSkill {
		public SkillGp1071(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;
			// Rolls of 50 or less double the base.
			if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= 50) {
				attack = DamageCalc(me, enemy, -1, 200);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}


	// 子弹特效
	public class SkillGp1072 : BattleSkill {
		private int ratio;

		public SkillGp1072(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			SetParams();
			int attack = 0;
			// Here ratio is the roll threshold, not a multiplier. At grade 8 (95), rolls of 95 or
			// less double the base, and a grade outside the table leaves the threshold at 0 on a
			// fresh instance.
			if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= ratio) {
				attack = DamageCalc(me, enemy, -1, 200);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}

		private void SetParams() {
			switch (info.grade) {
				case 1:
					ratio = 70;
					break;
				case 2:
					ratio = 75;
					break;
				case 4:
					ratio = 80;
					break;
				case 8:
					ratio = 95;
					break;
			}
		}
	}

	// 冲击感电
	public class SkillGp1074 : BattleSkill {
		public SkillGp1074(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;
			// Only rolls of 10 or less triple the base.
			if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= 10) {
				attack = DamageCalc(me, enemy, -1, 300);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	//跳弹
	public class SkillGp1075 : BattleSkill {
		public SkillGp1075(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;
			// Rolls of 50 or less scale the base by 1.5.
			if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= 50) {
				attack = DamageCalc(me, enemy, -1, 150);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	//破甲猛击
	public class SkillGp1084 : BattleSkill {
		public SkillGp1084(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;

			// A 130 percent base applies only while the target carries buff 1035, which is checked
			// after DealBuff.
			if (Ibat.HasBuff(enemy, 1035)) {
				attack = DamageCalc(me, enemy, -1, 130);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	//重击
	public class SkillGp1085 : BattleSkill {
		public SkillGp1085(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;
			// Rolls of 25 or less double the base.
			if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= 25) {
				attack = DamageCalc(me, enemy, -1, 200);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	// 连接连接
	public class SkillGp1086 : BattleSkill {
		private int count;

		public SkillGp1086(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			count++;
			int attack = 0;
			// Every third fire triples the base.
			if (count % 3 > 0) {
				attack = DamageCalc(me, enemy);
			}
			else
				attack = DamageCalc(me, enemy, -1, 300);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	// 冲击重击
	public class SkillGp1088 : BattleSkill {
		private int count;

		public SkillGp1088(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			count++;
			int attack = 0;
			// Ignore_defense is passed explicitly. Normal hits pass 0, so defence always applies
			// even if config would skip it. The fifth hit passes 1 to skip defence and uses times
			// 400.
			if (count % 5 > 0)
				attack = DamageCalc(me, enemy, -1, 100, 0);
			else
				attack = DamageCalc(me, enemy, -1, 400, 1);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	//对持续1-3 目标EC
	public class SkillGp1089 : BattleSkill {
		private int ratio;

		public SkillGp1089(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			SetParams();
			// The condition is the reverse of SkillGp1047's: energy is drained only when
			// skillcost_1 is 500 or more. Grades 8 and 9 both give 22 percent.
			if(enemy.skillcost_1 >= 500) {
				int drain = (int)Math.Round(enemy.energy * ratio / 100f);
				Ibat.LoseEnergy(enemy, drain, 0);
				Ibat.EarnEnergy(me, drain, 0);
			}
			int attack = DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}

		private void SetParams() {
			switch (info.grade) {
				case 3:
					ratio = 11;
					break;
				case 4:
					ratio = 13;
					break;
				case 5:
					ratio = 15;
					break;
				case 6:
					ratio = 17;
					break;
				case 8:
					ratio = 22;
					break;
				case 9:
					ratio = 22;
					break;
			}
		}
	}

	//准确射击
	public class SkillGp1090 : BattleSkill {
		public SkillGp1090(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;
			// Rolls of 75 or less double the base, so the larger hit is the more common one.
			if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= 75) {
				attack = DamageCalc(me, enemy, -1, 200);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	// 一击一硬
	public class SkillGp1095 : BattleSkill {
		private int count;

		public SkillGp1095(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			count++;
			int attack = 0;
			// Odd fires deal normal damage with defence applied. Even fires triple the base and
			// skip defence.
			if (count % 2 > 0)
				attack = DamageCalc(me, enemy, -1, 100, 0);
			else
				attack = DamageCalc(me, enemy, -1, 300, 1);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	// 突袭
	public class SkillGp1096 : BattleSkill {
		public SkillGp1096(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;

			// A 130 percent base applies while the target carries buff 1039.
			if (Ibat.HasBuff(enemy, 1039)) {
				attack = DamageCalc(me, enemy, -1, 130);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

	//火种射击
	//对持续6-（2+等级）目标EC
	public class SkillGp1100 : BattleSkill {
		private int ratio;

		public SkillGp1100(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			SetParams();
			if (enemy.skillcost_1 >= 500) {
				int drain = (int)Math.Round(enemy.energy * ratio / 100f);
				Ibat.LoseEnergy(enemy, drain, 0);
				Ibat.EarnEnergy(me, drain, 0);
			}
			int attack = DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}

		private void SetParams() {
			// Only grade 3 sets ratio. On a fresh instance any other grade gives a drain of 0, and
			// both energy calls still run with 0.
			switch (info.grade) {
				case 3:
					ratio = 17;
					break;
			}
		}
	}
	
	// 子弹二连
	public class SkillGp1104 : BattleSkill {
		public SkillGp1104(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;
			// Two hits: one without the flat add_damage bonus, plus a final hit at times 150 that
			// includes it.
			int damage1 = DamageCalc(me, enemy, 0);
			int times = 2;
			attack = damage1 * (times - 1);

			int damage2 = DamageCalc(me, enemy, -1, 150);
			attack += damage2;

			Ibat.SkillDamage(enemy, info.damage_type, attack, false);
		}
	}

	// 冲击 => 重击
	public class SkillGp1107 : BattleSkill {
		private int count;

		public SkillGp1107(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			count++;
			int attack = 0;
			// Every third fire uses times 400 and skips defence. The others force defence in.
			if (count % 3 > 0)
				attack = DamageCalc(me, enemy, -1, 100, 0);
			else
				attack = DamageCalc(me, enemy, -1, 400, 1);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}

    // 五重令击波
    public class SkillGp1118 : BattleSkill {
        public SkillGp1118(int sid) : base(sid) {
        }

        protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
            int attack = 0;
            int times = 5;
            // Four hits without add_damage plus one at times 325. Example: damage1 20 and damage2
            // 90 give 20*4+90 = 170.
            int damage1 = DamageCalc(me, enemy, 0);
            attack = damage1 * (times - 1);

            int damage2 = DamageCalc(me, enemy, -1, 325);
            attack += damage2;

            Ibat.SkillDamage(enemy, info.damage_type, attack, false);
        }
    }
	
	//回复射击
	public class SkillGp1120 : BattleSkill {
		private int ratio;

		public SkillGp1120(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			SetParams();
			int attack = DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);

			// The heal is a grade-based percentage of the computed damage. Example: damage 200 at
			// grade 4 (65) heals 130.
			int heal = (int)Math.Round(attack * ratio/100f);
			
			Ibat.Heal(me, heal, 2);
		}

		private void SetParams() {
			switch (info.grade) {
				case 4:
					ratio = 65;
					break;
				case 7:
					ratio = 80;
					break;
				case 9:
					ratio = 80;
					break;
			}
		}
	}

	//猛击
	public class SkillGp1122 : BattleSkill {
		private int ratio;

		public SkillGp1122(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			SetParams();
			int attack = 0;
			// The ratio is a roll threshold. Grades 8 and 9 give 99, so rolls of 99 or less scale
			// the base by 1.5, and other grades leave it at 0 on a fresh instance.
			if (Swift.RandomUtil.Instance.RandomRange(1, 101) <= ratio) {
				attack = DamageCalc(me, enemy, -1, 150);
			}
			else
				attack = DamageCalc(me, enemy);

			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}

		private void SetParams() {
			switch (info.grade) {
				case 8:
					ratio = 99;
					break;
				case 9:
					ratio = 99;
					break;
			}
		}
	}
	
	// 五重爱与献祭
	public class SkillGp1123 : BattleSkill {
		public SkillGp1123(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			int attack = 0;
			// Thirteen hits without add_damage plus a final hit at times 235.
			int damage1 = DamageCalc(me, enemy, 0);
			int times = 14;
			attack = damage1 * (times - 1);

			int damage2 = DamageCalc(me, enemy, -1, 235);
			attack += damage2;

			Ibat.SkillDamage(enemy, info.damage_type, attack, false);
		}
	}

	//损伤增幅
	public class SkillGp1124 : BattleSkill {
		private int ratio;

		public SkillGp1124(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			SetParams();
			// The list is read after DealBuff has run.
			List<Buff> list = Ibat.GetBuffList(enemy);
			int n = 0;
			for (int i = 0; i < list.Count; i++) {
				n += list[i].multiple;
			}
			// n is the sum of the multiple field over the enemy's buffs. Example: n 3 at grade 6
			// (50) gives times 250, and n 0 gives plain damage.
			int attack = DamageCalc(me, enemy, -1, 100 + n * ratio);
			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}

		private void SetParams() {
			switch (info.grade) {
				case 5:
					ratio = 48;
					break;
				case 6:
					ratio = 50;
					break;
				case 7:
					ratio = 52;
					break;
			}
		}
	}

	//多重击治疗
	public class SkillGp1125 : BattleSkill {
		private int ratio;

		public SkillGp1125(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			SetParams();
			List<Buff> list = Ibat.GetBuffList(enemy);
			int n = 0;
			for (int i = 0; i < list.Count; i++) {
				n += list[i].multiple;
			}
			// The same stack sum scales healing instead of damage. The caster is healed, and
			// HealCalc still reads enemy attributes when a ratio type is 1 or 2.
			int heal = HealCalc(me, enemy, 100 + n * ratio);
			Ibat.Heal(me, heal, 2);
		}

		private void SetParams() {
			switch (info.grade) {
				case 5:
					ratio = 58;
					break;
				case 6:
					ratio = 60;
					break;
				case 7:
					ratio = 58;
					break;
			}
		}
	}

	//致命连击光环
	public class SkillGp1126 : BattleSkill {
		private int ratio;

		public SkillGp1126(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			SetParams();
			List<Buff> list = Ibat.GetBuffList(enemy);
			int n = 0;
			for (int i = 0; i < list.Count; i++) {
				n += list[i].multiple;
			}
			// Example: n 2 at grade 5 (200) gives times 500, five times the base heal before the
			// 0.8 factor.
			int heal = HealCalc(me, enemy, 100 + n * ratio);
			Ibat.Heal(me, heal, 2);
		}

		private void SetParams() {
			switch (info.grade) {
				case 5:
					ratio = 200;
					break;
				case 6:
					ratio = 225;
					break;
			}
		}
	}

	//连战
	public class SkillGp1127 : BattleSkill {
		private int ratio;

		public SkillGp1127(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			SetParams();
			List<Buff> list = Ibat.GetBuffList(enemy);
			int n = 0;
			for (int i = 0; i < list.Count; i++) {
				n += list[i].multiple;
			}
			// Each stacked multiple adds ratio percent to the base. Example: n 2 at grade 9 (60)
			// gives times 220.
			int attack = DamageCalc(me, enemy, -1, 100 + n * ratio);
			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}

		private void SetParams() {
			switch (info.grade) {
				case 4:
					ratio = 46;
					break;
				case 5:
					ratio = 48;
					break;
				case 6:
					ratio = 50;
					break;
				case 7:
					ratio = 52;
					break;
				case 8:
					ratio = 55;
					break;
				case 9:
					ratio = 60;
					break;
			}
		}
	}

	//集束射击
	public class SkillGp1128 : BattleSkill {
		private int ratio;

		public SkillGp1128(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			SetParams();
			List<Buff> list = Ibat.GetBuffList(enemy);
			int n = 0;
			for (int i = 0; i < list.Count; i++) {
				n += list[i].multiple;
			}
			// Only grade 6 sets ratio (225). On a fresh instance other grades leave the multiplier
			// at 100 whatever the stacks.
			int attack = DamageCalc(me, enemy, -1, 100 + n * ratio);
			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}

		private void SetParams() {
			switch (info.grade) {
				case 6:
					ratio = 225;
					break;
			}
		}
	}
	
	// 集中炮击, 防医疗
	public class SkillGp1129 : BattleSkill {
		public SkillGp1129(int sid) : base(sid) {
		}

		protected override void RunSkill(BattleHeroData me, BattleHeroData enemy, IBattle Ibat) {
			// Plain damage with config defaults, the same as SkillGp1049.
			int attack = DamageCalc(me, enemy);
			Ibat.SkillDamage(enemy, info.damage_type, attack, info.ignore_dodge == 0);
		}
	}
}
