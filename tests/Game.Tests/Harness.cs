using GameServer;
using Swift;
using UnityEngine;

/// <summary>
/// A fresh game for each test: the engine's scene reset, a server stand-in on free loopback ports
/// that the settings point at.
/// </summary>
public static class Harness
{
    public static StandInServer Server { get; private set; }

    public static void NewGame()
    {
        if (GameSession.Instance != null)
            GameSession.Instance.Dispose();
        EngineLoop.Reset();
        DlgMgr.Instance.Destroy();
        PlayerPrefs.DeleteAll();
        if (Server != null)
            Server.Stop();
        Server = new StandInServer();
        Server.Start(0, 0);
        Global.LoginPort = Server.LoginPort;
        Program.BuildScene();
        EngineLoop.BusyChecks.Add(() => NetworkBehaviour.Busy);
    }
}
