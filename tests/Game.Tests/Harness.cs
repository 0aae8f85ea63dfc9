using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using GameServer;
using Swift.Lib;
using Swift;
using UnityEngine;
using Xunit;

/// <summary>
/// A fresh game for each test: the engine's scene reset, a server stand-in on free loopback ports
/// that the settings point at.
/// </summary>
public static class Harness
{
    public static StandInServer Server { get; private set; }

    public static void NewGame()
    {
        Quit();
        PlayerPrefs.DeleteAll();
        if (Server != null)
            Server.Stop();
        Server = new StandInServer();
        Server.Start(0, 0);
        Global.LoginPort = Server.LoginPort;
        Program.BuildScene();
    }

    /// <summary>
    /// The game started again, with the same server and PlayerPrefs.
    /// </summary>
    public static void Relaunch()
    {
        Quit();
        Program.BuildScene();
    }

    private static void Quit()
    {
        if (GameSession.Instance != null)
            GameSession.Instance.Dispose();
        EngineLoop.Reset();
        DlgMgr.Instance.Destroy();
        // the last launch's screens took their listeners with them when destroyed; its player goes with them too
        typeof(PlayerMgr).GetProperty("Player").SetValue(PlayerMgr.Instance, null);
    }

    /// <summary>
    /// The game launched and logged in to account, on the practice tab the main screen opens with.
    /// </summary>
    public static void Launch(string account)
    {
        Harness.NewGame();
        EngineLoop.Settle();
        EngineLoop.Type("ipfTempID", account);
        EngineLoop.Click("btnLogin");
        Assert.True(EngineLoop.RunUntil(() => DlgMgr.Instance.FindDlg("DlgPractice") != null, 10));
        EngineLoop.Settle();
    }

    /// <summary>
    /// A fresh game with the account logged in and its session up, as DlgLogin leaves them.
    /// </summary>
    public static GameSession Login(string account)
    {
        NewGame();
        bool done = false;
        var req = new AsynLoginRequest(account, Global.LoginIp, Global.LoginPort, r => done = true);
        req.Start();
        EngineLoop.RunUntil(() => done, 15);
        var loginData = PlayerMgr.Instance.LoginData;
        loginData.Set("account", req.Account);
        loginData.Set("ticket", req.Ticket);
        loginData.Set("guid", req.Guid);
        loginData.Set("lsIp", req.LSIp);
        loginData.Set("lsPort", req.LSPort);
        return new GameSession(req.CurClient);
    }

    /// <summary>
    /// A second client of account, on links of its own that hand pushes to nobody: logged in and named.
    /// </summary>
    public static (RpcConnection gs, BlockingCollection<Dbase> replies) OtherClient(string account, string name)
    {
        var replies = new BlockingCollection<Dbase>();
        System.Func<int, RpcConnection> connect = port =>
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(IPAddress.Loopback, port);
            var c = new RpcConnection(socket) { MaxRecvPktLen = 65536, onPacket = (id, serial, body) => { if (serial != 0) replies.Add(body); } };
            c.StartReceive();
            return c;
        };
        connect(Server.LoginPort).Send(1000, 1, new Dbase("account", account));
        Dbase ls = replies.Take();
        RpcConnection gs = connect(ls.QueryInt("port"));
        gs.Send(1002, 1, new Dbase("account", account) { ["logincookie"] = ls.QueryString("logincookie"), ["seed"] = ls.QueryString("seed") });
        replies.Take();
        gs.Send(1008, 2, new Dbase("args", new Dbase("name", name)) { ["_p1"] = 1 });
        replies.Take();
        return (gs, replies);
    }
}
