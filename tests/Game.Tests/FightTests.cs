using System.Linq;
using DraroTia;
using Swift.Lib;
using UnityEngine;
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
}
