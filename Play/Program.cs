using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene Unity would load (the canvas root with UICanvasGroup and its canvases), then runs the player loop
/// on the console: one command a line (see README).
/// </summary>
public static class Program
{
    public static void Main()
    {
        BuildScene();
        EngineLoop.Run(Console.In, Console.Out);
    }

    /// <summary>"UIRoot" stays inactive until UICanvasGroup's canvases are set, so its Awake finds them; then the
    /// object with GameStart, and the player loop waits while the network is busy; `open` shows a screen through
    /// DlgMgr (one copy) and calls its SetData() if it has one without arguments.</summary>
    public static void BuildScene()
    {
        GameObject root = new GameObject("UIRoot");
        root.SetActive(false);
        UICanvasGroup group = root.AddComponent<UICanvasGroup>();
        group.BottomCanvas = AddCanvas(root, "BottomCanvas");
        group.CurBottomCanvas = AddCanvas(root, "CurBottomCanvas");
        group.NormalCanvas = AddCanvas(root, "NormalCanvas");
        group.MiddleCanvas = AddCanvas(root, "MiddleCanvas");
        group.TopCanvas = AddCanvas(root, "TopCanvas");
        group.MapCanvas = AddCanvas(root, "MapCanvas");
        group.MapBottomCanvas = AddCanvas(root, "MapBottomCanvas");
        root.SetActive(true);
        new GameObject("GameStart").AddComponent<GameStart>();
        EngineLoop.BusyChecks.Add(() => Swift.NetworkBehaviour.Busy);
        EngineLoop.Opener = layout =>
        {
            GameObject dlg = DlgMgr.Instance.ShowDlg(layout, DlgGroup.Middle);
            Type script = typeof(DlgMgr).Assembly.GetType(layout);
            Component screen = script == null ? null : dlg.GetComponent(script);
            if (screen != null)
                script.GetMethod("SetData", Type.EmptyTypes)?.Invoke(screen, null);
        };
    }

    private static Canvas AddCanvas(GameObject root, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(root.transform);
        go.AddComponent<CanvasScaler>();
        return go.AddComponent<Canvas>();
    }
}
