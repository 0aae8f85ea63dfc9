using System.Threading;
using Swift;
using UnityEngine;
using Xunit;
using static NeiliTests;

public class GrowthTests
{
    /// <summary>
    /// A time a little more than seconds ago.
    /// </summary>
    private static long Ago(int seconds)
    {
        return TimeUtil.GetTime() - seconds * 1000L - 500;
    }

    [Fact]
    public void ACycleOfAChildRaisesTheAptitudesFatigueFallsAndTheNextLaunchsGrowTipListsACycleAway()
    {
        Harness.Launch("gr1");
        // four years old (the countdown in months), five fatigue; a cycle ago and three recovery cycles ago
        Change("gr1", p =>
        {
            p.Profile.Set("age", 4);
            p.Profile.Set("fatigue", 5);
            p.Profile.Set("ageTime", Ago(20));
            p.Profile.Set("fgTime", Ago(3 * GlobalConst.FatigueRecoveryCycle));
        }, () => Client.Profile.AgeCycle == 1);
        Shows("tfQiXueZiZhi/Now \"11\"", "tfNeiGongZiZhi/Now \"11\"", "剩余11月", "progressTxt \"2 / 50\"");
        Change("gr1", p => p.Profile.Set("fgTime", Ago(3 * GlobalConst.FatigueRecoveryCycle)), () => Client.Profile.Fatigue == 0);

        // away for a cycle: the tip tells what the login credited, not what grew on screen above
        Harness.Relaunch();
        Thread.Sleep(300); // the server sees the last launch's link close, so its clock leaves the player to the login
        Harness.Server.Push("gr1", p => p.Profile.Set("ageTime", Ago(20)));
        Shows("GrowTipDlg/txtInfo \"气血资质 +1\\n攻击资质 +1\\n防御资质 +1\\n兵器资质 +1\\n外功资质 +1\\n内功资质 +1\"");
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AtNineteenYearsElevenMonthsTheNextCycleMakesAYoungManWhoseAttributesGrowAndWhosePlanOffersTheBasicCourses()
    {
        Harness.Launch("gr2");
        Change("gr2", p =>
        {
            p.Profile.Set("age", 19);
            p.Profile.Set("agecyc", 11);
            p.Profile.Set("phase", 3);
            p.Profile.Set("ageTime", Ago(20));
        }, () => Client.Profile.Age == 20);
        // 少年's last month raised the aptitudes to 13: 弱冠 grows 4 + round(13 × 0.1) a month
        Shows("txtPhase \"弱冠\"", "tfQiXueZiZhi/Tip \"气血\"", "tfQiXueZiZhi/Now \"100\"", "tfQiXueZiZhi/cycle \"+5/月\"", "tfGongJiZiZhi/Now \"10\"");
        Assert.Equal(new[] { 4, 0, 13 }, new[] { Client.Profile.Phase, Client.Profile.AgeCycle, Client.Profile.QiXueZiZhi });
        Change("gr2", p => p.Profile.Set("ageTime", Ago(20)), () => Client.Profile.AgeCycle == 1);
        Shows("tfQiXueZiZhi/Now \"105\"", "tfGongJiZiZhi/Now \"15\"");

        EngineLoop.Click("btnPlan");
        string plan = EngineLoop.Show();
        foreach (string course in new[] { "负重长跑", "劈柴", "铁布衫", "耍大刀", "开碑手", "吐纳" })
            Assert.Contains("txtName \"" + course + "\"", plan);
        Assert.DoesNotContain("扎马步", plan);
        Assert.Empty(EngineLoop.Errors);
    }
}
