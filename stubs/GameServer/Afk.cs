// Stand-in of the game server: claiming the idle income (CMD.AfkGet).
using System.Collections.Generic;
using DraroTia.Business;
using Swift;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        /// <summary>
        /// Pays the idle income since "afkTime" (bnCommonHelper.CalcAfkIncome, as AFKDlg shows it) and
        /// starts the idle time again.
        /// </summary>
        [Request((ushort)CMD.AfkGet)]
        private Dbase AfkGet(Account a, Dbase args)
        {
            var p = a.Player;
            long now = TimeUtil.GetTime(), mins;
            int[] income;
            bnCommonHelper.CalcAfkIncome(p.Profile, now, out mins, out income);
            if (mins < 1)
                throw new Refusal("挂机时间不足一分钟");
            p.Profile.Set("afkTime", now);
            var bonus = new List<Dbase>();
            for (int i = 0; i < income.Length; i++)
                if (income[i] > 0)
                    bonus.Add(AddReward(p, bnCommonHelper.AfkIncomeTypes[i], income[i], 0));
            return new Dbase("bonusLst", bonus);
        }
    }
}
