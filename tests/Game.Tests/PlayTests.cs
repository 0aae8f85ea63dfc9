/*
 * Feeds scripted console input to EngineLoop.Run and checks the printed UI tree. The script is
 * show, then quit, then show. The last line must be "> quit", so the show after quit never runs.
 * OpenTests checks that running the open command twice for a dialog builds it only once.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class PlayTests : SceneTest
{
    [Fact]
    public void ShowPrintsTheSevenCanvasesAndTheLoginScreenAndQuitEndsTheRun()
    {
        StringWriter output = new StringWriter();
        EngineLoop.Run(new StringReader("show\nquit\nshow\n"), output);

        string[] lines = output.ToString().Trim().Split('\n');
        string[] canvases = { "Bottom", "CurBottom", "Normal", "Middle", "Top", "Map", "MapBottom" };
        // Each of the seven canvases must appear as its own line under UIRoot, typed as Canvas.
        foreach (string canvas in canvases) Assert.Contains("UIRoot/" + canvas + "Canvas [Canvas]", lines);
        Assert.Contains("UIRoot/MiddleCanvas/DlgLogin/Panel/btnLogin [Button]", lines);
        Assert.Equal("> quit", lines[lines.Length - 1]);
    }
}

public class OpenTests
{
    [Fact]
    public void OpenShowsAScreenOnceThroughDlgMgrAndSetsItUp()
    {
        Harness.Launch("open1");
        Harness.Server.Push("open1", p => p.Profile.Set("age", 10));
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.Age == 10, 5));
        EngineLoop.Execute("open DlgYingsheng");
        EngineLoop.Execute("open DlgYingsheng");
        string[] screen = EngineLoop.Show().Split('\n');
        // Exactly one lock line proves the second open reused the dialog instead of building
        // another.
        Assert.Single(screen, l => l.Contains("DlgYingsheng/btnJY/lock"));
        Assert.DoesNotContain(screen, l => l.Contains("DlgYingsheng/btnJS/lock")); // 绝诀 opens at 10
        Assert.Empty(EngineLoop.Errors);
    }
}
