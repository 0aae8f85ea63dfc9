using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using Xunit;

public class MainServerTests
{
    private static Dbase Send(CMD id, Dbase args = null)
    {
        Dbase reply = null;
        GameSession.Instance.SendAsyn((ushort)id, args, r => reply = r);
        Assert.True(EngineLoop.RunUntil(() => reply != null, 10));
        return reply;
    }

    [Fact]
    public void ARedeemCodeGivesItsRewardsOncePerAccountAndAnUnknownOneIsRefused()
    {
        Harness.Login("cd1");
        Assert.Equal(2, Send(CMD.CdKey, new Dbase("key", "xinshou")).QueryList<Dbase>("bonusLst").Count);
        Assert.Equal(300, PlayerMgr.Instance.Player.Profile.Gem);
        Assert.Equal(3000, PlayerMgr.Instance.Player.Profile.Money);
        Assert.Equal("这个密令已经用过了", Send(CMD.CdKey, new Dbase("key", "XINSHOU")).Desc());
        Assert.Equal("密令无效", Send(CMD.CdKey, new Dbase("key", "NOPE")).Desc());
        Assert.Equal(300, PlayerMgr.Instance.Player.Profile.Gem);
    }

    [Fact]
    public void TheGrowthQueryTellsWhatGrewSinceTheLastOne()
    {
        Harness.Login("gq1");
        Assert.Equal(0, Send(CMD.GrowQuery).Count);
        Harness.Server.FindAccount("gq1").Player.Profile.Set("age", 2);
        Harness.Server.FindAccount("gq1").Player.Profile.Set("qxzz", 14);
        Dbase res = Send(CMD.GrowQuery);
        Assert.Equal(2, res.QueryInt("age"));
        Assert.Equal("{type: 101, num: 4, para: 0}", res.QueryList<Dbase>("lst")[0].ToString());
        Assert.Equal(0, Send(CMD.GrowQuery).Count);
    }
}
