// Stand-in of the game server: claiming the idle income (CMD.AfkGet).
using System;
using System.Collections.Generic;
using Game.Config;
using Swift;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        /// <summary>
        /// Pays the whole minutes idle since "afkTime" (at most GlobalConst.AfkMaxTime) at the per-minute
        /// money and gems of the last main stage cleared (the first one before any), as AFKDlg shows
        /// them, and starts the idle time again.
        /// </summary>
        [Request((ushort)CMD.AfkGet)]
        private Dbase AfkGet(Account a, Dbase args)
        {
            var p = a.Player;
            long now = TimeUtil.GetTime();
            long mins = Math.Min((now - p.Profile.AFKLastGetTime) / 1000, GlobalConst.AfkMaxTime) / 60;
            if (mins < 1)
                throw new Refusal("挂机时间不足一分钟");
            int stage = p.Profile.MainStage;
            StageInfo info = ConfigMgr.Instance.GetStageInfo(stage == 0 ? ConfigMgr.Instance.GetMainNextStage(0) : stage);
            p.Profile.Set("afkTime", now);
            var bonus = new List<Dbase>();
            int money = (int)(mins * info.product_money);
            int gem = (int)(mins * (decimal)info.product_glod);
            if (money > 0)
                bonus.Add(AddReward(p, 3, money, 0));
            if (gem > 0)
                bonus.Add(AddReward(p, 1, gem, 0));
            return new Dbase("bonusLst", bonus);
        }
    }
}
