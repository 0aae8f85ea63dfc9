using System;
using Swift;

namespace DraroTia
{
    /// <summary>
    /// Tells the screens when the day's counters start anew, at 8:00 each morning.
    /// </summary>
    public class DailyRefreshMgr
    {
        public static readonly DailyRefreshMgr Instance = new DailyRefreshMgr();

        public const int RefreshHour = 8;

        public event Action onDailyRefresh;

        private DailyRefreshMgr()
        {
            Arm();
        }

        /// <summary>
        /// The next 8:00 after the time t.
        /// </summary>
        public static long NextRefreshTime(long t)
        {
            long refresh = TimeUtil.GetZeroTime(t) + RefreshHour * ProjectS.Lib.TimeUtil.HOUR_MILLISECONDS;
            return refresh > t ? refresh : refresh + ProjectS.Lib.TimeUtil.DAY_MILLISECONDS;
        }

        private void Arm()
        {
            long now = TimeUtil.GetTime();
            Global.SetRealTimer("DailyRefresh", (int)(NextRefreshTime(now) - now), state =>
            {
                Arm();
                if (onDailyRefresh != null)
                    onDailyRefresh();
            }, null);
        }
    }
}
