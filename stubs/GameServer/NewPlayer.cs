// Stand-in of the game server: a new account's player, made from the tables.
using DraroTia;
using Game.Config;
using Swift;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        /// <summary>
        /// The shops' pages in ShopInfo: 0 gems, 1 money, 2 name cards.
        /// </summary>
        private static readonly int[] ShopTypes = { 0, 1, 2 };

        private const int FirstHero = 1111;

        private static PlayerData NewPlayer()
        {
            var p = new PlayerData();
            long now = TimeUtil.GetTime();
            var pr = p.Profile;
            pr.Set("name", string.Empty);
            foreach (var key in new[] { "age", "agecyc", "nlexp", "mstage", "tstage", "trial", "fatigue", "dCoin", "sign", "drug", "score" })
                pr.Set(key, 0);
            pr.Set("phase", 1);
            pr.Set("nlid", 1);
            pr.Set("money", 1000);
            pr.Set("gem", 100);
            pr.Set("tiaoxi", ConfigMgr.Instance.GetNeiliInfo(1).breath_limit);
            foreach (var key in new[] { "regTime", "ageTime", "nlTime", "afkTime", "fgTime" })
                pr.Set(key, now);
            foreach (var attr in new[] { "qx", "gj", "fy", "bq", "wg", "ng" })
            {
                pr.Set(attr, attr == "qx" ? 100 : 10);
                pr.Set(attr + "zz", 10);
            }
            var courses = new Dbase();
            foreach (var id in new[] { 1, 2, 3, 4, 5, 6, 11, 12, 13, 14, 15, 16, 21 })
                courses[id.ToString()] = 1;
            pr.Set("course", courses);
            int tasks = 0;
            while (ConfigMgr.Instance.GetTaskInfo(tasks) != null)
                tasks++;
            pr.Set("task", new int[tasks]);

            var grow = p.GrowProfile;
            grow.Set("stt", new Dbase());
            grow.Set("skf", new Dbase("1", 1));
            var expects = new Dbase();
            foreach (var id in new[] { 2, 3 })
                expects[id.ToString()] = new Dbase("s", 1) { ["t"] = now };
            grow.Set("exp", expects);

            p.HeroMgr.Apply(new Dbase("token", NewKey()) { ["id"] = FirstHero, ["lv"] = 1, ["equip"] = new Dbase() });
            foreach (var item in new[] { new[] { 7, 20 }, new[] { 101, 3 }, new[] { 201, 5 }, new[] { 202, 1 }, new[] { 401, 1 }, new[] { 1001, 1 }, new[] { 1003, 1 } })
                AddItem(p, item[0], item[1]);
            p.SkillMgr.Apply(new Dbase("token", NewKey()) { ["gid"] = 1001, ["lv"] = 1, ["exp"] = 0 });
            pr.Set("lotType", 1);
            pr.Set("lotTime", now);
            TimedRefresh(p);
            return p;
        }

        /// <summary>
        /// Statistics that count one day only.
        /// </summary>
        private static readonly string[] DailyStatistics = { "25", "31", "33", "103" };

        /// <summary>
        /// At 8:00 the day's counters start anew: pills taken, breaths left, the daily statistics
        /// and the daily tasks.
        /// </summary>
        private static void DailyReset(Account a)
        {
            long now = TimeUtil.GetTime();
            if (now < a.NextDailyReset)
                return;
            a.NextDailyReset = DailyRefreshMgr.NextRefreshTime(now);
            var pr = a.Player.Profile;
            pr.Set("drug", 0);
            pr.Set("tiaoxi", ConfigMgr.Instance.GetNeiliInfo(pr.NeiliID).breath_limit + pr.TiaoxiTimesAdd);
            var stt = new Dbase();
            foreach (var kv in a.Player.GrowProfile.StatisticData)
                if (System.Array.IndexOf(DailyStatistics, kv.Key) < 0)
                    stt[kv.Key] = kv.Value;
            a.Player.GrowProfile.Set("stt", stt);
            int[] tasks = pr.TaskList;
            for (int i = 0; i < tasks.Length; i++)
                if (ConfigMgr.Instance.GetTaskInfo(i).task_type == 1)
                    tasks[i] = 0;
            pr.Set("task", tasks);
        }

        /// <summary>
        /// Stacks an item onto the stack the player has, or makes one; equipment is one stack a piece.
        /// </summary>
        public static void AddItem(PlayerData p, int id, int num)
        {
            if (ConfigMgr.Instance.GetItemInfo(id).type != ItemTypeDefine.Equip)
            {
                foreach (var st in p.StuffMgr.Values)
                {
                    if (st.id == id)
                    {
                        st.Set("num", st.Count + num);
                        return;
                    }
                }
                p.StuffMgr.Apply(new Dbase("token", NewKey()) { ["id"] = id, ["num"] = num });
                return;
            }
            for (int i = 0; i < num; i++)
                p.StuffMgr.Apply(new Dbase("token", NewKey()) { ["id"] = id, ["num"] = 1, ["lv"] = 0, ["exp"] = 0 });
        }
    }
}
