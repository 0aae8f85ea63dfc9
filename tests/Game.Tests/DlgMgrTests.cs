/*
 * Checks that DlgMgr builds a dialog from its layout once, under the middle canvas. Hiding the
 * dialog only deactivates it, so later FindDlg and ShowDlg calls return the same object. A name
 * with no layout gives null.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DlgMgrTests : SceneTest
{
    [Fact]
    public void ShowDlgBuildsTheLayoutUnderItsCanvasOnceAndReusesIt()
    {
        GameObject dlg = DlgMgr.Instance.ShowDlg("InitialDlg");
        Assert.Same(DlgMgr.Instance.MiddleCanvas, dlg.transform.parent);
        Assert.Contains("UIRoot/MiddleCanvas/InitialDlg/Title \"InitialDlg\"", EngineLoop.Show());

        DlgMgr.Instance.HideDlg("InitialDlg");
        Assert.False(dlg.activeSelf);
        Assert.Same(dlg, DlgMgr.Instance.FindDlg("InitialDlg"));
        Assert.Same(dlg, DlgMgr.Instance.ShowDlg("InitialDlg"));
        Assert.True(dlg.activeSelf);
        // After the second show, only one child named InitialDlg exists, so showing again does not
        // build another copy.
        Assert.Single(DlgMgr.Instance.MiddleCanvas.Cast<Transform>(), t => t.name == "InitialDlg");
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ANameWithNoLayoutGivesNull()
    {
        Assert.Null(DlgMgr.Instance.LoadDlg("NoSuchDlg", DlgMgr.Instance.MiddleCanvas));
        Assert.Null(DlgMgr.Instance.FindDlg("NoSuchDlg"));
    }
}
