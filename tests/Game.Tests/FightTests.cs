using DraroTia;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using GameServer;
using Xunit;

public class FightTests
{
    /// <summary>
    /// Returns the server-side player, so the tests can check what the server stored and not only
    /// the client's copy.
    /// </summary>
    private static PlayerData Server(string account)
    {
        return Harness.Server.FindAccount(account).Player;
    }

    /// <summary>
    /// A player of the given age and progress (changed by the server), on the fight tab as MainDlg's
    /// fight button opens it.
    /// </summary>
    private static void Start(string account, int age, int mstage = 0, int tstage = 0, System.Action<PlayerData> more = null)
    {
        // Login builds a fresh game with its own server, so each Start begins from a new account.
        Harness.Login(account);
        // These values are set on the server and reach the client only as a push.
        Harness.Server.Push(account, p =>
        {
            p.Profile.Set("age", age);
            p.Profile.Set("mstage", mstage);
            p.Profile.Set("tstage", tstage);
            if (more != null)
                more(p);
        });
        // The client's age matching is the sign that the push arrived. It has 5 seconds to arrive
        // before the test fails.
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.Age == age, 5));
        // SetData fills the tab, and Settle lets it draw before any click.
        DlgMgr.Instance.ShowDlg("DlgBishi", DlgGroup.Bottom).GetComponent<DlgBishi>().SetData();
        EngineLoop.Settle();
    }

    [Fact]
    public void TheMainLineBeforeAgeTenShowsItsLockTip()
    {
        Start("f_lock", 9);
        // At age 9 the main line button carries the lock image. Clicking it shows the tip instead
        // of opening ChallengeDlg.
        Assert.Contains("btnMainLine/Title/Lock [Image UI/lock]", EngineLoop.Show());
        EngineLoop.Click("btnMainLine");
        Assert.Contains("\"10岁开启\"", EngineLoop.Show());
        Assert.Null(DlgMgr.Instance.FindDlg("ChallengeDlg"));
        Assert.Empty(EngineLoop.Errors);
    }

    /// <summary>
    /// Sends request 3503 with three skill slots. The callback stores the reply, and RunUntil waits
    /// up to 10 seconds for it.
    /// </summary>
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
        // This fresh account does not own skill 1002, so the server refuses. Empty slots then fail
        // the pass check, while skill 1001 passes with two bonuses.
        Assert.Equal("没有这门武功", PassTrial(1002, 0, 0).Desc());
        Assert.Equal("未满足过关条件", PassTrial(0, 0, 0).Desc());
        Assert.Equal(2, PassTrial(1001, 0, 0).QueryList<Dbase>("bonusLst").Count);
        PlayerData p = Server("f_trial");
        // A pass raises Trial to 1, adds 20 gfPoint and gives one of item 402.
        Assert.Equal(1, p.Profile.Trial);
        Assert.Equal(20, p.Profile.Data.QueryInt("gfPoint"));
        Assert.Equal(1, p.StuffMgr.GetStuffTotalCount(402));
        Assert.Equal(1, PlayerMgr.Instance.Player.GrowProfile.GetStatisticData("31"));
        // Four more passes on statistic 31 bring today's count to 5. The next attempt is refused,
        // and Trial stays at 1.
        Harness.Server.Push("f_trial", s => StandInServer.AddStatistic(s, "31", 4));
        Assert.Equal("每日过关不能超过5次，上午8点刷新！", PassTrial(1001, 0, 0).Desc());
        Assert.Equal(1, p.Profile.Trial);
    }

    [Fact]
    public void TheCurrentMainStageIsFoughtFromItsViewAndTheLineMovesOn()
    {
        Start("f_main", 10);
        EngineLoop.Click("btnMainLine");
        // The guide dialog opens first and has to be dismissed before FightOb can be clicked.
        EngineLoop.Click("GuideDlg/btnNext");
        EngineLoop.Click("FightOb");
        string view = EngineLoop.Show();
        Assert.Contains("StageViewDlg/NameTxt \"山脚茶棚\"", view);
        Assert.Contains("StageViewDlg/namelist/0 \"山贼喽啰\"", view);
        Assert.Contains("StageViewDlg/BonusLst/BonusItem/Name \"拳谱残页\"", view);
        // no stage leaves the one shown in play
        DlgMgr.Instance.FindDlg("StageViewDlg").GetComponent<StageViewDlg>().SetData(null);
        EngineLoop.Click("StageViewDlg/BattleBtn");
        Assert.Contains("BattleDlg/Right/Name_R \"山贼喽啰\"", EngineLoop.Show());
        // Stage 256 is the first main stage. The client gets 30 seconds because the battle plays
        // out before the result comes back.
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.MainStage == 256, 30));
        Assert.Equal(256, Server("f_main").Profile.MainStage);
        Assert.Equal(1100, PlayerMgr.Instance.Player.Profile.Money);
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.Show().Contains("SummaryDlg/Win/BonusLst/BonusItem/Name \"银两\""), 5));
        string shown = EngineLoop.Show();
        // After the win, the button tip names the next stage and the challenge list marks the
        // stage passed.
        Assert.Contains("btnMainLine/Title/Tip \"当前: 第一章 第二关\"", shown);
        Assert.Contains("ChallengeDlg/StageLst/StageItem/PassOb", shown);
        // The next button goes straight to the view of the following stage.
        EngineLoop.Click("Win/NextBtn");
        Assert.Contains("StageViewDlg/NameTxt \"林间小道\"", EngineLoop.Show());

        // the last stage of the line is too strong yet: the lose panel, and the line stays
        Harness.Server.Push("f_main", p => p.Profile.Set("mstage", 264));
        // Waits for the push of stage 264 to reach the client before clicking.
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.MainStage == 264, 5));
        EngineLoop.Click("StageViewDlg/CloseBtn");
        EngineLoop.Click("ChallengeDlg/BattleBtn");
        Assert.Contains("StageViewDlg/NameTxt \"论剑台\"", EngineLoop.Show());
        EngineLoop.Click("StageViewDlg/BattleBtn");
        // A lost fight shows the again button, and the server keeps mstage at 264.
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.Show().Contains("SummaryDlg/Lose/AgainBtn"), 60));
        Assert.Equal(264, Server("f_main").Profile.MainStage);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheNextTowerFloorIsFoughtFromTheTower()
    {
        // Tower stage 0 makes 10017 the next floor. The test also sets qx to 1000.
        Start("f_tower", 10, 261, 0, p => p.Profile.Set("qx", 1000));
        EngineLoop.Click("btnTower");
        EngineLoop.Click("GuideDlg/btnNext");
        Assert.Contains("TowerLst/TowerItem/NpcLst/HeroItem/frame/head [Image Icons/Drawing/2004]", EngineLoop.Show());
        EngineLoop.Click("Fight/BattleBtn");
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.TowerStage == 10017, 30));
        // Statistic 103 counts floors cleared today; one win brings it to 1.
        Assert.Equal(1, Server("f_tower").GrowProfile.GetStatisticData("103"));
        Assert.Contains("TowerLst/TowerItem/Pass \"已通过\"", EngineLoop.Show());
        Assert.Contains("btnTower/Title/Tip \"当前: 第二层\"", EngineLoop.Show());

        // fifty floors a day
        Harness.Server.Push("f_tower", p => StandInServer.AddStatistic(p, "103", 49));
        // Adding 49 to the one already cleared makes 50, the cap. The test waits until the client
        // sees that total.
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.GrowProfile.GetStatisticData("103") == 50, 5));
        EngineLoop.Click("Fight/BattleBtn");
        Assert.Contains("\"差不多可以了，年轻人要讲武德！\\n（每日最多通关50层，早上8点重置）\"", EngineLoop.Show());
        // The refused click shows only the tip. BattleDlg stays inactive, and the server's tower
        // stage stays at 10017.
        Assert.False(DlgMgr.Instance.FindDlg("BattleDlg").activeSelf);
        Assert.Equal(10017, Server("f_tower").Profile.TowerStage);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void SkillsPutInTheTrialSlotsPassItFiveTimesADay()
    {
        // Main stage 261 and tower stage 10020 are set first, and the server also grants skill
        // groups 1002 and 2001 at level 1.
        Start("f_trial2", 10, 261, 10020, p =>
        {
            p.SkillMgr.Apply(new Dbase("token", "sk2") { ["gid"] = 1002, ["lv"] = 1 });
            p.SkillMgr.Apply(new Dbase("token", "sk3") { ["gid"] = 2001, ["lv"] = 1 });
        });
        EngineLoop.Click("btnTrial");
        EngineLoop.Click("GuideDlg/btnNext");
        EngineLoop.Click("s1/btn");
        EngineLoop.Click("gofilter/tg2");
        EngineLoop.Click("btnwear");
        EngineLoop.Click("s2/btn");
        EngineLoop.Click("gofilter/tg1");
        Assert.Contains("container/item/name \"<color=#FFFFFF>太祖长拳</color>\"", EngineLoop.Show());
        EngineLoop.Click("btnwear");
        Assert.Contains("Skill/s1/s/frame/head [Image Icons/Skill/1002]", EngineLoop.Show());
        // Dragging slot s1 onto s2 swaps their skills, as the two head images shown next confirm.
        EngineLoop.Drag("Skill/s1", "Skill/s2");
        string shown = EngineLoop.Show();
        Assert.Contains("Skill/s1/s/frame/head [Image Icons/Skill/1001]", shown);
        Assert.Contains("Skill/s2/s/frame/head [Image Icons/Skill/1002]", shown);
        // The quality requirement reads 2 of 1, so both it and the category show the check image
        // before confirming.
        Assert.Contains("Require/QualityTxt \"2/1\"", shown);
        Assert.Contains("Require/QualityCheck [Image UI/check]", shown);
        Assert.Contains("CategoryItem/Check [Image UI/check]", shown);
        EngineLoop.Click("ConfirmBtn");
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.Trial == 1, 10));
        shown = EngineLoop.Show();
        Assert.Contains("BonusDlg", shown);
        Assert.Contains("TrialDlg/TitleTxt \"刀剑相加\"", shown);
        // One pass leaves 4 of the 5 daily passes.
        Assert.Contains("TrialDlg/txtTimes \"今日剩余过关次数4/5\"", shown);
        Assert.Equal(1, Server("f_trial2").StuffMgr.GetStuffTotalCount(402));

        // Pushes the same four-pass statistic the server test uses, so the counter shows 0 and the
        // next confirm is refused.
        Harness.Server.Push("f_trial2", p => StandInServer.AddStatistic(p, "31", 4));
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.Show().Contains("今日剩余过关次数<color=red>0</color>/5"), 5));
        EngineLoop.Click("ConfirmBtn");
        Assert.Contains("\"每日过关不能超过5次，上午8点刷新！\"", EngineLoop.Show());
        Assert.Equal(1, Server("f_trial2").Profile.Trial);
        Assert.Empty(EngineLoop.Errors);
    }
}
