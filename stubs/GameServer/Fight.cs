// Stand-in of the game server: the result of a stage fight (CMD.StageFight), main line or tower.
using System.Collections.Generic;
using Game.Config;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        /// <summary>
        /// The client fights on its own and reports the result; it is taken as told, but only for the
        /// stage that comes next on its line, and for the tower 50 floors a day. A win makes it the line's last stage cleared (mstage or
        /// tstage), counts statistic 101 (main) or 103 (tower floors today) and gives the stage's
        /// rewards; a loss changes nothing.
        /// </summary>
        [Request((ushort)CMD.StageFight)]
        private Dbase StageFight(Account a, Dbase args)
        {
            var p = a.Player;
            int stageId = args.QueryInt("stageId");
            bool main = args.QueryInt("stageType") == 1;
            int next = main ? ConfigMgr.Instance.GetMainNextStage(p.Profile.MainStage)
                : args.QueryInt("stageType") == 2 ? ConfigMgr.Instance.GetTowerNextStage(p.Profile.TowerStage) : 0;
            if (next == 0 || next != stageId)
                throw new Refusal("只能挑战下一关");
            if (!main && p.GrowProfile.GetStatisticData("103") >= 50)
                throw new Refusal("每日最多通关50层，早上8点重置");
            var bonus = new List<Dbase>();
            if (args.QueryBoolean("win"))
            {
                p.Profile.Set(main ? "mstage" : "tstage", stageId);
                AddStatistic(p, main ? "101" : "103", 1);
                foreach (var kv in ConfigMgr.Instance.GetStageInfo(stageId).bonusDic)
                    foreach (var v in kv.Value)
                        bonus.Add(AddReward(p, kv.Key, v[0], v[1]));
            }
            return new Dbase("bonusLst", bonus);
        }
    }
}
