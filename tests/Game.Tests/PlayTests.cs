using System.IO;
using UnityEngine;
using Xunit;

public class PlayTests : SceneTest
{
    [Fact]
    public void ShowPrintsTheSevenCanvasesAndQuitEndsTheRun()
    {
        StringWriter output = new StringWriter();
        EngineLoop.Run(new StringReader("show\nquit\nshow\n"), output);

        string[] lines = output.ToString().Trim().Split('\n');
        string[] canvases = { "Bottom", "CurBottom", "Normal", "Middle", "Top", "Map", "MapBottom" };
        Assert.Equal(9, lines.Length);
        for (int i = 0; i < canvases.Length; i++) Assert.Equal("UIRoot/" + canvases[i] + "Canvas [Canvas]", lines[i + 1]);
        Assert.Equal("> quit", lines[8]);
    }
}
