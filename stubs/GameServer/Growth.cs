// Stand-in of the game server: growing up (the cycles of the phases: growth, months, years, phases)
// and fatigue recovery, on the neili clock's timer.
using System;
using DraroTia;
using Game.Config;
using Swift;

namespace GameServer
{
    public partial class StandInServer
    {
        /// <summary>
        /// A cycle of the player's phase has passed since its "ageTime", or a FatigueRecoveryCycle
        /// since its "fgTime".
        /// </summary>
        private static bool GrowthDue(PlayerData p)
        {
            long now = TimeUtil.GetTime();
            return now - p.Profile.LastAgeRefreshTime >= ConfigMgr.Instance.GetPhaseInfo(p.Profile.Phase).cycle_time * 1000L
                || now - p.Profile.Data.QueryLong("fgTime") >= GlobalConst.FatigueRecoveryCycle * 1000L;
        }

        /// <summary>
        /// Runs each cycle passed since "ageTime" by the phase it falls in, as DlgPractice shows it: a
        /// mode-0 phase adds growthrates to the aptitudes, a mode-1 one growthrates plus the rounded
        /// aptitude times convertrates to the attributes; after cycles_per_year cycles the age rises
        /// and the phase follows start_age. Fatigue falls a point per FatigueRecoveryCycle since "fgTime".
        /// </summary>
        private static void CreditGrowth(PlayerData p)
        {
            var pr = p.Profile;
            long now = TimeUtil.GetTime();
            PhaseInfo info;
            while (now - pr.LastAgeRefreshTime >= (info = ConfigMgr.Instance.GetPhaseInfo(pr.Phase)).cycle_time * 1000L)
            {
                pr.Set("ageTime", pr.LastAgeRefreshTime + info.cycle_time * 1000L);
                for (int i = 0; i < Attributes.Length; i++)
                {
                    string field = info.mode == 0 ? Attributes[i] + "zz" : Attributes[i];
                    int grow = info.growthrates[i] + (info.mode == 0 ? 0 : (int)Math.Round(pr.Data.QueryInt(Attributes[i] + "zz") * info.convertrates[i]));
                    pr.Set(field, pr.Data.QueryInt(field) + grow);
                }
                pr.Set("agecyc", pr.AgeCycle + 1);
                if (pr.AgeCycle < info.cycles_per_year)
                    continue;
                pr.Set("agecyc", 0);
                pr.Set("age", pr.Age + 1);
                PhaseInfo next = ConfigMgr.Instance.GetPhaseInfo(pr.Phase + 1);
                if (next != null && pr.Age >= next.start_age)
                    pr.Set("phase", next.id);
            }
            long n = (now - pr.Data.QueryLong("fgTime")) / (GlobalConst.FatigueRecoveryCycle * 1000L);
            pr.Set("fgTime", pr.Data.QueryLong("fgTime") + n * GlobalConst.FatigueRecoveryCycle * 1000L);
            pr.Set("fatigue", (int)Math.Max(0, pr.Fatigue - n));
        }
    }
}
