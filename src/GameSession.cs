/*
 * Owns the live game connection after login and sends requests over it one at a time. SendRequest
 * stamps each request with an increasing cookie in Args["_p1"] and queues it. A single coroutine,
 * CoroutineSendRequest, sends the head of the queue, waits for the reply, then dequeues it and
 * runs its callback, the message hooks and the dirty-object flush. Before each send, TryToConnect
 * checks the connection; if it is gone, it runs an AsynReLoginRequest with the saved login data,
 * asks the player when needed, and takes over the new client. Error replies 1, 2 and 6 destroy the
 * client and loop, so the same head request is sent again after reconnecting. Post does not use
 * the queue.
 */
using Swift;
using Swift.Lib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameSession
{
    /// <summary>
    /// Set by the constructor and cleared by Dispose; the send coroutine checks it after each
    /// callback step and stops once it is null.
    /// </summary>
    public static GameSession Instance = null;

    /// <summary>
    /// Null means there is no connection; IsConnected then returns false, and the next send goes
    /// through reconnection.
    /// </summary>
    RpcClient curRpcClient;
    /// <summary>
    /// Holds the client's LastDisposeDesc from the last DestroyCurClient call, and is reset to null
    /// whenever a new client is taken over.
    /// </summary>
    public string disposeDesc;

    #region send

    public static Action<Dbase> onSendAsynEvent;                                   // 当请求发送时，则触发
    public static Action<Dbase> onReceivedResponse;                                 // 当返回时，则触发
    public static Action onSendAsynWaitEvt;                                       // 等待发送结果时，则触发
    public static Action onSendAsynWaitEndEvt;                                    // 等待发送结果结束，则触发

    public static Action onEvStartRelogin;          // 开始重连
    public static Action onEvEndRelogin;            // 重连结束
    public static Action onEvEndReloginSucc;        // 重连成功
    public static Action onEvStartDisposePlayer;    // 开始销毁玩家
    public static Action onEvEndDisposePlayer;      // 销毁玩家结束
    public static Action<string> onEvBackToLogin;

    #endregion

    #region check cmd is processed

    public class Request
    {
        public ushort ReqID;
        public Dbase Args;
        public long Timeout;
        /// <summary>
        /// When true, a request that is resent after a disconnect gets a fresh cookie in
        /// Args["_p1"] instead of the one it was first sent with.
        /// </summary>
        public bool RenewCookie;

        /// <summary>
        /// The value SendRequest returned; renewing the cookie in the coroutine changes only
        /// Args["_p1"], not this field.
        /// </summary>
        public int cookie;
        public RpcRequestCallback Callback;
    }

    /// <summary>
    /// The head is the request in flight; it stays queued until its reply is accepted, which is
    /// what lets a reconnect resend it.
    /// </summary>
    private Queue<Request> sendQueue;
    /// <summary>
    /// True while the send coroutine runs; SendRequest starts a new coroutine only while this is
    /// false.
    /// </summary>
    private bool isInSend;
    private IEnumerator sendRoutine;
    public int cmdCookie;
    /// <summary>
    /// True only for the duration of the onEvEndReloginSucc call, the window in which the cookie
    /// checks are expected to run.
    /// </summary>
    private bool allowCheckCommandHasProcessed;
    /// <summary>
    /// Both start at -1, meaning unknown: the client value is the cookie of the last head request
    /// sent, and the server value is "lastCookie" from the relogin reply.
    /// </summary>
    private int lastClientSendCmdCookie = -1;
    private int lastServerProcessCmdCookie = -1;

    #endregion

    /// <summary>
    /// A null client is accepted; curRpcClient then stays null, and the first queued send triggers
    /// reconnection.
    /// </summary>
    public GameSession(RpcClient client)
    {
        Instance = this;
        GameSessionListener.RegisterAllCallback();

        sendQueue = new Queue<Request>();
        isInSend = false;

        if (client != null)
        {
            curRpcClient = client;
            disposeDesc = null;
            curRpcClient.OnConectionLost += _OnConnectionLost;
        }

        onSendAsynWaitEndEvt += OnHandleSendAsynWaitEndEvt;
    }

    public void Dispose()
    {
        onSendAsynWaitEndEvt -= OnHandleSendAsynWaitEndEvt;

        // 避免发送协程还在进行中，因为可能还引用了互相变量
        if (isInSend && sendRoutine != null && null != NetworkBehaviour.Instance)
            NetworkBehaviour.Instance.StopCoroutine(sendRoutine);

        GameSessionListener.UnRegisterAllCallback();

        // Runs after the listeners are unregistered and the coroutine is stopped, so nothing
        // reacts to this disconnect by sending again.
        DestroyCurClient("BACK_TO_LOGIN");

        sendQueue.Clear();
        sendQueue = null;
        sendRoutine = null;

        Instance = null;
    }

    private void DestroyCurClient(string disposeDesc)
    {
        if (curRpcClient != null)
        {
            // Cleared before Dispose, whose connection-lost event comes back to this method.
            RpcClient client = curRpcClient;
            curRpcClient = null;
            client.Dispose(disposeDesc);
            // Records the description the client reports, which may differ from the argument; a
            // nested call from _OnConnectionLost finds curRpcClient already null and returns
            // without doing anything.
            this.disposeDesc = client.LastDisposeDesc;
        }
    }

    public void DebugDestoryCurClient()
    {
        DestroyCurClient("DEBUG_DESTROY");
    }

    // 延时 CMD:
    // 异步请求：请求被通式加上自增COOKIE发送，服务器会记住已处理的自增COOKIE，
    // 若中途断线重连，可以通过CommandProcessedByServer来检测请求是否已经被处理
    public void Post(UInt16 reqID, Dbase args, RpcRequestCallback callback = null,
                     int timeout = 8000)
    {
        // With no client, the message is dropped and logged; Post neither queues it nor starts a
        // reconnect.
        if (curRpcClient == null)
        {
            LogManager.Instance.Debug("curRpcClient is not exist");
            return;
        }

        Dbase dbSend = new Dbase();
        dbSend["args"] = args;
        // The "post" flag marks messages sent outside the cookie queue, so they carry no "_p1".
        dbSend["post"] = true;

        if (callback == null)
        {
            // With no callback the message is sent fire-and-forget and no reply is awaited.
            curRpcClient.SendMessage(0, reqID, dbSend);
            return;
        }
        NetworkBehaviour.Instance.SendAsyn(curRpcClient, reqID, dbSend, delegate (Dbase response)
        {
            int errType = response.QueryInt("errType");
            // A timeout (1) or network error (2) only logs and skips the callback; unlike queued
            // requests, it does not trigger a reconnect.
            if (errType == 2 ||
                errType == 1)
            {
                LogManager.Instance.Debug("post asyn msg failed, reqId: {}", reqID);
                return;
            }

            callback(response);
        }, timeout);
    }

    /// <summary>
    /// A null callback becomes an empty delegate because the coroutine calls Callback without
    /// checking for null; autoRetry is stored as RenewCookie.
    /// </summary>
    public Request SendAsyn(UInt16 reqID, Dbase args = null, RpcRequestCallback callback = null,
                            bool enableMask = true, long timeout = 4000, bool autoRetry = false)
    {
        Dbase dbArgs = new Dbase();
        dbArgs["args"] = args;
        Request request = new Request() { ReqID = reqID, Args = dbArgs,
            Callback = callback ?? delegate { }, Timeout = timeout, RenewCookie = autoRetry };
        request.cookie = SendRequest(request);
        return request;
    }

    public Request SendAsyn_Lock(UInt16 reqID, Dbase args, RpcRequestCallback callback)
    {
        // Returns null without queuing when the request at the head of the queue has the same
        // reqID; only the head is compared, not entries further back.
        if (sendQueue.Count > 0)
        {
            Request curSendReq = sendQueue.Peek();
            if (curSendReq != null && curSendReq.ReqID == reqID)
            {
                return null;
            }
        }

        Dbase dbArgs = new Dbase();
        dbArgs["args"] = args;
        Request request = new Request() { ReqID = reqID, Args = dbArgs,
            Callback = callback, Timeout = 4000, RenewCookie = false };
        request.cookie = SendRequest(request);
        return request;
    }

    /// <summary>
    /// Sends the same Request object again; SendRequest overwrites its "_p1" with a new cookie and
    /// queues it once more.
    /// </summary>
    public Request ResendRequest(Request request)
    {
        request.cookie = SendRequest(request);
        return request;
    }

    int SendRequest(Request request)
    {
        int cookie = TakeNewCookie();
        // 将COOKIE放在请求的参数里
        request.Args["_p1"] = cookie;

        // Requests are sent in queue order; a new coroutine is started only when none is running,
        // so one coroutine serves the whole queue.
        sendQueue.Enqueue(request);
        if (!isInSend && sendQueue.Count != 0)
        {
            isInSend = true;
            sendRoutine = CoroutineSendRequest();
            NetworkBehaviour.Instance.StartCoroutine(sendRoutine);
        }

        return cookie;
    }
	
	/// <summary>
	/// Uses post-increment, so the first cookie is 0; a negative counter value, as after wrapping
	/// past int.MaxValue, is returned as 0.
	/// </summary>
	int TakeNewCookie()
    {
        int cookie = cmdCookie++;
        if (cookie < 0)
        {
            // 从0重新开始
            cookie = 0;
        }
        return cookie;
    }

    // 由exec_cmd.c里检测dbBackupCmd.qr("isAlreadyDone")，用于在重连事件中判断以前发送的自增COOKIE是否已经被处理
    // 但由于序号是从0开始的，若服务器找不到已处理的COOKIE，从而并不说明这条命令就没有被处理
    public bool CommandProcessedByServer(int cookie)
    {
        // Outside the relogin window this only logs an error; it still computes and returns the
        // result.
        if (!allowCheckCommandHasProcessed)
            LogManager.Instance.Error("only excute this func in reconnect event!");

        // A value of -1 or lower means the server has not reported a processed cookie, so the
        // answer is false.
        if (lastServerProcessCmdCookie <= -1)
            return false;

        // For example, if the server reported 41, cookie 41 gives true and cookie 42 gives false.
        return lastServerProcessCmdCookie >= cookie;
    }

    public bool LastCommandProcessedByServer()
    {
        if (!allowCheckCommandHasProcessed)
            LogManager.Instance.Error("only excute this func in reconnect event!");

        if (lastServerProcessCmdCookie <= -1)
            return false;

        // Compares against the cookie of the last head request actually put on the wire, not the
        // last one queued.
        return lastServerProcessCmdCookie >= lastClientSendCmdCookie;
    }

    /// <summary>
    /// Each pass makes sure the connection is up, sends the queue head, polls every frame until its
    /// reply arrives, then either resends it after a reconnect or dequeues it and runs its
    /// callback.
    /// </summary>
    protected IEnumerator CoroutineSendRequest()
    {
        while (true)
        {
            try
            {
                if (onSendAsynWaitEvt != null)
                    onSendAsynWaitEvt();

                // When the queue is empty the coroutine ends and clears isInSend, so the next
                // SendRequest starts a fresh one.
                if (sendQueue.Count == 0)
                {
                    sendRoutine = null;
                    isInSend = false;
                    if (onSendAsynWaitEndEvt != null)
                        onSendAsynWaitEndEvt();
                    break;
                }
            }
            catch (Exception e)
            {
                LogManager.Instance.Exception(e);
                break;
            }

            // results[0] means give up; results[1] means TryToConnect had to reconnect, and it is
            // passed to onSendAsynEvent as the "relogin" flag.
            bool[] results = { false, false };
            yield return NetworkBehaviour.Instance.StartCoroutine(TryToConnect(results));
            // Reconnection was cancelled or failed for good: the coroutine stops and leaves the
            // queue as it is.
            if (results[0])
            {
                sendRoutine = null;
                if (onSendAsynWaitEndEvt != null)
                    onSendAsynWaitEndEvt();
                yield break;
            }

            Request requestInfo = null;
            bool responseDone = false;
            Dbase response = null;
            try
            {
                if (results[1])
                {
                    if (onSendAsynEvent != null)
                        onSendAsynEvent(new Dbase("relogin", true));
                }
                else
                {
                    if (onSendAsynEvent != null)
                        onSendAsynEvent(new Dbase("relogin", false));
                }

                // Peek, not Dequeue: the request stays at the head so a disconnect before the
                // reply still resends it.
                requestInfo = sendQueue.Peek();
                lastClientSendCmdCookie = requestInfo.Args.QueryInt("_p1");
                NetworkBehaviour.Instance.SendAsyn(curRpcClient,
                                                   requestInfo.ReqID,
                                                   requestInfo.Args,
                                                   delegate (Dbase _response)
                                                   {
                                                       response = _response;
                                                       responseDone = true;
                                                   },
                                                   requestInfo.Timeout);
            }
            catch (Exception e)
            {
                LogManager.Instance.Exception(e);
                SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, "网络处理异常2");
                break;
            }

            // The reply callback sets responseDone; a timeout reaches it too, as errType 1.
            while (!responseDone)
                yield return 0;

            try
            {
                if (onReceivedResponse != null)
                    onReceivedResponse(response);

                int errType = response.QueryInt("errType");
                // Error 6 simulates a disconnect: the client is destroyed and the loop continues,
                // so TryToConnect sees no connection, logs in again and the same head request is
                // resent.
                if (errType == 6)
                {
                    LogManager.Instance.Debug("simulate disconnected.", requestInfo.Args);
                    DestroyCurClient("SIMU_DISCONNECT"); // 这会触发_OnConnectionLost

                    // 断线时会被设为-1，现在要重发命令，要重设计一下cookie
                    Request next = sendQueue.Peek();
                    if (next.RenewCookie)
                        next.Args["_p1"] = TakeNewCookie();
                    continue;
                }
                else
                {
                    // Extra responses are applied for every reply other than 6, including replies
                    // that will be resent, and are then removed so the logged response stays
                    // short.
                    Dbase[] extraResponses = response.QueryDbaseArray("extraResponse");
                    if (extraResponses != null)
                    {
                        for (int i = 0; i < extraResponses.Length; i++)
                        {
                            ExtraResponseMgr.Instance.ProcessExtraResponse(
                                 PlayerMgr.Instance.Player, extraResponses[i]);
                        }
                    }
                    response.Remove("extraResponse"); // 不清调试信息太长了
                    if (errType == 2 ||
                        errType == 1)
                    {
                        LogManager.Instance.Debug("Command {0} has timeout.", requestInfo.Args);
                        // 2 is recorded as NET_EXCEPTION and 1 as TIMEOUT; both lead to
                        // reconnecting and resending the head request.
                        if (errType == 2)
                            DestroyCurClient("NET_EXCEPTION"); // 这会触发_OnConnectionLost
                        else
                            DestroyCurClient("TIMEOUT"); // 这会触发_OnConnectionLost

                        // 断线时会被设为-1，现在要重发命令，要重设计一下cookie
                        Request next = sendQueue.Peek();
                        if (next.RenewCookie)
                            next.Args["_p1"] = TakeNewCookie();
                        continue;
                    }
                    else if (errType == 5 || errType == 4)
                    {
                        // Errors 4 and 5 dequeue and run the callback but skip the hooks, the
                        // dirty-object flush and the Instance checks below.
                        sendQueue.Dequeue();
                        try
                        {
                            requestInfo.Callback(response);
                        }
                        catch (Exception e)
                        {
                            LogManager.Instance.Exception(e);
                        }
                        continue;
                    }
                }

                sendQueue.Dequeue();
                try
                {
                    requestInfo.Callback(response);
                }
                catch (Exception e)
                {
                    LogManager.Instance.Exception(e);
                }

                // A callback may dispose the session; once Instance is null the coroutine stops
                // without touching the queue, which Dispose has already set to null.
                if (Instance == null)
                {
                    sendRoutine = null;
                    break;
                }

                MessageDispatcher.CallHook(requestInfo.ReqID);

                if (Instance == null)
                {
                    sendRoutine = null;
                    break;
                }

                try
                {
                    // Flushes the player's dirty objects after every normal reply, once its
                    // callback and hooks have run.
                    PlayerMgr.Instance.Player.FlushDirtyObject();
                }
                catch (Exception e)
                {
                    LogManager.Instance.Exception(e);
                }

                if (Instance == null)
                {
                    sendRoutine = null;
                    break;
                }
            }
            catch (Exception e)
            {
                LogManager.Instance.Exception(e);
                SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, "网络处理异常3");
                break;
            }
        }
    }

    /// <summary>
    /// At 0 the next reconnection happens without asking the player; it is reset after a successful
    /// relogin or a cancel.
    /// </summary>
    private int reconnectTimes = 0;

    /// <summary>
    /// Only drops the client; reconnection happens later, when the coroutine next checks the
    /// connection before sending.
    /// </summary>
    private void _OnConnectionLost()
    {
        DestroyCurClient(null);
    }

    private static void OnHandleSendAsynWaitEndEvt()
    {
    }

    private bool IsConnected()
    {
        if (curRpcClient == null)
            return false;
        return curRpcClient.IsConnected;
    }

    private bool IsReachable()
    {
        return true;
    }

    /// <summary>
    /// Loops until a client is connected: each pass drops the old client, maybe asks the player,
    /// runs a relogin and waits for its callback; a retryable relogin error goes round the loop
    /// again.
    /// </summary>
    protected IEnumerator TryToConnect(bool[] results)
    {
        bool isReach = false;
        while (!(isReach = IsReachable()) || !IsConnected())
        {
            bool isDone = false;
            bool isCancel = true;

            try
            {
                // Entering the loop at all means a reconnect happened, which the caller reports as
                // "relogin" true.
                results[1] = true;
                if (!isReach)
                    DestroyCurClient("UN_REACH");
                else
                    DestroyCurClient(null);

                // Only the first attempt in a row is silent. For example, if it fails with error 1
                // or 2, the next pass has reconnectTimes 1 and shows the OK/Cancel dialog.
                if (reconnectTimes == 0)
                {
                    // 尝试第一次的重连时，不给玩家提示
                    isDone = true;
                    isCancel = false;
                    reconnectTimes++;
                }
                else
                {
                    SingleInstance<MsgBoxMgr>.Instance.ShowOKCancelMessage(string.Empty, "网络异常，是否重连？", () =>
                    {
                        isDone = true;
                        isCancel = false;
                    },
                    () =>
                    {
                        isDone = true;
                        isCancel = true;
                    });
                }
            }
            catch (Exception e)
            {
                LogManager.Instance.Exception(e);
                SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, "处理网络重连异常1");
                yield break;
            }


            // Polls every frame until the player answers, or goes through at once on the silent
            // first attempt.
            while (!isDone)
                yield return 0;

            if (isCancel)
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, "网络异常断开，请检查网络状况");
                // Cancelling makes the send coroutine stop; what happens next is left to other
                // handlers.
                results[0] = true;
                ResetReconnectTimes();
                yield break; // 具体要做什么，让外部的事件决定
            }

            bool reLoginFinish = false;
            Dbase reloginArgs = null;
            MileTro.AsynReLoginRequest relogin = null;
            try
            {
                // Reads the login data saved at the last successful login or relogin; the same
                // keys are written back on success below.
                Dbase loginData = PlayerMgr.Instance.LoginData;
                string account = loginData.QueryString("account");
                string ticket = loginData.QueryString("ticket");
                string guid = loginData.QueryString("guid");
                string lsIp = loginData.QueryString("lsIp");
                int lsPort = loginData.QueryInt("lsPort");
                bool custody = loginData.QueryBoolean("custody");

                if (onEvStartRelogin != null)
                    onEvStartRelogin();
                // The callback receives the 1009 payload on success and null on failure; only the
                // flag and the payload are kept.
                relogin = new MileTro.AsynReLoginRequest(account, ticket, lsIp,
                        lsPort, guid, (MileTro.AsynReLoginRequest reLoginRequest, Dbase args) =>
                        {
                            reLoginFinish = true;
                            reloginArgs = args;
                        });

                if (custody)
                {
                    relogin.Custody = true;
                }
                relogin.Start();
            }
            catch (Exception e)
            {
                LogManager.Instance.Exception(e);
                SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, "处理网络重连异常2");
                yield break;
            }

            while (!reLoginFinish)
                yield return 0;

            try
            {
                if (onEvEndRelogin != null)
                    onEvEndRelogin();

                if (relogin.LoginResult == MileTro.AsynReLoginRequest.SUCCESSFULLY)
                {
                    ResetReconnectTimes();
                    // Takes over the relogin's open game-server client and attaches this session's
                    // lost-connection handler to it.
                    curRpcClient = relogin.CurClient;
                    disposeDesc = null;
                    curRpcClient.OnConectionLost += _OnConnectionLost;
                    // The server's last processed cookie makes CommandProcessedByServer usable in
                    // the handlers called just below.
                    lastServerProcessCmdCookie = reloginArgs.QueryInt("lastCookie");
                    Dbase loginData = PlayerMgr.Instance.LoginData;
                    loginData.Set("account", relogin.Account);
                    loginData.Set("ticket", relogin.Ticket);
                    loginData.Set("lsIp", relogin.LSIp);
                    loginData.Set("lsPort", relogin.LSPort);
                    loginData.Set("guid", relogin.Guid);
                    loginData.Set("custody", relogin.Custody);

                    // The check window is open only while onEvEndReloginSucc runs, and is closed
                    // again before the coroutine continues.
                    allowCheckCommandHasProcessed = true;
                    if (onEvEndReloginSucc != null)
                        onEvEndReloginSucc();
                    allowCheckCommandHasProcessed = false;
                    yield break;
                }
                else if (relogin.CurErrType == 2 ||
                    relogin.CurErrType == 1)
                {
                    // A timeout (1) or network error (2) during relogin tries again; since
                    // reconnectTimes is now non-zero, the player is asked first.
                    continue; // 重连中断线等普通错误，就再尝试重连
                }
                else
                {
                    // Any other relogin error opens the login dialog and sets results[0], which
                    // stops the send coroutine.
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("重连失败:" + relogin.CurErrDesc);
                    DlgMgr.Instance.ShowDlg("DlgLogin", DlgGroup.Middle);
                    results[0] = true;
                    yield break; // 若其他错误，则回登录面版
                }
            }
            catch (Exception e)
            {
                LogManager.Instance.Exception(e);
                SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, "处理网络重连异常3");
                yield break;
            }
        }
    }

    private void ResetReconnectTimes()
    {
        reconnectTimes = 0;
    }
}
