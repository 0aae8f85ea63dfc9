/*
 * Exposes the player's server-side profile values as read-only typed properties, each of which
 * queries its own key from the inherited Data store on every read, so nothing is cached here.
 * ComType ties the object to the ST_PLAYERPROFILE type. Task progress is the only derived part:
 * TaskList copies the "task" list into an array, treating an absent list as empty, and
 * GetTaskState indexes that array by task id.
 */
using Swift.Lib;

namespace DraroTia
{
    /// <summary>
    /// The player's own values, under the field names the server uses.
    /// </summary>
    public class PlayerProfile : IDirtyObject
    {
        /// <summary>
        /// Identifies this dirty object by the ST_PLAYERPROFILE type value.
        /// </summary>
        public override ECComType ComType { get { return ECComType.ST_PLAYERPROFILE; } }

        public string NickName { get { return Data.QueryString("name"); } }
        public int Age { get { return Data.QueryInt("age"); } }
        public int AgeCycle { get { return Data.QueryInt("agecyc"); } }
        public int Phase { get { return Data.QueryInt("phase"); } }
        public long LastAgeRefreshTime { get { return Data.QueryLong("ageTime"); } }
        public long RegisterTime { get { return Data.QueryLong("regTime"); } }

        public int Gem { get { return Data.QueryInt("gem"); } }
        public int Money { get { return Data.QueryInt("money"); } }
        public int DisbandCoin { get { return Data.QueryInt("dCoin"); } }
        public int ForceScore { get { return Data.QueryInt("score"); } }

        public int Fatigue { get { return Data.QueryInt("fatigue"); } }
        public int FatigueLimitAdd { get { return Data.QueryInt("fglmta"); } }
        public int SkillExpAdd { get { return Data.QueryInt("skExpAdd"); } }
        /// <summary>
        /// Unlike the scalar fields, the course entry is returned as a nested Dbase whose own keys
        /// the caller must query.
        /// </summary>
        public Dbase CourseList { get { return Data.QueryDbase("course"); } }

        /// <summary>
        /// Each base attribute here has a matching ZiZhi property below, read from the same short
        /// key with a "zz" suffix.
        /// </summary>
        public int QiXue { get { return Data.QueryInt("qx"); } }
        public int GongJi { get { return Data.QueryInt("gj"); } }
        public int FangYu { get { return Data.QueryInt("fy"); } }
        public int BingQi { get { return Data.QueryInt("bq"); } }
        public int WaiGong { get { return Data.QueryInt("wg"); } }
        public int NeiGong { get { return Data.QueryInt("ng"); } }
        public int QiXueZiZhi { get { return Data.QueryInt("qxzz"); } }
        public int GongJiZiZhi { get { return Data.QueryInt("gjzz"); } }
        public int FangYuZiZhi { get { return Data.QueryInt("fyzz"); } }
        public int BingQiZiZhi { get { return Data.QueryInt("bqzz"); } }
        public int WaiGongZiZhi { get { return Data.QueryInt("wgzz"); } }
        public int NeiGongZiZhi { get { return Data.QueryInt("ngzz"); } }

        public int NeiliID { get { return Data.QueryInt("nlid"); } }
        public int NeiliExp { get { return Data.QueryInt("nlexp"); } }
        public long LastNeiliTime { get { return Data.QueryLong("nlTime"); } }
        public int NeiliSpeedAdd { get { return Data.QueryInt("nlSpdAdd"); } }
        public int DrugTimes { get { return Data.QueryInt("drug"); } }
        public int DrugTimesAdd { get { return Data.QueryInt("drugAdd"); } }
        public int TiaoxiTimes { get { return Data.QueryInt("tiaoxi"); } }
        public int TiaoxiTimesAdd { get { return Data.QueryInt("tiaoxiAdd"); } }

        public int MainStage { get { return Data.QueryInt("mstage"); } }
        public int TowerStage { get { return Data.QueryInt("tstage"); } }
        public int Trial { get { return Data.QueryInt("trial"); } }
        public long AFKLastGetTime { get { return Data.QueryLong("afkTime"); } }

        /// <summary>
        /// Task states by task id: 0 under way, 1 done and claimable, 2 claimed.
        /// </summary>
        public int[] TaskList { get { return (Data.QueryList<int>("task") ?? new System.Collections.Generic.List<int>()).ToArray(); } }
        /// <summary>
        /// Bit n set: day n of the sign-in calendar is claimed.
        /// </summary>
        public int Sign { get { return Data.QueryInt("sign"); } }

        public int LotteryType { get { return Data.QueryInt("lotType"); } }
        public long LotterySwitchTime { get { return Data.QueryLong("lotTime"); } }
        public long LastMoneyShopRefreshTime { get { return Data.QueryLong("mShopTime"); } }
        public long LastMorningRefreshTime { get { return Data.QueryLong("mornTime"); } }
        public long LastMonthRefreshTime { get { return Data.QueryLong("monthTime"); } }

        /// <summary>
        /// Returns the state of one task. Ids outside 0..Length-1 read as 0, the same as under way;
        /// this covers negative ids, ids past the end, and a missing list. For example, with tasks
        /// [2, 1], id 1 gives 1 and id 5 gives 0.
        /// </summary>
        public int GetTaskState(int taskid)
        {
            // TaskList builds a new array on each read, so it is fetched once into a local for
            // both the bounds check and the lookup.
            int[] tasks = TaskList;
            return taskid >= 0 && taskid < tasks.Length ? tasks[taskid] : 0;
        }
    }
}
