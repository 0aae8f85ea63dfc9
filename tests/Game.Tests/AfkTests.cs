/*
 * Drives the idle-income screen end to end against the in-process server. The server backdates the
 * player's last claim, and the test opens the income dialog from the main-line challenge screen
 * and checks the amounts shown. It then claims them and checks the client profile, the server's
 * record and a second, too-early claim. Harness.Login has to come before Server.Push, and RunUntil
 * waits for the push to reach the client before any dialog reads the profile.
 */
using DraroTia;
using Swift;
using UnityEngine;
using Xunit;

public class AfkTests
{
    [Fact]
    public void TheIdleIncomeOfEachLinePassedIsClaimedOnceAMinuteHasGone()
    {
        // This is thirty minutes and thirty seconds ago, in milliseconds. The dialog counts whole
        // minutes, so it shows 30.
        long idleSince = TimeUtil.GetTime() - (30 * 60 + 30) * 1000;
        Harness.Login("afk");
        Harness.Server.Push("afk", p =>
        {
            p.Profile.Set("age", 10);
            p.Profile.Set("mstage", 261);
            p.Profile.Set("tstage", 10020);
            p.Profile.Set("afkTime", idleSince);
        });
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.AFKLastGetTime == idleSince, 5));
        DlgMgr.Instance.ShowDlg("DlgBishi", DlgGroup.Bottom).GetComponent<DlgBishi>().SetData();
        EngineLoop.Click("btnMainLine");
        EngineLoop.Click("GuideDlg/btnNext");
        // The box's scale tween runs while income is waiting; the check after the claim expects it
        // to have stopped.
        TweenScale box = DlgMgr.Instance.FindDlg("ChallengeDlg").transform.Find("BoxBtn").GetComponent<TweenScale>();
        Assert.True(box.enabled);

        EngineLoop.Click("Income/btnGet");
        string shown = EngineLoop.Show();
        Assert.Contains("AFKDlg/txtTime \"挂机时间：0小时30分钟（最多8小时）\"", shown);
        // Each amount is its per-minute rate times 30 whole minutes, rounded down. For example,
        // 0.35 × 30 = 10.5 shows +10, and 1.25 × 30 = 37.5 shows +37.
        Assert.Contains("AFKDlg/txtMoney \"银两 +600（20/分）\"", shown);
        Assert.Contains("AFKDlg/txtGold \"元宝 +10（0.35/分）\"", shown);
        Assert.Contains("AFKDlg/txtCard \"名帖 +37（1.25/分）\"", shown);
        Assert.Contains("AFKDlg/txtGongfaPoint \"心法点 +6（0.20/分）\"", shown);
        EngineLoop.Click("AFKDlg/btnGet");
        // Money reaches 1600 and gems 110 after +600 and +10, so they were 1000 and 100 before the
        // claim.
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.Money == 1600, 5));
        Assert.Equal(110, PlayerMgr.Instance.Player.Profile.Gem);
        Assert.Equal(37, PlayerMgr.Instance.Player.Profile.DisbandCoin);
        Assert.Equal(6, PlayerMgr.Instance.Player.Profile.Data.QueryInt("gfPoint"));
        // The server moves its claim time forward to the moment of claiming, past the backdated
        // start plus the 30 minutes paid.
        Assert.True(Harness.Server.FindAccount("afk").Player.Profile.AFKLastGetTime > idleSince + 30 * 60 * 1000);
        shown = EngineLoop.Show();
        Assert.Contains("BonusDlg/Lst/BonusItem", shown);
        Assert.Contains("AFKDlg/txtMoney \"银两 +0（20/分）\"", shown);
        Assert.False(box.enabled);

        // A second claim within a minute is refused with a message, and money stays at 1600.
        EngineLoop.Click("AFKDlg/btnGet");
        Assert.Contains("txtMsg \"挂机时间不足一分钟\"", EngineLoop.Show());
        Assert.Equal(1600, PlayerMgr.Instance.Player.Profile.Money);
        EngineLoop.Click("AFKDlg/btnClose");
        Assert.DoesNotContain("AFKDlg", EngineLoop.Show());
        Assert.Empty(EngineLoop.Errors);
    }
}
