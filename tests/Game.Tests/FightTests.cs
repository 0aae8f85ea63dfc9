using System.Linq;
using DraroTia;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using GameServer;
using Xunit;

public class FightTests
{
    private static PlayerData Server(string account)
    {
        return Harness.Server.FindAccount(account).Player;
    }

    /// <summary>
    /// The fight tab as MainDlg's fight button opens it.
    /// </summary>
    private static void OpenFightTab()
    {
        DlgMgr.Instance.ShowDlg("DlgBishi", DlgGroup.Bottom).GetComponent<DlgBishi>().SetData();
        EngineLoop.Settle();
    }

    [Fact]
    public void TheMainLineBeforeAgeTenShowsItsLockTip()
    {
        Harness.Login("f_lock");
        OpenFightTab();
        Assert.Contains("btnMainLine/Title/Lock [Image UI/lock]", EngineLoop.Show());
        EngineLoop.Click("btnMainLine");
        Assert.Contains("\"10岁开启\"", EngineLoop.Show());
        Assert.Null(DlgMgr.Instance.FindDlg("ChallengeDlg"));
        Assert.Empty(EngineLoop.Errors);
    }

    private static Dbase PassTrial(params int[] skills)
    {
        Dbase reply = null;
        GameSession.Instance.SendAsyn(3503, new Dbase("skills", skills), r => reply = r);
        Assert.True(EngineLoop.RunUntil(() => reply != null, 10));
        return reply;
    }

    [Fact]
    public void TheServerPassesATrialOnlyWithOwnedSkillsThatMeetItsChecksFiveTimesADay()
    {
        Harness.Login("f_trial");
        Assert.Equal("没有这门武功", PassTrial(1002, 0, 0).Desc());
        Assert.Equal("未满足过关条件", PassTrial(0, 0, 0).Desc());
        Assert.Equal(2, PassTrial(1001, 0, 0).QueryList<Dbase>("bonusLst").Count);
        PlayerData p = Server("f_trial");
        Assert.Equal(1, p.Profile.Trial);
        Assert.Equal(20, p.Profile.Data.QueryInt("gfPoint"));
        Assert.Equal(1, p.StuffMgr.GetStuffTotalCount(402));
        Assert.Equal(1, PlayerMgr.Instance.Player.GrowProfile.GetStatisticData("31"));
        Harness.Server.Push("f_trial", s => StandInServer.AddStatistic(s, "31", 4));
        Assert.Equal("每日过关不能超过5次，上午8点刷新！", PassTrial(1001, 0, 0).Desc());
        Assert.Equal(1, p.Profile.Trial);
    }
}
