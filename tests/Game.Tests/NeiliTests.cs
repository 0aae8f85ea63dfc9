using DraroTia;
using Swift;
using UnityEngine;
using Xunit;

public class NeiliTests
{
    [Fact]
    public void NeiliGrowsByTheCyclesPassedUpToAHundredTimesTheRow()
    {
        Harness.Login("n1");
        PlayerProfile pr = PlayerMgr.Instance.Player.Profile;
        long start = TimeUtil.GetTime() - 65000;
        Harness.Server.Push("n1", p => p.Profile.Set("nlTime", start));
        Assert.True(EngineLoop.RunUntil(() => pr.NeiliExp == 20, 5));
        Assert.Equal(start + 60000, pr.LastNeiliTime);
        Harness.Server.Push("n1", p => { p.Profile.Set("nlexp", 9995); p.Profile.Set("nlTime", start); });
        Assert.True(EngineLoop.RunUntil(() => pr.NeiliExp == 10000, 5));
        Assert.Equal(start + 60000, pr.LastNeiliTime);
    }
}
