/*
 * Tests the asynchronous login request, the session's ordering of queued requests, relogin after
 * dropped links, and listener removal inside an event dispatch. Each network step is awaited by
 * pumping EngineLoop.RunUntil, because the callbacks only run inside the engine loop.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using Xunit;

public class NetTests
{
    /// <summary>
    /// Starts an AsynLoginRequest and pumps the loop until its callback fires, failing after 15. It
    /// returns the request so its result fields can be read.
    /// </summary>
    private static AsynLoginRequest Login(string account, int port)
    {
        bool done = false;
        var req = new AsynLoginRequest(account, Global.LoginIp, port, r => done = true);
        req.Start();
        Assert.True(EngineLoop.RunUntil(() => done, 15));
        return req;
    }

    [Fact]
    public void FirstLoginHoldsTheServersPlayerAndFailsWithNoServer()
    {
        Harness.NewGame();
        var req = Login("acc1", Global.LoginPort);
        Assert.Equal(AsynLoginRequest.SUCC, req.LoginResult);
        Assert.Equal("acc1", req.Account);
        Assert.False(string.IsNullOrEmpty(req.Ticket));
        Assert.Equal(Harness.Server.FindAccount("acc1").Guid, req.Guid);
        Assert.Equal(Harness.Server.FindAccount("acc1").Player.HeroMgr.GetHeroToken(), PlayerMgr.Instance.Player.HeroMgr.GetHeroToken());

        // Binding port 0 gets a free port from the OS, and stopping the listener leaves nothing
        // there. The second login must therefore fail with the connect error text.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        req = Login("acc1", port);
        Assert.Equal(AsynLoginRequest.FAILED, req.LoginResult);
        Assert.Equal("无法连接到服务器，请检查网络状况", req.CurErrDesc);
    }

    [Fact]
    public void QueuedRequestsGoOneAtATimeInOrder()
    {
        var session = Harness.Login("acc2");
        var seen = new List<string>();
        foreach (var name in new[] { "甲", "乙", "丙" })
            session.SendAsyn(1008, new Dbase("name", name), res => seen.Add(PlayerMgr.Instance.Player.Profile.NickName));
        // The locked send returns null while requests are pending, and its callback never runs, so
        // seen stays at 3 even after Settle.
        Assert.Null(session.SendAsyn_Lock(1008, new Dbase("name", "丁"), res => seen.Add("丁")));
        Assert.True(EngineLoop.RunUntil(() => seen.Count == 3, 10));
        EngineLoop.Settle();
        Assert.Equal(new[] { "甲", "乙", "丙" }, seen);
        Assert.Equal("丙", Harness.Server.FindAccount("acc2").Player.Profile.NickName);
    }

    [Fact]
    public void ADroppedLinkIsReloggedAndTheHeadRequestResent()
    {
        var session = Harness.Login("acc3");
        bool done = false;
        session.SendAsyn(1008, new Dbase("name", "一"), res => done = true);
        Assert.True(EngineLoop.RunUntil(() => done, 10));

        bool[] processed = null;
        // Runs when a relogin succeeds and records whether cookies 0 and 1 were processed. The
        // expected true,false means the request in flight during the drop is resent, which ends at
        // LastCookie 1.
        System.Action check = () => processed = new[] { session.CommandProcessedByServer(0), session.CommandProcessedByServer(1) };
        GameSession.onEvEndReloginSucc += check;
        Harness.Server.DropLinks();
        done = false;
        session.SendAsyn(1008, new Dbase("name", "二"), res => done = res.IsSuccessAll());
        Assert.True(EngineLoop.RunUntil(() => done, 20));
        GameSession.onEvEndReloginSucc -= check;
        Assert.Equal(new[] { true, false }, processed);
        Assert.Equal("二", PlayerMgr.Instance.Player.Profile.NickName);
        Assert.Equal(1, Harness.Server.FindAccount("acc3").LastCookie);

        // a second drop relogs in with the ticket the first relogin brought
        Harness.Server.DropLinks();
        done = false;
        session.SendAsyn(1008, new Dbase("name", "三"), res => done = res.IsSuccessAll());
        Assert.True(EngineLoop.RunUntil(() => done, 20));
        Assert.Equal("三", PlayerMgr.Instance.Player.Profile.NickName);
    }

    [Fact]
    public void EventListenersMayRemoveThemselvesWhileCalled()
    {
        var events = new EventSystemManager();
        var calls = new List<string>();
        EventSystemManager.EventListener once = null;
        // once removes itself from inside its own call. always must still run in that same
        // dispatch, and after always is removed a third Execute adds nothing.
        once = d => { calls.Add("once"); events.RemoveListener("e", once); };
        EventSystemManager.EventListener always = d => calls.Add("always");
        events.AddListener("e", once);
        events.AddListener("e", always);
        events.Execute("e");
        events.Execute("e");
        events.RemoveListener("e", always);
        events.Execute("e");
        Assert.Equal(new[] { "once", "always", "always" }, calls);
    }
}
