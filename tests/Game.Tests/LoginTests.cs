using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LoginTests
{
    [Fact]
    public void AnEmptyNameOrAStoppedServerKeepsTheLoginScreenWithATip()
    {
        Harness.NewGame();
        EngineLoop.Settle();
        EngineLoop.Type("ipfMyName", "");
        EngineLoop.Click("btnLogin");
        Assert.Contains("TipMessage/txtMsg \"先取个名字吧\"", EngineLoop.Show());

        Harness.Server.Stop();
        EngineLoop.Type("ipfMyName", "石破天");
        EngineLoop.Click("btnLogin");
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.Show().Contains("无法连接到服务器"), 10));
        Assert.Contains("DlgLogin/Panel/btnLogin", EngineLoop.Show());
        Assert.Null(DlgMgr.Instance.FindDlg("MainDlg"));
    }

    [Fact]
    public void TheTestButtonRunsTheLocalBattleAndPlaysItsReport()
    {
        Harness.NewGame();
        EngineLoop.Settle();
        EngineLoop.Click("btnTest");
        string shown = EngineLoop.Show();
        Assert.Contains("ipfMyID [InputField \"{fighters: [{side: 0, id: 1211", shown);
        Assert.Contains("BattleDlg/Left/Name_L \"沈飞霜\"", shown);
        Assert.Contains("BattleDlg/Switch/SwitchTxt \"第1场\"", shown);
        Assert.Empty(EngineLoop.Errors);
    }
}
