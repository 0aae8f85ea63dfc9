using DraroTia;
using GameServer;
using UnityEngine;
using Xunit;

public class PracticeTests
{
    private static T Open<T>(string dlg) where T : Component
    {
        return DlgMgr.Instance.ShowDlg(dlg, DlgGroup.Middle).GetComponent<T>();
    }

    [Fact]
    public void ADoneExpectationIsClaimedAndARunningOneShowsItsTimeLeft()
    {
        Harness.Login("expect1");
        Harness.Server.Push("expect1", p => { StandInServer.AddStatistic(p, "24", 3); StandInServer.UpdateExpects(p); });
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.GrowProfile.ExpectList.QueryDbase("2").QueryInt("s") == 2, 5));
        Open<ExpectDlg>("ExpectDlg").SetData();
        string screen = EngineLoop.Show();
        Assert.Contains("txtDesc \"学会武功<color=red>1</color>/3门\"", screen);
        Assert.Contains("txtTime \"7天\"", screen);

        EngineLoop.Click("btnReceive");
        screen = EngineLoop.Show();
        Assert.Contains("ExpectTipDlg/txtName \"勤学苦练\"", screen);
        Assert.Contains("\"物品 <color=green>+2</color>\"", screen);
        Assert.DoesNotContain("btnReceive", screen);
        Assert.Equal(7, PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(201));
        Assert.Equal(3, Harness.Server.FindAccount("expect1").Player.GrowProfile.ExpectList.QueryDbase("2").QueryInt("s"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheRuleDialogsResetAskedAndConfirmedStartsTheAccountAnew()
    {
        Harness.Login("reset1");
        ProjectS.Game.Player.Instance.PlayerID = "reset1";
        PlayerData old = Harness.Server.FindAccount("reset1").Player;
        Harness.Server.Push("reset1", p => StandInServer.AddReward(p, 3, 500, 0));
        PlayerPrefs.SetString("course", "1,2,3,4,5,6");
        Open<RuleDlg>("RuleDlg").SetData((int)RuleType.Practice);
        Assert.DoesNotContain("RuleDlg/Tower", EngineLoop.Show());

        EngineLoop.Click("ResetBtn");
        EngineLoop.Click("btnCancel");
        Assert.Same(old, Harness.Server.FindAccount("reset1").Player);
        EngineLoop.Click("ResetBtn");
        Assert.Contains("确定关闭并开始新的游戏吗", EngineLoop.Show());
        EngineLoop.Click("btnOK");
        PlayerData now = Harness.Server.FindAccount("reset1").Player;
        Assert.NotSame(old, now);
        Assert.Equal(1000, now.Profile.Money);
        Assert.False(PlayerPrefs.HasKey("course"));
        Assert.Empty(EngineLoop.Errors);
    }
}
