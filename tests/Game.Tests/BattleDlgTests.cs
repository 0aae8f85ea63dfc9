/*
 * Tests the fight screen and the server's stage-result command through the harness. The first test
 * plays an automatic fight of the next main-line stage back to the summary. The second runs a
 * tower fight locally and feeds it to BattleDlg to reach the lose panel and its retry. The third
 * checks which stage the server accepts a result for. RandomUtil.Instance is replaced with a
 * seeded generator before each fight, so the outcomes asserted repeat from run to run.
 */
using System.Collections.Generic;
using DraroTia;
using DraroTia.Battle;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using Xunit;

/// <summary>
/// The fight's playback and its result on the server, as the stage screens start them.
/// </summary>
public class BattleDlgTests
{
    [Fact]
    public void AutoBattlePlaysTheNextStageAndTheSummaryShowsTheWinAndItsRewards()
    {
        Harness.Login("bt1");
        // The seed is set before Begin so the fight plays out the same way each time; the win and
        // reward counts below depend on it.
        RandomUtil.Instance = new RandomUtil(3);
        BattleAutoMgr.Instance.Begin();
        GameObject dlg = DlgMgr.Instance.FindDlg("BattleDlg");
        // RunUntil keeps the loop running until the shown UI contains the first round's label, or
        // gives up after 5 seconds.
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.Show().Contains("第1场"), 5));
        string shown = EngineLoop.Show();
        Assert.Contains("BattleDlg/Left/Name_L \"林青云\"", shown);
        Assert.Contains("BattleDlg/Right/Name_R \"山贼喽啰\"", shown);
        Assert.Contains("BattleDlg/Left/Skill_L/SkillLst/SkillItem/frame/level \"1级\"", shown);
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.Show().Contains("太祖长拳"), 5));
        // Playback ends with BattleDlg hidden and the losing side's HP slider at 0.
        Assert.True(EngineLoop.RunUntil(() => !dlg.activeSelf, 30));
        Assert.Equal(0, dlg.transform.Find("Right/HP_R").GetComponent<UnityEngine.UI.Slider>().value);

        shown = EngineLoop.Show();
        Assert.Contains("SummaryDlg/Win/Title \"胜利\"", shown);
        Assert.DoesNotContain("SummaryDlg/Lose", shown);
        Assert.Contains("SummaryDlg/Win/BonusLst/BonusItem/Name \"银两\"", shown);
        Assert.Equal(5, DlgMgr.Instance.FindDlg("SummaryDlg").transform.Find("Win/BonusLst").childCount);
        PlayerProfile pr = PlayerMgr.Instance.Player.Profile;
        // 256 is the stage just won. The third test shows that 256 is a new account's next main
        // stage, since 257 is refused there.
        Assert.Equal(256, pr.MainStage);
        Assert.Equal(1100, pr.Money);
        Assert.Equal(22, PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(7));
        Assert.Equal(1, PlayerMgr.Instance.Player.GrowProfile.GetStatisticData("101"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ALostTowerFightEndsOnTheLosePanelWhoseRetryFightsTheFloorAgain()
    {
        Harness.Login("bt3");
        // floor four (铜人, 金刚护法, 守塔长老), too strong for a new player
        Harness.Server.Push("bt3", p => p.Profile.Set("tstage", 10019));
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.TowerStage == 10019, 5));
        RandomUtil.Instance = new RandomUtil(1);
        PlayerData player = PlayerMgr.Instance.Player;
        // The fight is run on the client against the tower NPCs "2004", "2005" and "2007". Winner
        // 1 is the right-hand, NPC side.
        Battle battle = BattleMgr.NewBattle(player, new List<string> { player.HeroMgr.GetHeroToken() }, new List<string> { "2004", "2005", "2007" }, true, true);
        battle.RunBattle();
        Dbase report = battle.report.GetData();
        Assert.Equal(1, report.QueryInt("winner"));
        // The stage fields are added to the report before playback, so the summary treats it as a
        // result for tower floor 10020, stageType 2.
        report.Add("stageId", 10020);
        report.Add("stageType", 2);
        GameObject dlg = DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle);
        dlg.GetComponent<BattleDlg>().SetData(report);
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.Show().Contains("SummaryDlg/Lose/Title"), 30));
        Assert.DoesNotContain("SummaryDlg/Win", EngineLoop.Show());
        // The loss leaves TowerStage unchanged at 10019.
        Assert.Equal(10019, player.Profile.TowerStage);
        // Retry hides the summary and plays the same floor again in BattleDlg, whose right side
        // again shows the floor's first NPC.
        EngineLoop.Click("AgainBtn");
        Assert.False(DlgMgr.Instance.FindDlg("SummaryDlg").activeSelf);
        Assert.True(dlg.activeSelf);
        Assert.Contains("BattleDlg/Right/Name_R \"铜人\"", EngineLoop.Show());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheServerTakesAResultOnlyForTheNextStageOfItsLine()
    {
        Harness.Login("bt2");
        Dbase reply = null;
        // send posts one StageFight request and runs the loop until the callback fills reply. It
        // clears reply first so that the previous call's answer is not taken.
        System.Func<int, int, bool, Dbase> send = (stageId, stageType, win) =>
        {
            reply = null;
            GameSession.Instance.SendAsyn((ushort)CMD.StageFight, new Dbase("stageId", stageId) { ["stageType"] = stageType, ["win"] = win }, r => reply = r);
            Assert.True(EngineLoop.RunUntil(() => reply != null, 10));
            return reply;
        };
        // A new account's next main stage is 256, so a result for 257 is refused with a message.
        Assert.Equal("只能挑战下一关", send(257, 1, true).Desc());
        // A loss at 256 is accepted but gives an empty reward list and leaves MainStage at 0, as
        // checked below.
        Assert.Empty(send(256, 1, false).QueryDbaseList("bonusLst"));
        // With stageType 2 the result goes to the tower line; 10017 is accepted with two rewards
        // and becomes TowerStage.
        Assert.Equal(2, send(10017, 2, true).QueryDbaseList("bonusLst").Count);
        PlayerProfile pr = PlayerMgr.Instance.Player.Profile;
        Assert.Equal(new[] { 0, 10017 }, new[] { pr.MainStage, pr.TowerStage });
        // Statistic "103" is 1 after the single tower win, as "101" was after the main-line win in
        // the first test.
        Assert.Equal(1, PlayerMgr.Instance.Player.GrowProfile.GetStatisticData("103"));
    }
}
