/*
 * Exercises the practice, expectation, reset, sign-in and task screens from end to end. Each test
 * launches or logs in an account and edits its server-side data through Harness.Server.Push. It
 * then drives the client with EngineLoop clicks and settles, and reads results both from the
 * EngineLoop.Show text dump and from the client and server player objects. Config entries changed
 * for a test are put back in a finally block so later tests see the stock values. All tests but
 * the last end by asserting that EngineLoop.Errors is empty, so an error logged anywhere in the
 * loop fails them.
 */
using DraroTia;
using GameServer;
using Game.Config;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PracticeTests
{
    /// <summary>
    /// Looks a control up by path under the named dialog; the dialog must already exist, because
    /// FindDlg's result is used without a null check.
    /// </summary>
    private static Transform Find(string dlg, string path)
    {
        return DlgMgr.Instance.FindDlg(dlg).transform.Find(path);
    }

    [Fact]
    public void APlanOfSixCoursesGivesWhatItsRowsGiveAndAtTheFatigueCapTheDrugDialogOpens()
    {
        Harness.Launch("plan1");
        // a boy of eleven (少年, fatigue cap 150) with 90 fatigue, his fist art 10 exp short of its level 2
        Harness.Server.Push("plan1", p =>
        {
            p.Profile.Set("age", 11);
            p.Profile.Set("phase", 3);
            p.Profile.Set("fatigue", 90);
            // Skill gid 1001 is the fist art; its exp of 90 plus this plan's gain is what lifts it
            // to level 2 further down.
            p.SkillMgr.GetSkill_gid(1001).Set("exp", 90);
        });
        EngineLoop.Settle();
        string tab = EngineLoop.Show();
        foreach (string shown in new[] { "txtPhase \"总角\"", "剩余9年", "tfQiXueZiZhi/Now \"10\"", "sdFatigue/progressTxt \"90 / 150\"" })
            Assert.Contains(shown, tab);
        // The plan dialog takes its courses from the "course" PlayerPref; five ids are one short
        // of the six a plan needs.
        PlayerPrefs.SetString("course", "1,2,3,4,5");
        EngineLoop.Click("btnPlan");
        Assert.Contains("PlanDlg/btnExecute [Button disabled]", EngineLoop.Show());
        // Calling onClick directly skips the disabled state, so the message below shows the
        // refusal does not rest on the disabled button alone.
        Find("PlanDlg", "btnExecute").GetComponent<Button>().onClick.Invoke(); // its handler, were it reached
        Assert.Contains("txtMsg \"练功安排数量不足！\"", EngineLoop.Show());
        EngineLoop.Click("btnOK");

        // A sixth course is added, and the dialog is closed and reopened so the new list is the
        // one executed.
        PlayerPrefs.SetString("course", "1,2,3,4,5,21");
        EngineLoop.Click("btnClose");
        EngineLoop.Click("btnPlan");
        EngineLoop.Click("btnExecute");
        // The end tip appears only after the plan plays through, so the loop runs until that
        // dialog exists or the limit passes.
        Assert.True(EngineLoop.RunUntil(() => DlgMgr.Instance.FindDlg("PlanEndTipDlg") != null, 10));
        string screen = EngineLoop.Show();
        foreach (string gain in new[] { "气血资质 <color=#cefbde>+2</color>", "银两 <color=#cefbde>+50</color>", "疲劳度 <color=red>+70</color>", "Small/val \"1\"", "Big/val \"2\"" })
            Assert.Contains(gain, screen);
        PlayerProfile pr = PlayerMgr.Instance.Player.Profile;
        Skill fist = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(1001);
        // Traced from the pushed state: fatigue 90 + 70 = 160, past the cap of 150; QiXueZiZhi 10
        // + 2 = 12; money 1000 + 50 = 1050; the fist's exp 90 gains 40, passing the 100 needed for
        // level 2 and keeping 130 − 100 = 30.
        Assert.Equal(new[] { 160, 12, 1050, 2, 30 }, new[] { pr.Fatigue, pr.QiXueZiZhi, pr.Money, fist.level, fist.Exp });
        // The server counts the finished plan under statistic "24", so one plan leaves it at 1.
        Assert.Equal(1, Harness.Server.FindAccount("plan1").Player.GrowProfile.GetStatisticData("24"));

        // A second run now starts at fatigue 160, past the cap, so executing opens the drug dialog
        // instead of a plan, and btnUse takes the drug.
        EngineLoop.Click("btnAgain");
        EngineLoop.Click("btnExecute");
        EngineLoop.Click("btnUse");
        screen = EngineLoop.Show();
        Assert.Contains("BonusDlg/Lst/BonusItem/Num \"-60\"", screen);
        Assert.Contains("sdFatigue/progressTxt \"100 / 150\"", screen);
        // pr was read before these runs and shows the new values, so the client updates that
        // profile object in place; 160 − 60 = 100, and stuff 202 drops to 0 after the use.
        Assert.Equal(new[] { 100, 0 }, new[] { pr.Fatigue, PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(202) });
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ASkillCourseSortsAfterAnotherCourseOfTheSameSort()
    {
        Harness.Launch("plan7");
        CourseInfo sitting = ConfigMgr.Instance.GetCourseInfo(6);
        // Course 6 is changed in place in the shared config; sort 10 ties it with the skill
        // course, so only the tie rule decides their order.
        sitting.sort = 10;
        try
        {
            EngineLoop.Click("btnPlan");
            // [\s\S]* spans line breaks, so the pattern only needs 打坐 to appear anywhere before
            // the fist practice line.
            Assert.Matches("txtName \"打坐\"[\\s\\S]*练习太祖长拳", EngineLoop.Show());
        }
        finally
        {
            // The stock sort is restored even when the assertion fails, because later tests read
            // the same config entry.
            sitting.sort = 6;
        }
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ADoneExpectationIsClaimedAndARunningOneShowsItsTimeLeft()
    {
        Harness.Launch("expect1");
        // three plans done, ten years old (unlocks 初入江湖), 博采众长 begun eight days ago (past its seven)
        Harness.Server.Push("expect1", p =>
        {
            StandInServer.AddStatistic(p, "24", 3);
            p.Profile.Set("age", 10);
            // "t" is a millisecond stamp, 86400000 to a day.
            p.GrowProfile.ExpectList.QueryDbase("3")["t"] = TimeUtil.GetTime() - 8 * 86400000L;
            StandInServer.UpdateExpects(p);
        });
        // The client is only read once expectation "3" reaches state 4 there.
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.GrowProfile.ExpectList.QueryDbase("3").QueryInt("s") == 4, 5));
        // 初入江湖 made a 30-day goal for this look
        Game.Config.ExpectInfo goal = Game.Config.ConfigMgr.Instance.GetExpectInfo(1);
        // This field is in seconds (86400 a day), unlike the stamp above; the screen is read
        // inside try so the finally restores 3 days before any assertion can throw.
        goal.time = 30 * 86400;
        string screen;
        try
        {
            EngineLoop.Click("btnExpect");
            screen = EngineLoop.Show();
        }
        finally
        {
            goal.time = 3 * 86400;
        }
        Assert.Contains("txtDesc \"通关主线关卡<color=red>0</color>/5\"", screen);
        Assert.Contains("txtTime \"30天\"", screen);
        Assert.DoesNotContain("学会武功", screen);

        EngineLoop.Click("btnReceive");
        screen = EngineLoop.Show();
        Assert.Contains("ExpectTipDlg/txtName \"勤学苦练\"", screen);
        Assert.Contains("\"物品 <color=green>+2</color>\"", screen);
        Assert.DoesNotContain("btnReceive", screen);
        // A fresh account holds 5 of stuff 201, as the rules test also checks, so the +2 reward
        // makes 7.
        Assert.Equal(7, PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(201));
        // On the server, the claimed expectation "2" moves to state 3.
        Assert.Equal(3, Harness.Server.FindAccount("expect1").Player.GrowProfile.ExpectList.QueryDbase("2").QueryInt("s"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheRuleDialogsResetAskedAndConfirmedStartsTheAccountAnew()
    {
        Harness.Launch("reset1");
        // The server's PlayerData object is kept so it can be compared by identity after cancel
        // and after confirm.
        PlayerData old = Harness.Server.FindAccount("reset1").Player;
        Harness.Server.Push("reset1", p => StandInServer.AddReward(p, 3, 500, 0));
        PlayerPrefs.SetString("course", "1,2,3,4,5,6");
        EngineLoop.Click("btnInfo");
        Assert.DoesNotContain("RuleDlg/Tower", EngineLoop.Show());

        EngineLoop.Click("ResetBtn");
        EngineLoop.Click("btnCancel");
        // Cancel leaves the very same PlayerData object on the server.
        Assert.Same(old, Harness.Server.FindAccount("reset1").Player);
        EngineLoop.Click("ResetBtn");
        Assert.Contains("确定关闭并开始新的游戏吗", EngineLoop.Show());
        EngineLoop.Click("btnOK");
        PlayerData now = Harness.Server.FindAccount("reset1").Player;
        // Confirm swaps in a new PlayerData: money is back at the starting 1000 whatever was
        // pushed above, and the local "course" key is gone.
        Assert.NotSame(old, now);
        Assert.Equal(1000, now.Profile.Money);
        Assert.False(PlayerPrefs.HasKey("course"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void SigningInTodayBringsItsRewardsOnceAndASecondClaimIsRefused()
    {
        Harness.Launch("sign1");
        EngineLoop.Click("btnSign");
        // Day 3 is still locked and counts down two days from day 1.
        Assert.Contains("Days/3/LockBtn/TimeTxt \"2天后\"", EngineLoop.Show());
        // The button is fetched before claiming, because afterwards the dump lists day 1 as
        // HadGetBtn and this reference is the only way to tap it again.
        Button get = Find("SignDlg", "Days/1/GetBtn").GetComponent<Button>();
        EngineLoop.Click("Days/1/GetBtn");
        string screen = EngineLoop.Show();
        Assert.Contains("BonusDlg/Lst/BonusItem/Name \"强化石\"", screen);
        Assert.Contains("Days/1/HadGetBtn", screen);
        // 1000 starting money + 200 from day 1 = 1200.
        Assert.Equal(new[] { 1200, 21 }, new[] { PlayerMgr.Instance.Player.Profile.Money, PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(7) });

        get.onClick.Invoke(); // a second tap before the day shows signed
        EngineLoop.Settle();
        Assert.Contains("txtMsg \"今天已经签到过了\"", EngineLoop.Show());
        // The refused second claim leaves the server's money at 1200.
        Assert.Equal(1200, Harness.Server.FindAccount("sign1").Player.Profile.Money);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheSignInAndTavernDialogsCloseByTheirButtonAndOpenAgain()
    {
        Harness.Launch("sign2");
        EngineLoop.Click("btnSign");
        EngineLoop.Click("SignDlg/btnClose");
        // Closing deactivates the dialog rather than destroying it: FindDlg still returns it.
        Assert.False(DlgMgr.Instance.FindDlg("SignDlg").activeSelf);
        EngineLoop.Click("btnSign");
        Assert.Contains("SignDlg/Days/1/GetBtn", EngineLoop.Show());
        DlgMgr.Instance.ShowDlg("LotteryDlg", DlgGroup.Middle);
        EngineLoop.Click("LotteryDlg/btnClose");
        Assert.False(DlgMgr.Instance.FindDlg("LotteryDlg").activeSelf);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ADoneTaskIsClaimedAndOneNotDoneSaysSo()
    {
        Harness.Launch("task1");
        Harness.Server.Push("task1", p => StandInServer.AddStatistic(p, "25", 1)); // a plan today
        EngineLoop.Settle();
        EngineLoop.Click("btnGift");
        // Task 0 is done after the plan statistic; claiming it sets its server state to 2 and adds
        // 300 to the starting 1000.
        EngineLoop.Click("btnreceive");
        Assert.Contains("txtMsg \"银两+300  小还丹+1\"", EngineLoop.Show());
        Assert.Equal(2, Harness.Server.FindAccount("task1").Player.Profile.GetTaskState(0));
        Assert.Equal(1300, PlayerMgr.Instance.Player.Profile.Money);

        // Task items share their names, so the item with TaskID 1 is renamed to give the click
        // below a unique path.
        foreach (Transform t in Find("TaskDlg", "tfContainer"))
            if (t.GetComponent<TaskItemCtrl>().TaskID == 1)
                t.name = "tower";
        EngineLoop.Click("tower/btnincomplete");
        Assert.Contains("txtMsg \"该任务尚未完成\"", EngineLoop.Show());
        EngineLoop.Click("tgmain");
        Assert.Contains("TaskDlg/pro/txtpro \"0 / 3\"", EngineLoop.Show());
        Assert.Empty(EngineLoop.Errors);
    }

    /// <summary>
    /// Each row sends one raw request with its arguments and names the refusal text; no row may
    /// change the values checked at the end.
    /// </summary>
    [Theory]
    [InlineData(3800, "cidlist", "1,2,3,4,5", 0, "练功安排数量不足！")]
    [InlineData(3800, "cidlist", "1,2,3,4,5,11", 0, "没有这门课程")]
    [InlineData(3800, "cidlist", "1,2,3,4,5,6", 50, "疲劳度已满，请先休息")]
    [InlineData(3950, null, null, 0, "当前没有疲劳")]
    [InlineData(3504, "sign", "2", 0, "签到时间未到")]
    [InlineData(3300, "taskid", "1", 0, "该任务尚未完成")]
    [InlineData(3920, "id", "3", 0, "期待尚未达成")]
    [InlineData(9000, "account", "other", 0, "账号不符")]
    public void TheServerRefusesWhatTheRulesForbidAndChangesNothing(int id, string key, string value, int fatigue, string desc)
    {
        GameSession session = Harness.Login("rules1");
        // Only the fatigue-full row starts at 50, and the final check expects whichever value was
        // set to be unchanged.
        Harness.Server.Push("rules1", p => p.Profile.Set("fatigue", fatigue));
        var args = new Dbase();
        if (key != null)
            args[key] = key == "cidlist" ? ConfigHelper.SplitToIntList(value, ',') : key == "account" ? value : (object)int.Parse(value);
        Dbase res = null;
        // The callback only stores the response, and the loop below is pumped until it arrives.
        session.SendAsyn((ushort)id, args, r => res = r);
        Assert.True(EngineLoop.RunUntil(() => res != null, 5));
        Assert.Equal(desc, RpcResponseUtil.Desc(res));
        PlayerData p = Harness.Server.FindAccount("rules1").Player;
        // Fatigue, money 1000, sign 0 and 5 of stuff 201 must all be as they were before the
        // refused request.
        Assert.Equal(new[] { fatigue, 1000, 0, 5 }, new[] { p.Profile.Fatigue, p.Profile.Money, p.Profile.Sign, p.StuffMgr.GetStuffTotalCount(201) });
    }
}
