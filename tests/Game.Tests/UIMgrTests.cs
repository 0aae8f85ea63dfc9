/*
 * Tests red points, function unlocks and the countdown control on the fresh scene that SceneTest
 * builds. NewPlayer replaces the client player with one of a given age and main stage and
 * re-initialises RedPointMgr and FuncActivateMgr so they work from it. Dialog builds a bare
 * GameObject tree with named children and registers it under a red-point key, and Dot asks
 * RedPointHelper whether a child carries a point. Seen flags and daily stamps set through
 * RedPointHelper change what Perform returns afterwards, and the countdown is checked tick by tick
 * against EngineLoop time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Swift;
using Swift.Lib;
using UnityEngine;
using Xunit;

public class UIMgrTests : SceneTest
{
    private static void NewPlayer(int age, int mstage)
    {
        // Prefs are cleared first so an earlier player's seen flags cannot hide points.
        PlayerPrefs.DeleteAll();
        PlayerMgr.Instance.CreatePlayerData(new Dbase("profile", new Dbase("age", age) { ["mstage"] = mstage }));
        RedPointMgr.Instance.Init();
        FuncActivateMgr.Instance.Init();
    }

    private static Transform Dialog(string key, params string[] controls)
    {
        var root = new GameObject(key).transform;
        foreach (string name in controls)
            new GameObject(name).transform.SetParent(root);
        // Registering under key is what lets Perform(key) light points on these children.
        RedPointMgr.Instance.Register(key, root);
        return root;
    }

    private static bool Dot(Transform root, string control)
    {
        return RedPointHelper.Instance.HasRedPoint(root.Find(control));
    }

    [Fact]
    public void RedPointsFollowTheirRulesAndSeenFlagsThatOutliveTheLaunch()
    {
        NewPlayer(12, 260);
        Transform main = Dialog("MainDlg", "btnPractice", "btnFight", "btnHome");
        Transform practice = Dialog("DlgPractice", "btnNeiLi");
        Transform trial = Dialog("TrialDlg", "s1");
        RedPointMgr.Instance.Perform("DlgPractice");
        Assert.True(Dot(practice, "btnNeiLi"));
        // The point is a child named redpoint, placed at (40, 40) on its control.
        Assert.Equal(new Vector2(40, 40), practice.Find("btnNeiLi/redpoint").GetComponent<RectTransform>().anchoredPosition);
        // Lighting a point in the practice dialog also lights its entry on the main dialog.
        Assert.True(Dot(main, "btnPractice"));

        // a point with no rule: off once seen, and the seen flag is in the PlayerPrefs file
        RedPointMgr.Instance.HideRedPoint((int)RedPointType.Practice_Neili);
        Assert.False(Dot(practice, "btnNeiLi"));
        Assert.Contains("known_redpoint301", File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt")));

        // the challenge tab: the main line (age 10) until visited today; the tower waits for stage 261
        Assert.True(RedPointMgr.Instance.Perform(4));
        Assert.True(Dot(main, "btnFight"));
        RedPointHelper.Instance.SetKnown("ChallengeKnown");
        // Marking the challenge seen leaves point 401 on; the daily stamp then turns point 4 and
        // the fight button off.
        Assert.True(RedPointMgr.Instance.Perform(401));
        RedPointHelper.Instance.SetTime("ChallengeDaily");
        Assert.False(RedPointMgr.Instance.Perform(4));
        Assert.False(Dot(main, "btnFight"));

        // a state its screen sets lights the slot and the points that hold it
        RedPointMgr.Instance.SetComp(Game.Config.ConfigMgr.Instance.GetRedPointInfo(4031), true);
        Assert.True(Dot(trial, "s1"));
        Assert.True(Dot(main, "btnFight"));

        // the shop: daily; a bag item is new the first time the bag lists it
        RedPointHelper.Instance.SetKnown("marketKnown");
        Assert.True(RedPointMgr.Instance.Perform(2));
        RedPointHelper.Instance.SetTime("marketdaily");
        RedPointMgr.Instance.Perform(eRedPoint.Jump_Shop);
        Assert.False(Dot(main, "btnHome"));
        var item = new Dbase("token", "t1");
        // The same token counts as new only the first time.
        Assert.True(RedPointMgr.Instance.Perform(501, item));
        Assert.False(RedPointMgr.Instance.Perform(501, item));
    }

    [Theory]
    [InlineData((int)FuncActivateMgr.Func.Sports, 9, 0, false)]
    [InlineData((int)FuncActivateMgr.Func.Sports, 10, 0, true)]
    [InlineData((int)FuncActivateMgr.Func.Market, 30, 256, false)]
    [InlineData((int)FuncActivateMgr.Func.Market, 0, 257, true)]
    [InlineData(GameFunc.Plan, 0, 0, true)]
    public void AButtonIsHiddenUntilItsFunctionOpensByAgeOrStage(int func, int age, int stage, bool open)
    {
        NewPlayer(age, stage);
        var btn = new GameObject("btn");
        FuncActivateMgr.Instance.RegisterFunc(btn, func);
        // Sports opens at age 10 and Market at stage 257; Plan is open even at age 0, stage 0.
        Assert.Equal(open, btn.activeSelf);
        // The tip names the age-10 unlock only while age is below 10.
        Assert.Equal(age < 10 ? "10岁开启：闯荡江湖" : "", FuncActivateMgr.Instance.GetFuncTip(age));

        PlayerMgr.Instance.Player.Profile.Set("age", 10);
        PlayerMgr.Instance.Player.Profile.Set("mstage", 257);
        // After FlushDirtyObject the registered button turns on without any further call.
        PlayerMgr.Instance.Player.FlushDirtyObject();
        Assert.True(btn.activeSelf);
    }

    [Fact]
    public void ACountDownTicksEachSecondLeftThenEndsOnceAndStopCancels()
    {
        var go = new GameObject("cd");
        var ticks = new List<long>();
        int ends = 0;
        var cd = go.AddComponent<CountDownCtrl>();
        // The end is 1500 ms away; the first tick comes at once and rounds the 1.5 s left up to 2.
        cd.SetData(TimeUtil.GetTime() + 1500, t => ticks.Add(t), () => ends++);
        Assert.Equal(new long[] { 2 }, ticks);
        Assert.True(EngineLoop.RunUntil(() => ends > 0, 5));
        EngineLoop.Wait(0.2f);
        // Later ticks come at 1 and 0, and the end callback runs once.
        Assert.Equal(new long[] { 2, 1, 0 }, ticks);
        Assert.Equal(1, ends);

        cd.SetData(TimeUtil.GetTime() + 1000, t => ticks.Add(t), () => ends++);
        // Stopped right after SetData, only the immediate tick is recorded, 3 + 1 = 4, and no end
        // follows within the wait.
        cd.Stop();
        EngineLoop.Wait(1.2f);
        Assert.Equal(4, ticks.Count);
        Assert.Equal(1, ends);
    }
}
