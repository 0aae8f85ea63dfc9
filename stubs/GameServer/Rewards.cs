// Stand-in of the game server: granting rewards, taking items and counting statistics, shared by
// the request handlers.
using System.Collections.Generic;
using DraroTia;
using Game.Config;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        private static readonly string[] Attributes = { "qx", "gj", "fy", "bq", "wg", "ng" };

        /// <summary>
        /// Gives one reward (RewardInfo/loot type numbering) and returns it as a "bonusLst" entry.
        /// Skill exp (24) goes to the skill of group skillGid, levelling it up along its rows.
        /// </summary>
        public static Dbase AddReward(PlayerData p, int type, int num, int para, int skillGid = 0)
        {
            var pr = p.Profile;
            switch (type)
            {
                case BonusType.Gem: pr.Set("gem", pr.Gem + num); break;
                case BonusType.Money: pr.Set("money", pr.Money + num); break;
                case BonusType.DisbandCoin: pr.Set("dCoin", pr.DisbandCoin + num); break;
                case BonusType.Hero: AddHeroCard(p, para); break;
                case BonusType.Item: AddItem(p, para, num); break;
                case BonusType.SkillExp: AddSkillExp(p, skillGid, num + pr.SkillExpAdd); break;
                case BonusType.Fatigue: pr.Set("fatigue", pr.Fatigue + num); break;
                default:
                    string field = type > 100 && type <= 106 ? Attributes[type - 101] + "zz"
                        : type > 110 && type <= 116 ? Attributes[type - 111]
                        : type == 5 ? "sectExp" : type == 6 ? "heroExp" : type == 7 ? "soul" : "gfPoint";
                    pr.Set(field, pr.Data.QueryInt(field) + num);
                    break;
            }
            return BonusUtil.BuildBonus(type, num, para);
        }

        public static List<Dbase> GrantReward(PlayerData p, int rewardId, int skillGid = 0)
        {
            var bonus = new List<Dbase>();
            foreach (var r in ConfigHelper.GetRewardList(rewardId))
                bonus.Add(AddReward(p, r.reward_type, r.reward_count, r.reward_result_id, skillGid));
            return bonus;
        }

        /// <summary>
        /// A hero the player has already is not given twice.
        /// </summary>
        private static void AddHeroCard(PlayerData p, int heroId)
        {
            foreach (var h in p.HeroMgr.Values)
                if (h.id == heroId)
                    return;
            p.HeroMgr.Apply(new Dbase("token", NewKey()) { ["id"] = heroId, ["lv"] = 1, ["equip"] = new Dbase() });
        }

        private static void AddSkillExp(PlayerData p, int gid, int exp)
        {
            Skill sk = p.SkillMgr.GetSkill_gid(gid);
            if (sk == null)
                return;
            int level = sk.level;
            exp += sk.Exp;
            int top = ConfigHelper.GetHighestLvlInSkillGroup(gid);
            SkillInfo info;
            while (level < top && (info = ConfigMgr.Instance.GetSkillInfo(ConfigHelper.GetSkillID(gid, level))) != null && exp >= info.exp)
            {
                exp -= info.exp;
                level++;
            }
            sk.Set("lv", level);
            sk.Set("exp", exp);
        }

        /// <summary>
        /// Takes num of item id from the player's stacks; false (and nothing taken) when short.
        /// </summary>
        public static bool TakeItem(PlayerData p, int id, int num)
        {
            if (p.StuffMgr.GetStuffTotalCount(id) < num)
                return false;
            foreach (var st in new List<Stuff>(p.StuffMgr.Values))
            {
                if (st.id != id || num == 0)
                    continue;
                int take = System.Math.Min(num, st.Count);
                num -= take;
                if (take == st.Count)
                    p.StuffMgr.Remove(st.Token);
                else
                    st.Set("num", st.Count - take);
            }
            return true;
        }

        /// <summary>
        /// A copy of d (none: an empty one) with key set to value, to be set anew as the field's changed value.
        /// </summary>
        private static Dbase With(Dbase d, string key, object value)
        {
            var copy = new Dbase();
            foreach (var kv in d ?? new Dbase())
                copy[kv.Key] = kv.Value;
            copy[key] = value;
            return copy;
        }

        /// <summary>
        /// Counts a statistic up; the tasks counting it become claimable once they reach their target.
        /// </summary>
        public static void AddStatistic(PlayerData p, string key, int n)
        {
            var stt = With(p.GrowProfile.StatisticData, key, p.GrowProfile.GetStatisticData(key) + n);
            p.GrowProfile.Set("stt", stt);
            int[] tasks = p.Profile.TaskList;
            for (int i = 0; i < tasks.Length; i++)
            {
                var task = ConfigMgr.Instance.GetTaskInfo(i);
                if (tasks[i] == 0 && task.effect_para.ToString() == key && stt.QueryInt(key) >= task.task_require)
                    tasks[i] = 1;
            }
            p.Profile.Set("task", tasks);
        }
    }
}
