// Stand-in of the game server: neili (pills 3811, breathing 3812/3813, breaking through 3810, the
// gain of every cycle) and the skill tree (unlocking a floor 4000, learning a skill 4010 and its course).
using System;
using System.Threading;
using DraroTia;
using DraroTia.Business;
using Game.Config;
using Swift;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        private Timer neiliClock;

        /// <summary>
        /// Once a second every player gets the neili of the cycles (GlobalConst.NeiLiCycle) passed since
        /// its "nlTime", pushed to its client, whose NeiliDlg counts the same cycles from the same time;
        /// and a player online the growing up and fatigue recovery passed (Growth.cs); one away gets them
        /// at its next login, whose catch-up the grow tip tells.
        /// </summary>
        private void StartNeiliClock()
        {
            neiliClock = new Timer(_ =>
            {
                try
                {
                    lock (gate)
                        foreach (Account a in accounts.Values)
                        {
                            if (a.Player != null && NeiliCycles(a.Player) > 0)
                                Push(a.Name, CreditNeili);
                            if (a.Player != null && Online(a) && GrowthDue(a.Player))
                                Push(a.Name, CreditGrowth);
                        }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                }
            }, null, 1000, 1000);
        }

        private static long NeiliCycles(PlayerData p)
        {
            return (TimeUtil.GetTime() - p.Profile.LastNeiliTime) / (GlobalConst.NeiLiCycle * 1000L);
        }

        private static void CreditNeili(PlayerData p)
        {
            var pr = p.Profile;
            long n = NeiliCycles(p);
            pr.Set("nlTime", pr.LastNeiliTime + n * GlobalConst.NeiLiCycle * 1000L);
            AddNeiliExp(p, (int)n * (ConfigMgr.Instance.GetNeiliInfo(pr.NeiliID).exp_cycle + pr.NeiliSpeedAdd));
        }

        /// <summary>
        /// Neili exp grows up to a hundred times the row's exp, where NeiliDlg shows the speed as 0;
        /// returns what was added.
        /// </summary>
        private static int AddNeiliExp(PlayerData p, int exp)
        {
            var pr = p.Profile;
            exp = Math.Max(0, Math.Min(exp, ConfigMgr.Instance.GetNeiliInfo(pr.NeiliID).exp * 100 - pr.NeiliExp));
            pr.Set("nlexp", pr.NeiliExp + exp);
            return exp;
        }

        [Request(3811)]
        private Dbase TakeDrug(Account a, Dbase args)
        {
            var p = a.Player;
            var st = p.StuffMgr.Query(args.QueryString("token"));
            var row = ConfigMgr.Instance.GetNeiliInfo(p.Profile.NeiliID);
            if (st == null || st.Count <= 0 || st.stInfo.type != ItemTypeDefine.Drug)
                throw new Refusal("没有这种丹药");
            if (st.stInfo.level_id > row.level_id)
                throw new Refusal("境界不足，无法服用");
            if (p.Profile.DrugTimes >= row.drug_limit + p.Profile.DrugTimesAdd)
                throw new Refusal("今日服用次数已用完");
            TakeItem(p, st.id, 1);
            p.Profile.Set("drug", p.Profile.DrugTimes + 1);
            return new Dbase("exp", AddNeiliExp(p, st.stInfo.relation));
        }

        /// <summary>
        /// A breath runs one cycle at once.
        /// </summary>
        [Request(3812)]
        private Dbase Breathe(Account a, Dbase args)
        {
            var pr = a.Player.Profile;
            if (pr.TiaoxiTimes <= 0)
                throw new Refusal("今日调息次数已用完");
            pr.Set("tiaoxi", pr.TiaoxiTimes - 1);
            return new Dbase("exp", AddNeiliExp(a.Player, ConfigMgr.Instance.GetNeiliInfo(pr.NeiliID).exp_cycle + pr.NeiliSpeedAdd));
        }

        /// <summary>
        /// 调息符 (kept, not used up) breathes at a click instead of holding.
        /// </summary>
        [Request(3813)]
        private Dbase BreatheQuick(Account a, Dbase args)
        {
            if (a.Player.StuffMgr.GetStuffTotalCount(99999) <= 0)
                throw new Refusal("没有调息符");
            return Breathe(a, args);
        }

        /// <summary>
        /// With the row's exp full, the next row, paying its item; the exp beyond goes along, and the
        /// day's pills and breaths start anew.
        /// </summary>
        [Request(3810)]
        private Dbase BreakOut(Account a, Dbase args)
        {
            var p = a.Player;
            var pr = p.Profile;
            var row = ConfigMgr.Instance.GetNeiliInfo(pr.NeiliID);
            var next = ConfigHelper.GetNextNeili(pr.NeiliID);
            if (next == null)
                throw new Refusal("内力已达最高境界");
            if (pr.NeiliExp < row.exp)
                throw new Refusal("内力修为不足");
            if (next.item_id > 0 && !TakeItem(p, next.item_id, next.item_num))
                throw new Refusal("突破所需物品数量不足！");
            pr.Set("nlid", next.id);
            pr.Set("nlexp", pr.NeiliExp - row.exp);
            pr.Set("drug", 0);
            pr.Set("tiaoxi", next.breath_limit + pr.TiaoxiTimesAdd);
            return null;
        }

        [Request(4000)]
        private Dbase UnlockSkillFloor(Account a, Dbase args)
        {
            var p = a.Player;
            int floor = args.QueryInt("fr");
            var info = ConfigMgr.Instance.GetSkillTreeFloorInfo(floor);
            if (info == null || p.GrowProfile.GetSkillFloor(floor) == 1)
                throw new Refusal("这一层无需解锁");
            if (p.GrowProfile.GetSkillFloor(floor - 1) != 1)
                throw new Refusal("请先解锁上一层");
            if (!bnCommonHelper.IsCondGpActive(p, info.condition))
                throw new Refusal("解锁条件未达成");
            p.GrowProfile.Set("skf", With(p.GrowProfile.Data.QueryDbase("skf"), floor.ToString(), 1));
            return null;
        }

        [Request(4010)]
        private Dbase LearnSkill(Account a, Dbase args)
        {
            var p = a.Player;
            int gid = args.QueryInt("sk");
            var info = ConfigHelper.GetSkillTreeInfo(gid);
            if (!bnCommonHelper.CanSkillLearned(p, gid))
                throw new Refusal(info == null ? "没有这门武功" : p.SkillMgr.GetSkill_gid(gid) != null ? "已学会这门武功"
                    : p.GrowProfile.GetSkillFloor(info.floor) != 1 ? "这一层尚未解锁" : "所需残页不足");
            TakeItem(p, info.item_id, info.item_num);
            p.SkillMgr.Apply(new Dbase("token", NewKey()) { ["gid"] = gid, ["lv"] = 1, ["exp"] = 0 });
            CourseInfo course = ConfigHelper.GetCourseByParam(gid);
            if (course != null)
                p.Profile.Set("course", With(p.Profile.CourseList, course.id.ToString(), 1));
            AddStatistic(p, "36", 1);
            return null;
        }
    }
}
