/*
 * Opens one dialog in each of the Normal, Middle and Top groups, then jumps to the main screen
 * with JumpTo("0"). Only the Normal dialog stays active and shown under NormalCanvas.
 */
using UnityEngine;
using Xunit;

public class UICanvasGroupTests : SceneTest
{
    [Fact]
    public void JumpToMainHidesTheMiddleAndTopDialogsOnly()
    {
        GameObject normal = DlgMgr.Instance.ShowDlg("InitialDlg", DlgGroup.Normal);
        GameObject middle = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
        GameObject top = DlgMgr.Instance.ShowDlg("HeroRankUpDlg", DlgGroup.Top);

        JumpMgr.Instance.JumpTo("0");

        string shown = EngineLoop.Show();
        Assert.Contains("UIRoot/NormalCanvas/InitialDlg", shown);
        Assert.DoesNotContain("BonusDlg", shown);
        Assert.DoesNotContain("HeroRankUpDlg", shown);
        Assert.True(normal.activeSelf);
        Assert.False(middle.activeSelf || top.activeSelf);
    }
}
