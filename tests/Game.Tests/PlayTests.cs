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
        foreach (string canvas in canvases) Assert.Contains("UIRoot/" + canvas + "Canvas [Canvas]", lines);
        Assert.Contains("UIRoot/MiddleCanvas/DlgLogin/Panel/btnLogin [Button]", lines);
        Assert.Equal("> quit", lines[lines.Length - 1]);
    }
}
