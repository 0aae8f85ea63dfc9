using UnityEngine;
using Xunit;

// The engine stand-in is one global scene: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh copy of Play's scene, as at the first launch.</summary>
public abstract class SceneTest
{
    protected SceneTest()
    {
        EngineLoop.Reset();
        DlgMgr.Instance.Destroy();
        PlayerPrefs.DeleteAll();
        Program.BuildScene();
    }
}
