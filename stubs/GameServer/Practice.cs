// Stand-in of the game server: the practice tab's requests (the plan, fatigue drugs, expectations,
// sign-in, tasks) and the account reset.
using System.Collections.Generic;
using DraroTia;
using DraroTia.Business;
using Game.Config;
using Swift;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        /// <summary>
        /// Runs six courses in order: each adds its fatigue and gives its reward (a skill course by
        /// the skill's level, its exp to that skill). Replies the new ids of the skills that rose.
        /// </summary>
        [Request(3800)]
        private Dbase ExecutePlan(Account a, Dbase args)
        {
            PlayerData p = a.Player;
            List<int> cids = args.QueryList<int>("cidlist");
            if (cids == null || cids.Count != 6)
                throw new Refusal("练功安排数量不足！");
            if (p.Profile.Fatigue >= ConfigMgr.Instance.GetPhaseInfo(p.Profile.Phase).fatigue_limit + p.Profile.FatigueLimitAdd)
                throw new Refusal("疲劳度已满，请先休息");
            var courses = new List<CourseInfo>();
            foreach (int cid in cids)
            {
                CourseInfo c = ConfigMgr.Instance.GetCourseInfo(cid);
                if (c == null || p.Profile.CourseList.QueryInt(cid.ToString()) == 0 || p.Profile.Age < c.age_appear || p.Profile.Age >= c.age_disappear)
                    throw new Refusal("没有这门课程");
                courses.Add(c);
            }
            var up = new List<int>();
            foreach (CourseInfo c in courses)
            {
                Skill sk = c.category == (int)CourseType.ProToSkill ? p.SkillMgr.GetSkill_gid(c.para) : null;
                int level = sk == null ? 0 : sk.level;
                AddReward(p, BonusType.Fatigue, c.add_fatigue, 0);
                GrantReward(p, bnCommonHelper.GetCourseReward(p, c), c.para);
                for (int lv = level + 1; sk != null && lv <= sk.level; lv++)
                    up.Add(ConfigHelper.GetSkillID(c.para, lv));
            }
            AddStatistic(p, "24", 1);
            AddStatistic(p, "25", 1);
            return new Dbase("sk", up);
        }

        /// <summary>
        /// Takes the first fatigue drug the player has, as the drug dialog offers it (one 中还丹, else
        /// up to three 小还丹), and lowers the fatigue by what they remove.
        /// </summary>
        [Request((ushort)GameCmd._3950_OneKeyUse)]
        private Dbase OneKeyUse(Account a, Dbase args)
        {
            PlayerData p = a.Player;
            foreach (int[] drug in new[] { new[] { (int)StuffId.EatDrug_MiddleHeal, 1 }, new[] { (int)StuffId.EatDrug_MinorHeal, 3 } })
            {
                int num = System.Math.Min(drug[1], p.StuffMgr.GetStuffTotalCount(drug[0]));
                if (num == 0)
                    continue;
                if (p.Profile.Fatigue == 0)
                    throw new Refusal("当前没有疲劳");
                TakeItem(p, drug[0], num);
                int cut = System.Math.Min(p.Profile.Fatigue, num * ConfigMgr.Instance.GetItemInfo(drug[0]).relation);
                return new Dbase("result", new List<Dbase>() { AddReward(p, BonusType.Fatigue, -cut, 0) });
            }
            throw new Refusal("没有可用的丹药");
        }

        [Request(3920)]
        private Dbase ClaimExpect(Account a, Dbase args)
        {
            int id = args.QueryInt("id");
            Dbase e = a.Player.GrowProfile.ExpectList.QueryDbase(id.ToString());
            if (e == null || e.QueryInt("s") != ExpectStateDefine.Done)
                throw new Refusal("期待尚未达成");
            SetExpect(a.Player, id, ExpectStateDefine.Receive, e.QueryLong("t"));
            return new Dbase("bonusLst", GrantReward(a.Player, ConfigMgr.Instance.GetExpectInfo(id).reward));
        }

        /// <summary>
        /// After each request: an expectation unlocks (its time starts) once its unlock condition
        /// holds, is done once its finish condition holds within its time, and expires after it.
        /// </summary>
        public static void UpdateExpects(PlayerData p)
        {
            long now = TimeUtil.GetTime();
            foreach (ExpectInfo info in ConfigMgr.Instance.GetExpectInfos().Values)
            {
                Dbase e = p.GrowProfile.ExpectList.QueryDbase(info.id.ToString());
                int s = e == null ? ExpectStateDefine.Lock : e.QueryInt("s");
                long t = e == null ? now : e.QueryLong("t");
                int old = s;
                if (s == ExpectStateDefine.Lock && (info.conditionunlock == 0 || p.GrowProfile.GetCondState(info.conditionunlock) == 1))
                {
                    s = ExpectStateDefine.Unlock;
                    t = now;
                }
                if (s == ExpectStateDefine.Unlock)
                    s = info.time > 0 && now >= t + info.time * 1000L ? ExpectStateDefine.Expire
                        : p.GrowProfile.GetCondState(info.conditionfinish) == 1 ? ExpectStateDefine.Done : s;
                if (s != old)
                    SetExpect(p, info.id, s, t);
            }
        }

        private static void SetExpect(PlayerData p, int id, int state, long t)
        {
            var expects = new Dbase();
            foreach (var kv in p.GrowProfile.ExpectList)
                expects[kv.Key] = kv.Value;
            expects[id.ToString()] = new Dbase("s", state) { ["t"] = t };
            p.GrowProfile.Set("exp", expects);
        }

        /// <summary>
        /// Day n of the calendar can be claimed from the n-th day after registration on, once.
        /// </summary>
        [Request(3504)]
        private Dbase SignIn(Account a, Dbase args)
        {
            PlayerProfile pr = a.Player.Profile;
            int day = args.QueryInt("sign");
            SignInfo info = ConfigMgr.Instance.GetSignInfo(day);
            if (info == null || day > TimeUtil.DaysBetweenTwoDateTime(TimeUtil.GetDateTime(pr.RegisterTime), TimeUtil.GetTodayDate()) + 1)
                throw new Refusal("签到时间未到");
            if ((pr.Sign & (1 << day)) != 0)
                throw new Refusal("今天已经签到过了");
            pr.Set("sign", pr.Sign | (1 << day));
            return new Dbase("bonusLst", GrantReward(a.Player, info.reward_id));
        }

        [Request(3300)]
        private Dbase ClaimTask(Account a, Dbase args)
        {
            int id = args.QueryInt("taskid");
            int[] tasks = a.Player.Profile.TaskList;
            int state = id >= 0 && id < tasks.Length ? tasks[id] : 0;
            if (state != 1)
                throw new Refusal(state == 2 ? "奖励已经领取" : "该任务尚未完成");
            tasks[id] = 2;
            a.Player.Profile.Set("task", tasks);
            return new Dbase("bonusLst", GrantReward(a.Player, ConfigMgr.Instance.GetTaskInfo(id).reward_id));
        }

        /// <summary>
        /// The account starts anew: its next login finds a new player, as at the first one.
        /// </summary>
        [Request(9000)]
        private Dbase ResetAccount(Account a, Dbase args)
        {
            if (args.QueryString("account") != a.Name)
                throw new Refusal("账号不符");
            a.Player = NewPlayer();
            a.NextDailyReset = 0;
            TakeChanges(a.Player);
            return null;
        }
    }
}
