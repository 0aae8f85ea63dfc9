/*
 * Drives the game client through its login screen against an in-process server, reading what the
 * UI shows from the EngineLoop.Show text dump. Each test starts with Harness.NewGame or
 * Harness.Launch, then clicks controls and polls with EngineLoop.RunUntil until an asynchronous
 * reply lands. Settle then lets the remaining callbacks finish before the asserts. Server-side
 * state is changed through Harness.Server.Push, and the tests wait for the client to mirror it.
 * Most tests end by requiring EngineLoop.Errors to be empty, so any error logged during the flow
 * fails them.
 */
using System;
using System.IO;
using Swift;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests
{
    /// <summary>
    /// Looks up a Text control by name inside MainDlg's UICtrlPair. It dereferences the dialog
    /// directly, so it must only be called once MainDlg exists.
    /// </summary>
    private static string Text(string name)
    {
        return DlgMgr.Instance.FindDlg("MainDlg").GetComponent<UICtrlPair>().GetCtrlComponent<Text>(name).text;
    }

    /// <summary>
    /// The main screen has started (and sent its queries).
    /// </summary>
    private static bool MainShown()
    {
        GameObject main = DlgMgr.Instance.FindDlg("MainDlg");
        // The order of the && operands matters: Text would dereference a missing MainDlg, so the
        // null and active checks come first. A non-empty age text is taken as the sign that the
        // main screen has filled in its data.
        return main != null && main.activeSelf && Text("txtAge") != "";
    }

    [Fact]
    public void FirstLaunchLogsInWithASuggestedNameAndTheNextLaunchAtOnceWithTheSavedOne()
    {
        Harness.NewGame();
        EngineLoop.Settle();
        // The suggested name is cut out of the dump: the text after `ipfMyName [InputField "` up
        // to the next quote. For example, a line ending `ipfMyName [InputField "X"]` gives X. The
        // name must then be one of the lines in name.txt under the build output's
        // Resources/Configs.
        string name = EngineLoop.Show().Split("ipfMyName [InputField \"")[1].Split('"')[0];
        Assert.Contains(name, File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources/Configs/name.txt")));
        EngineLoop.Click("btnLogin");
        Assert.True(EngineLoop.RunUntil(MainShown, 10));
        EngineLoop.Settle();

        string shown = EngineLoop.Show();
        Assert.Contains("MainDlg/topbar/txtAge \"婴儿 0岁\"", shown);
        Assert.Contains("txtMoney \"1000\"", shown);
        Assert.Contains("txtGem \"100\"", shown);
        Assert.Contains("txtScore \"0\"", shown);
        Assert.DoesNotContain("txtLevel", shown); // neili 1: the row waits for level 2
        Assert.Contains("btnPractice/Selected", shown);
        Assert.True(DlgMgr.Instance.FindDlg("DlgPractice").activeSelf);
        Assert.DoesNotContain("btnFight", shown); // opens at 10
        Assert.Contains("GuideDlg/txtDesc \"欢迎来到江湖", shown);
        // The server account found by the client's PlayerID must hold the same nickname the login
        // screen offered.
        Assert.Equal(name, Harness.Server.FindAccount(ProjectS.Game.Player.Instance.PlayerID).Player.Profile.NickName);

        // the server's player grows from 9 years 11 months to 10 while the game is closed
        Harness.Relaunch();
        System.Threading.Thread.Sleep(300); // the server sees the last launch's link close, so its clock leaves the player to the login
        // The pushed profile sets age 9, agecyc 11 and phase 2, with an ageTime 20500 back from
        // now. The asserts after the relaunch expect age 10, a grow tip and an unlocked fight
        // button.
        Harness.Server.Push(ProjectS.Game.Player.Instance.PlayerID, p =>
        {
            p.Profile.Set("age", 9);
            p.Profile.Set("agecyc", 11);
            p.Profile.Set("phase", 2);
            p.Profile.Set("ageTime", Swift.TimeUtil.GetTime() - 20500);
        });
        Assert.True(EngineLoop.RunUntil(MainShown, 10));
        EngineLoop.Settle();
        shown = EngineLoop.Show();
        // After the relaunch, the login screen must keep the saved name and lock the field against
        // editing.
        InputField ipfName = DlgMgr.Instance.FindDlg("DlgLogin").GetComponent<DlgLogin>().ipfMyName;
        Assert.Equal(name, ipfName.text);
        Assert.False(ipfName.enabled);
        Assert.Contains("txtAge \"总角 10岁\"", shown);
        Assert.Contains("btnFight", shown);
        // The dump escapes line breaks, so the expected tip text carries a literal backslash-n
        // between its rows.
        Assert.Contains("GrowTipDlg/txtInfo \"年龄 +1岁\\n气血资质 +2\\n攻击资质 +2\\n防御资质 +2\\n兵器资质 +2\\n外功资质 +2\\n内功资质 +2\"", shown);
        Assert.Contains("GuideDlg/txtDesc \"你已年满十岁", shown);
        // The fight button that appeared at age 10 must open DlgBishi.
        EngineLoop.Click("btnFight");
        Assert.True(DlgMgr.Instance.FindDlg("DlgBishi").activeSelf);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AnEmptyNameOrAStoppedServerKeepsTheLoginScreenWithATip()
    {
        Harness.NewGame();
        EngineLoop.Settle();
        // Clicking login with an empty name must show the tip at once, with no wait and no network
        // call.
        EngineLoop.Type("ipfMyName", "");
        EngineLoop.Click("btnLogin");
        Assert.Contains("TipMessage/txtMsg \"先取个名字吧\"", EngineLoop.Show());

        // With the server stopped, the login fails asynchronously. RunUntil waits up to 10 for the
        // connect error text, then the login button must still be shown and MainDlg must never
        // have been created.
        Harness.Server.Stop();
        EngineLoop.Type("ipfMyName", "石破天");
        EngineLoop.Click("btnLogin");
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.Show().Contains("无法连接到服务器"), 10));
        Assert.Contains("DlgLogin/Panel/btnLogin", EngineLoop.Show());
        Assert.Null(DlgMgr.Instance.FindDlg("MainDlg"));
    }

    [Fact]
    public void TheTopBarFollowsTheServerAndTheAgeShowsItsTip()
    {
        Harness.NewGame();
        EngineLoop.Settle();
        EngineLoop.Click("btnLogin");
        Assert.True(EngineLoop.RunUntil(MainShown, 10));
        Harness.Server.Push(ProjectS.Game.Player.Instance.PlayerID, p =>
        {
            p.Profile.Set("money", 1234);
            p.Profile.Set("gem", 56);
        });
        // The top bar must pick up both pushed values within 5.
        Assert.True(EngineLoop.RunUntil(() => Text("txtMoney") == "1234" && Text("txtGem") == "56", 5));

        // Each pair holds a tab button and the dialog path it should activate. A click must both
        // show that dialog and mark the button Selected. Practice comes last, so the run ends on
        // the tab it started from.
        foreach (string[] tab in new[] { new[] { "btnHero", "Hero/DlgHeroInfo" }, new[] { "btnBag", "PackDlg" }, new[] { "btnChat", "ChatDlg" }, new[] { "btnPractice", "DlgPractice" } })
        {
            EngineLoop.Click(tab[0]);
            Assert.True(DlgMgr.Instance.FindDlg(tab[1]).activeSelf);
            Assert.Contains(tab[0] + "/Selected", EngineLoop.Show());
        }

        Assert.Equal("", EngineLoop.Click("txtAge"));
        string shown = EngineLoop.Show();
        Assert.Contains("TipDlg/Panel/txtTitle \"婴儿\"", shown);
        Assert.Contains("婴儿→孩提           50", shown);
        // Clicking the tip's background closes it, so TipDlg leaves the dump entirely.
        EngineLoop.Click("TipDlg/BG");
        Assert.DoesNotContain("TipDlg", EngineLoop.Show());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheTestButtonRunsTheLocalBattleAndPlaysItsReport()
    {
        Harness.NewGame();
        EngineLoop.Settle();
        // The test button fills ipfMyID with a battle setup and opens BattleDlg at its first round
        // without any server request.
        EngineLoop.Click("btnTest");
        string shown = EngineLoop.Show();
        Assert.Contains("ipfMyID [InputField \"{fighters: [{side: 0, id: 1211", shown);
        Assert.Contains("BattleDlg/Left/Name_L \"沈飞霜\"", shown);
        Assert.Contains("BattleDlg/Switch/SwitchTxt \"第1场\"", shown);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void LoggedInAgainAfterAKickTheTopBarFollowsTheServer()
    {
        Harness.Launch("kick1");
        // A second client logs into the same account. After the sign-in claim, the first client is
        // expected to fall back to DlgLogin.
        Harness.OtherClient("kick1", "乙");
        EngineLoop.Click("btnSign");
        EngineLoop.Click("Days/1/GetBtn");
        Assert.True(EngineLoop.RunUntil(() => DlgMgr.Instance.FindDlg("DlgLogin").activeSelf, 10));
        // After logging in again, a claim must reach the server (money 1200) and show on the top
        // bar. This means the relogged session's listeners are wired to the new player data.
        EngineLoop.Click("btnLogin");
        EngineLoop.Click("Days/1/GetBtn");
        Assert.Equal(1200, Harness.Server.FindAccount("kick1").Player.Profile.Money);
        Assert.Equal("1200", Text("txtMoney"));
    }

    [Fact]
    public void DestroyedScreensHearNoMoreOfWhatTheyListenedTo()
    {
        // Several dialogs that subscribe to events are opened and then destroyed, MainDlg
        // included. Each kind of update they listened for is then triggered, and the test passes
        // only if no callback logs an error.
        Harness.Launch("gone1");
        EngineLoop.Click("btnSign");
        EngineLoop.Click("btnChat");
        DlgMgr.Instance.ShowDlg("DlgBishi", DlgGroup.Bottom);
        DlgMgr.Instance.ShowDlg("ShopDlg", DlgGroup.Bottom);
        EngineLoop.Settle();
        foreach (string name in new[] { "SignDlg", "ChatDlg", "DlgBishi", "ShopDlg", "MainDlg" })
            UnityEngine.Object.Destroy(DlgMgr.Instance.FindDlg(name));
        EngineLoop.Settle();

        // a stage passed with name cards and a count, the sign-in and top bar events, another player's chat line
        Harness.Server.Push("gone1", p =>
        {
            p.Profile.Set("mstage", 256);
            p.Profile.Set("dCoin", 5);
            GameServer.StandInServer.AddStatistic(p, "33", 1);
        });
        // Waiting for mstage to reach the client shows that the whole push has arrived.
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.MainStage == 256, 5));
        // These events are fired directly, with no server change behind them.
        foreach (string ev in new[] { "RefreshSign", "ShowMainTopBar", "HideMainTopBar" })
            EventSystemManager.Instance.Execute(ev);
        // A second account sends a cross chat line. replies.Take() waits for its reply, then the
        // loop waits until ChatMgr holds the line.
        var (gs, replies) = Harness.OtherClient("gone2", "乙");
        gs.Send((ushort)CMDCode.ChatCross, 3, new Dbase("args", new Dbase("msg", "有人吗")) { ["_p1"] = 2 });
        replies.Take();
        Assert.True(EngineLoop.RunUntil(() => ChatMgr.Instance.GetMsg(1).Count == 1, 5));
        EngineLoop.Settle();
        Assert.Empty(EngineLoop.Errors);
    }
}
