/*
 * Restores a game session after a drop, using the stored account, ticket, guid and login-server
 * address. Start arms a 10-second real-time timer and connects to the login server, and
 * TryToReconnectLS sends request 1001 with the ticket. ReplyReconnectLS moves to a new client on
 * the returned game server, where TryToAuthReconnect sends request 1003. A successful 1003 reply
 * only moves to WAIT_SYNC_DATA_SUCCESS; the request succeeds when message 1009 arrives and
 * OnSyncDataSuccess passes its payload to the callback. Every step checks CurState and
 * LoginResult, so replies after a timeout or failure are ignored; on success
 * GameSession.TryToConnect takes over CurClient.
 */
namespace MileTro
{
    using UnityEngine;
    using Swift;
    using Swift.Lib;
    public class AsynReLoginRequest
    {
        /// <summary>
        /// args is null on failure and holds the 1009 message payload on success.
        /// </summary>
        public delegate void EndAsynReLoginRequest(AsynReLoginRequest request, Dbase args);

        /// <summary>
        /// One timer covers the whole relogin, from Start until either End method deletes it.
        /// </summary>
        private int reLoginTimerId;
        /// <summary>
        /// In seconds: it gives the 10000 ms overall timer and the 1003 timeout, while request 1001
        /// uses its own 4000 ms.
        /// </summary>
        private const int ReLoginTimeDelay = 10;

        /// <summary>
        /// LoginResult stays at its default 0 until Start sets it to PROCESSING.
        /// </summary>
        public const int PROCESSING = 1;

        public const int FAILED = 2;

        public const int SUCCESSFULLY = 3;

        public const int WAIT_STARTUP = 0;

        public const int WAIT_CONNECT_LS = 1;

        public const int WAIT_LOGIN_LS_RESULT = 2;

        public const int WAIT_CONNECT_GS = 3;

        public const int WAIT_LOGIN_GS_RESULT = 4;

        public const int WAIT_SYNC_DATA_SUCCESS = 5;

        /// <summary>
        /// 正在登录的账号，如果服务器返回别名则会改变
        /// </summary>
        public string Account { get; private set; }

        /// <summary>
        /// 登录服务器的ip
        /// </summary>
        public string LSIp { get; private set; }

        /// <summary>
        /// 登录服务器的端口
        /// </summary>
        public int LSPort { get; private set; }

        /// <summary>
        /// 登录服务器给的票据
        /// </summary>
        public string Ticket { get; private set; }

        /// <summary>
        /// 服务器给的角色唯一，选取角色后会得到
        /// </summary>
        public string Guid { get; private set; }

        /// <summary>
        /// 登录结果
        /// </summary>
        public int LoginResult { get; private set; }

        /// <summary>
        /// 错误类型
        /// </summary>
        public int CurErrType { get; private set; }

        /// <summary>
        /// 错误信息 
        /// </summary>
        public string CurErrDesc { get; private set; }

        /// <summary>
        /// 当前状态
        /// </summary>
        public int CurState { get; private set; }

        /// <summary>
        /// Set before Start: "custody" is sent to the login server only when true, but to the game
        /// server every time.
        /// </summary>
        public bool Custody { get; set; }
        public RpcClient CurClient { get; private set; }

        private EndAsynReLoginRequest Callback { get; set; }

        public AsynReLoginRequest(string account,
                                  string ticket,
                                  string lsIp,
                                  int lsPort,
                                  string guid,
                                  EndAsynReLoginRequest callback)
        {
            CurState = WAIT_STARTUP;
            Account = account;
            LSIp = lsIp;
            LSPort = lsPort;
            Ticket = ticket;
            Guid = guid;
            Callback = callback;

            // The 1009 handler is registered at construction, before Start, and removed only in
            // the two End methods.
            MessageDispatcher.RegisterCallback(1009, new MessageDispatcher.MessageExecutor(this.OnSyncDataSuccess));
        }

        private void EndRequestWhenFail(int errType, string errDesc)
        {
            MessageDispatcher.UnregisterCallback(1009, new MessageDispatcher.MessageExecutor(this.OnSyncDataSuccess));

            // Deleting the timer stops it from reporting a timeout after the request has already
            // ended.
            Global.DeleteRealTimer(ref reLoginTimerId);
            // The client is disposed but CurClient keeps the reference; on failure GameSession
            // does not take it over.
            CurClient.OnConectionLost -= _OnConnectionLost;
            CurClient.Dispose();
            LoginResult = FAILED;
            CurErrType = errType;
            CurErrDesc = errDesc;
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("重连失败," + errDesc);
            LogManager.Instance.Info("重连失败,{0}", errDesc);

            if (Callback != null)
            {
                Callback(this, null);
            }
        }

        private void EndRequestWhenSucc(Dbase args)
        {
            MessageDispatcher.UnregisterCallback(1009, this.OnSyncDataSuccess);

            // On success the client stays open, and only this object's lost-connection handler is
            // removed.
            Global.DeleteRealTimer(ref reLoginTimerId);
            CurClient.OnConectionLost -= _OnConnectionLost;
            LoginResult = SUCCESSFULLY;
            CurErrType = 0;
            CurErrDesc = string.Empty;
            if (Callback != null)
            {
                Callback(this, args);
            }
        }

        public void Start()
        {
            // A second call to Start does nothing once the state has left WAIT_STARTUP.
            if (CurState != WAIT_STARTUP)
                return;

            reLoginTimerId = Global.SetRealTimer("ReloginTimer",
                                                 ReLoginTimeDelay * 1000,
                                                 delegate(System.Object state)
            {
                // A timeout fails with errType 1, which GameSession treats like a network error
                // and retries.
                if (LoginResult == PROCESSING)
                    EndRequestWhenFail(1, "重连超时");
            },
            null);
            CurClient = new RpcClient();
            CurClient.OnConectionLost += _OnConnectionLost;

            CurState = WAIT_CONNECT_LS;
            // Set after the timer is armed and before the connect, so the connect callback's guard
            // passes.
            LoginResult = PROCESSING;

            LogManager.Instance.Debug("start reconnect login server {0}:{1}", LSIp, LSPort);
            CurClient.TryToConnect(LSIp, LSPort,
                               delegate(bool succ, RpcConnection conn, string errDesc)
            {
                if (CurState != WAIT_CONNECT_LS)       // 已经超时了
                    return;

                if (LoginResult != PROCESSING)         // 已经超时了
                    return;

                if (!succ)
                {
                    EndRequestWhenFail(2, "无法连接到服务器，请检查网络状况");
                    return;
                }

                TryToReconnectLS();
            }
            );
        }

        void TryToReconnectLS()
        {
            Dbase args = new Dbase();
            args.Add("account", Account);                           // 账号
            args.Add("channel", "test");                            // 渠道
            args.Add("tkt", Ticket);                                // 票据
            args.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
            if (Custody)
            {
                args.Add("custody", true);
            }

            CurState = WAIT_LOGIN_LS_RESULT;

            LogManager.Instance.Debug("start relogin login server");
            // Request 1001 sends the stored ticket with a 4000 ms timeout; the reply comes back in
            // ReplyReconnectLS.
            NetworkBehaviour.Instance.SendAsyn(CurClient,
                                               1001,
                                               args,
                                               new RpcRequestCallback(ReplyReconnectLS),
                                               4000);
        }

        void ReplyReconnectLS(Dbase response)
        {
            if (CurState != WAIT_LOGIN_LS_RESULT)
                return;

            if (LoginResult != PROCESSING)
                return;

            int errType = response.QueryInt("errType");
            if (errType != 0)
            {
                string errDesc = response.QueryString("errDesc");
                EndRequestWhenFail(errType, errDesc);
                return;
            }

            Account = response.QueryString("account");          // account可能会做变更，以服务器给的为准
            string ip = response.QueryString("ip");             // 收到消息后，就断开登录服务器，连接游戏服务器
            int port = response.QueryInt("port");
            string logincookie = response.QueryString("logincookie");
            string seed = response.QueryString("seed");
            // The ticket is replaced by the server's value, which GameSession saves back into the
            // login data on success.
            Ticket = response.QueryString("tkt");

            LogManager.Instance.Debug("disconnect login server");
            // The handler is removed before the login-server client is disposed, so closing it
            // does not fail the relogin.
            CurClient.OnConectionLost -= _OnConnectionLost;
            CurClient.Dispose();
            CurClient = new RpcClient();
            CurClient.OnConectionLost += _OnConnectionLost;

            CurState = WAIT_CONNECT_GS;

            LogManager.Instance.Debug("start reconnect game server {0}:{1}", ip, port);
            CurClient.TryToConnect(ip, port,
                                   delegate(bool succ, RpcConnection conn, string errDesc)
            {
                if (CurState != WAIT_CONNECT_GS)       // 已经超时了
                    return;

                if (LoginResult != PROCESSING)         // 已经超时了
                    return;

                if (!succ)
                {
                    EndRequestWhenFail(2, "无法连接到服务器，请检查网络状况");
                    return;
                }

                // The receive limit is raised before the 1003 reply, which carries the player data
                // rebuilt below.
                CurClient.SetMaxRecvPktLen(16384);
                TryToAuthReconnect(logincookie, seed);
            }
            );
        }

        void TryToAuthReconnect(string logincookie, string seed)
        {
            Dbase dbArgs = new Dbase();
            dbArgs.Add("distId", Global.DistId);
            dbArgs.Add("logincookie", logincookie);       // 传回登录服务器给的cookie，供游戏服务器通过认证
            dbArgs.Add("seed", seed);                     // 传回登录服务器给的seed，供游戏服务器通过认证
            dbArgs.Add("account", Account);               // 账号
            dbArgs.Add("guid", Guid);
            dbArgs.Add("channel", "test");               // 渠道
            dbArgs.Add("OS", SystemInfo.operatingSystem);
            dbArgs.Add("DevModel", SystemInfo.deviceModel);
            dbArgs.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
            dbArgs.Add("custody", Custody);

            CurState = WAIT_LOGIN_GS_RESULT;

            LogManager.Instance.Debug("start relogin game server");
            // Request 1003 with a 10000 ms timeout; the reply comes back in ReplyReconnectGs.
            NetworkBehaviour.Instance.SendAsyn(CurClient,
                                               1003,
                                               dbArgs,
                                               new RpcRequestCallback(ReplyReconnectGs),
                                               ReLoginTimeDelay * 1000);
        }

        void ReplyReconnectGs(Dbase response)
        {
            if (CurState != WAIT_LOGIN_GS_RESULT)       // 已经超时了
                return;

            if (LoginResult != PROCESSING)         // 已经超时了
                return;

            int errType = response.QueryInt("errType");
            if (errType != 0)
            {
                string errDesc = response.QueryString("errDesc");
                EndRequestWhenFail(errType, errDesc);
                return;
            }

            // Server time is set from both "serTime" and "timeZone" before the player data is
            // rebuilt.
            CommonLayer.SetServerTimeInfo(response.QueryLong("serTime"), response.QueryLong("timeZone"));
            PlayerMgr.Instance.ReBuildPlayerData(response);
            Guid = response.QueryString("guid");

            // Success waits for message 1009; if it does not come, the overall timer ends the
            // request as a timeout.
            CurState = WAIT_SYNC_DATA_SUCCESS;
        }

        private void _OnConnectionLost()
        {
            EndRequestWhenFail(2, "网络异常断开，请检查网络状况");
        }

        private void OnSyncDataSuccess(ushort msgId, Dbase args)
        {
            // A 1009 that arrives before the 1003 reply has been handled, or after the request has
            // ended, is ignored.
            if (CurState != WAIT_SYNC_DATA_SUCCESS)
                return;

            if (LoginResult != PROCESSING)
                return;

            EndRequestWhenSucc(args);
        }
    }
}
