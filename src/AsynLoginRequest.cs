/*
 * Runs one first-time login as a chain of asynchronous steps. Start connects to the login server
 * and TryToLoginLS sends request 1000. ReplyLoginLS reads the game-server address, cookie, seed
 * and ticket, then moves to a fresh RpcClient connected there. TryToAuthLogin sends request 1002,
 * and ReplyLoginGs uses its reply to rebuild the player data. Each callback first checks that
 * CurState still names its own step and that LoginResult is still PROCESSING, so a late reply
 * after the request has ended does nothing. Failures and connection loss go to EndRequestWhenFail
 * and success goes to EndRequestWhenSucc; each calls the per-request Callback and then the static
 * onEndLoginEvent.
 */
using System;
using Swift;
using Swift.Lib;
using UnityEngine;

public class AsynLoginRequest
{
    // 当前状态
    public const int WAIT_STARTUP = 0;                   // 系统启动，等待开始request

    /// <summary>
    /// The step code sets CurState only to WAIT_CONNECT_LS, WAIT_LOGIN_LS_RESULT, WAIT_CONNECT_GS
    /// and WAIT_LOGIN_GS_RESULT, in that order, and each callback compares CurState against the one
    /// value for its step.
    /// </summary>
    public const int WAIT_CONNECT_LS = 1;                // 正在连接登录服务器
    public const int WAIT_LOAD_ROLE_RESULT = 2;          // 正在等待LS将角色列表数据生成到log

    public const int WAIT_LOGIN_LS_RESULT = 3;           // 正在等待LS的回复
    public const int WAIT_CONNECT_GS = 4;                // 正在连接游戏服务器
    public const int WAIT_LOGIN_GS_RESULT = 5;           // 正在等待GS的回复
    public const int WAIT_CREATE_PLAYER = 6;             // 正在等待GS的创建角色结果
    public const int WAIT_CHOOSE_PLAYER = 7;             // 正在等待GS的角色选择结果

    /// <summary>
    /// Static, so it is shared by every request; it fires after the request's own Callback on both
    /// the success and the failure path.
    /// </summary>
    public static Action onEndLoginEvent;

    int loginTimerId;
    /// <summary>
    /// In seconds; multiplied by 1000 it gives the 10000 ms timeout passed to both SendAsyn calls.
    /// </summary>
    const int LoginTimeDelay = 10;

    public delegate void EndAsynLoginRequest(AsynLoginRequest request);
    public static Action onLoginAsynEvent = null;

    public AsynLoginRequest(string account,
                            string lsIp,
                            int lsPort,
                            EndAsynLoginRequest callback)
    {
        Account = account;
        LSIp = lsIp;
        LSPort = lsPort;
        CurState = WAIT_STARTUP;
        // Starting at PROCESSING lets the guards in the connect and reply callbacks pass until one
        // of the End methods changes it.
        LoginResult = PROCESSING;
        Callback = callback;
    }

    // 正在登录的账号，如果服务器返回别名则会改变
    public string Account { get; private set; }
    // 登录服务器的ip
    public string LSIp { get; private set; }
    // 登录服务器的端口
    public int LSPort { get; private set; }
    // 登录服务器给的票据
    public string Ticket { get; private set; }
    // 服务器给的角色唯一GUID，选取角色后会得到
    public string Guid { get; private set; }
    // 登录结果
    public int LoginResult { get; private set; }
    // 错误类型
    public int CurErrType { get; private set; }
    // 错误信息        
    public string CurErrDesc { get; private set; }
    // 错误时服务器发送的包        
    public Dbase CurErrResponse { get; private set; }

    // 当前状态
    public int CurState { get; private set; }

    /// <summary>
    /// LoginResult values; every handler stops acting once LoginResult is no longer PROCESSING.
    /// </summary>
    public const int PROCESSING = 1;
    public const int FAILED = 2;
    public const int SUCC = 3;

    EndAsynLoginRequest Callback { get; set; }
    public RpcClient CurClient { get; private set; }

    /// <summary>
    /// The handlers are detached before Dispose so the lost-connection handler is not left attached
    /// to a client that is being torn down; on failure CurClient ends up null.
    /// </summary>
    void EndRequestWhenFail(int errType, string errDesc, Dbase response)
    {
        MessageDispatcher.UnregisterCallback((ushort)CMD.Kicked, OnBeKicked);

        if (CurClient != null)
        {
            CurClient.OnConectionLost -= _OnConnectionLost;
            CurClient.Dispose();
            CurClient = null;
        }

        LoginResult = FAILED;
        CurErrType = errType;
        CurErrDesc = errDesc;
        CurErrResponse = response;

        LogManager.Instance.Debug(errDesc);

        if (Callback != null)
        {
            Callback(this);
            // Cleared after the call, so a second pass through an End method does not notify the
            // caller again.
            Callback = null;
        }

        if (onEndLoginEvent != null)
            onEndLoginEvent();
    }

    /// <summary>
    /// CurClient stays open and connected to the game server so the caller can keep using it; only
    /// the lost-connection handler is removed.
    /// </summary>
    void EndRequestWhenSucc()
    {
        MessageDispatcher.UnregisterCallback((ushort)CMD.Kicked, OnBeKicked);

        CurClient.OnConectionLost -= _OnConnectionLost;

        LoginResult = SUCC;
        CurErrDesc = string.Empty;
        CurErrResponse = null;

        if (Callback != null)
        {
            Callback(this);
            Callback = null;
        }

        if (onEndLoginEvent != null)
            onEndLoginEvent();
    }

    public void Start()
    {
        // A new client is created on each call, so Start is meant to run once per request.
        CurClient = new RpcClient();
        CurClient.OnConectionLost += _OnConnectionLost;

        MessageDispatcher.RegisterCallback((ushort)CMD.Kicked, OnBeKicked);

        CurState = WAIT_CONNECT_LS;
        CurClient.TryToConnect(LSIp, LSPort,
                               delegate(bool succ, RpcConnection conn, string errDesc)
        {
            // A connect result that arrives after the state has moved on or the request has ended
            // is dropped.
            if (CurState != WAIT_CONNECT_LS)       // 已经超时了
                return;

            if (LoginResult != PROCESSING)         // 已经超时了
                return;

            if (!succ)
            {
                // Error type 2 marks a network-level failure here and in _OnConnectionLost; server
                // errors keep the server's own errType.
                EndRequestWhenFail(2, "无法连接到服务器，请检查网络状况", null);
                return;
            }
            TryToLoginLS();
        }
        );
    }

    void TryToLoginLS()
    {
        Dbase args = new Dbase();
        args.Add("account", Account);                            // 账号
        args.Add("channel", Global.Chanel);                            // 渠道
        args.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
        args.Add("OS", SystemInfo.operatingSystem);
        args.Add("DevModel", SystemInfo.deviceModel);
        args.Add("Ver", 160);

        CurState = WAIT_LOGIN_LS_RESULT;

        LogManager.Instance.Debug("start login loginserver...");
        // Request 1000 with a 10000 ms timeout; the reply comes back in ReplyLoginLS.
        NetworkBehaviour.Instance.SendAsyn(CurClient,
                                           1000,
                                           args,
                                           new RpcRequestCallback(ReplyLoginLS),
                                           LoginTimeDelay * 1000);
    }

    void ReplyLoginLS(Dbase response)
    {
        if (CurState != WAIT_LOGIN_LS_RESULT)         // 已经超时了
            return;

        if (LoginResult != PROCESSING)         // 已经超时了
            return;

        // Any non-zero errType ends the request, and the whole response is kept as CurErrResponse
        // for the caller.
        int errType = response.QueryInt("errType");
        if (errType != 0)
        {
            string errDesc = response.QueryString("errDesc");
            EndRequestWhenFail(errType, errDesc, response);
            return;
        }

        // The account name from the server replaces the one given to the constructor and is used
        // for the game-server login.
        Account = response.QueryString("account");          // account可能会做变更，以服务器给的为准
        string ip = response.QueryString("ip");             // 收到消息后，就断开登录服务器，连接游戏服务器
        int port = response.QueryInt("port");
        // The cookie and seed are not stored on the object; the connect closure below captures
        // them and passes them to TryToAuthLogin.
        string logincookie = response.QueryString("logincookie");
        string seed = response.QueryString("seed");
        Ticket = response.QueryString("tkt");

        LogManager.Instance.Debug("disconnect login server");
        // The handler is removed before the login-server client is disposed, so closing that
        // client does not fail the request; the new client gets the handler instead.
        CurClient.OnConectionLost -= _OnConnectionLost;
        CurClient.Dispose();
        CurClient = new RpcClient();
        CurClient.OnConectionLost += _OnConnectionLost;

        CurState = WAIT_CONNECT_GS;

        LogManager.Instance.Debug("start connect game server {0}:{1}", ip, port);
        CurClient.TryToConnect(ip, port,
                               delegate(bool succ, RpcConnection conn, string errDesc)
        {
            if (CurState != WAIT_CONNECT_GS)       // 已经超时了
                return;

            if (LoginResult != PROCESSING)         // 已经超时了
                return;

            if (!succ)
            {
                EndRequestWhenFail(2, "连接GS失败", null);
                return;
            }

            // The receive limit is raised to 16384 before authenticating, because the 1002 reply
            // carries the player data that ReplyLoginGs rebuilds.
            CurClient.SetMaxRecvPktLen(16384);
            TryToAuthLogin(logincookie, seed);
        }
        );
    }

    void TryToAuthLogin(string logincookie, string seed)
    {
        Dbase dbArgs = new Dbase();
        dbArgs.Add("distId", Global.DistId);
        dbArgs.Add("logincookie", logincookie);       // 传回登录服务器给的cookie，供游戏服务器通过认证
        dbArgs.Add("seed", seed);                     // 传回登录服务器给的seed，供游戏服务器通过认证
        dbArgs.Add("account", Account);               // 账号
        dbArgs.Add("channel", Global.Chanel);               // 渠道
        dbArgs.Add("OS", SystemInfo.operatingSystem);
        dbArgs.Add("DevModel", SystemInfo.deviceModel);
        dbArgs.Add("deviceId", SystemInfo.deviceUniqueIdentifier);

        CurState = WAIT_LOGIN_GS_RESULT;

        LogManager.Instance.Debug("start login game server {0}:{1}");
        // Request 1002 with the same 10000 ms timeout; the reply comes back in ReplyLoginGs.
        NetworkBehaviour.Instance.SendAsyn(CurClient,
                                           1002,
                                           dbArgs,
                                           new RpcRequestCallback(ReplyLoginGs),
                                           LoginTimeDelay * 1000);
    }

    void ReplyLoginGs(Dbase response)
    {
        if (CurState != WAIT_LOGIN_GS_RESULT)
            return;

        if (LoginResult != PROCESSING)         // 已经超时了
            return;

        int errType = response.QueryInt("errType");
        if (errType != 0)
        {
            string errDesc = response.QueryString("errDesc");
            EndRequestWhenFail(errType, errDesc, response);
            return;
        }
        long timeZone = response.QueryLong("timeZone");
        // The server's time-zone value is passed on as a string.
        ProjectS.Game.GameTime.Instance.SetServerTime(timeZone.ToString());
        PlayerMgr.Instance.ReBuildPlayerData(response);
        // Guid is read after the player data has been rebuilt; success is signalled only after
        // both steps are done.
        Guid = response.QueryString("guid");
        EndRequestWhenSucc();
    }

    private void _OnConnectionLost()
    {
        EndRequestWhenFail(2, "连接丢失", null);
    }

    /// <summary>
    /// Registered for CMD.Kicked from Start until either End method runs; it only logs.
    /// </summary>
    void OnBeKicked(ushort msgId, Swift.Lib.Dbase args)
    {
        LogManager.Instance.Info("登陆失败");
    }
}
