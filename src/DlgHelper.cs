/*
 * Static helpers that turn a count of seconds into display text, either as zero-padded clock
 * strings or as Chinese hour and minute phrases.
 */
using UnityEngine;

public class DlgHelper
{
    public static string GetTimeDesc(long time)
    {
        long h = time / 3600;
        long m = (time - h * 3600) / 60;
        // Seconds are what is left after whole hours, taken mod 60. For example, 3725 gives h=1,
        // m=2, s=5 and "01:02:05".
        long s = (time - h * 3600) % 60;
        return string.Format("{0:00}:{1:00}:{2:00}", h, m, s);
    }

    /// <summary>
    /// 时间格式化，转换成时:分
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    public static string GetTimeDescHM(long time)
    {
        long h = time / 3600;
        long m = (time - h * 3600) / 60;
        return string.Format("{0:00}:{1:00}", h, m);
    }

    public static string GetTimeDescHM_CN(long time)
    {
        int h = (int)(time / 3600);
        int m = (int)((time - h * 3600) / 60);
        if (h > 0)
        {
            return string.Format("{0}小时{1}分钟", h, m);
        }
        else
        {
            return string.Format("{0}分钟", m);
        }
    }

}
