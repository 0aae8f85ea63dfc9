// Stand-in of the game's login server and game server. It keeps each account's player in memory
// and answers each request by the rule its name and the tables imply; replies carry the changes to
// the player in "extraResponse", as the client's ExtraResponseMgr expects them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using DraroTia;
using Swift;
using Swift.Lib;

namespace GameServer
{
    /// <summary>
    /// Marks a method that answers a game server request: Dbase Name(Account a, Dbase args).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RequestAttribute : Attribute
    {
        public readonly ushort Id;
        public RequestAttribute(ushort id) { Id = id; }
    }

    /// <summary>
    /// A request the rules refuse: the reply carries errType 4 and this message.
    /// </summary>
    public class Refusal : Exception
    {
        public Refusal(string msg) : base(msg) { }
    }

    public class Account
    {
        public string Name;
        public string Guid;
        public string Ticket;
        public string LoginCookie;
        public string Seed;
        public PlayerData Player;
        public RpcConnection Link;
        public long NextDailyReset;
        public int LastCookie = -1;
        public Dbase LastReply;
        public Dbase GrownAway;
    }

    public partial class StandInServer
    {
        private TcpListener loginListener, gameListener;
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private readonly Dictionary<ushort, MethodInfo> handlers = new Dictionary<ushort, MethodInfo>();
        private readonly Dictionary<RpcConnection, Account> links = new Dictionary<RpcConnection, Account>();
        private readonly object gate = new object();

        public int LoginPort { get; private set; }
        public int GamePort { get; private set; }

        public static int Setting(string key)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Settings.txt");
            foreach (var line in File.ReadAllLines(path))
                if (line.StartsWith(key + "="))
                    return int.Parse(line.Substring(key.Length + 1));
            throw new KeyNotFoundException(key);
        }

        public StandInServer()
        {
            foreach (var m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var attr = m.GetCustomAttribute<RequestAttribute>();
                if (attr != null)
                    handlers[attr.Id] = m;
            }
        }

        public void Start(int loginPort, int gamePort)
        {
            loginListener = Listen(loginPort, true);
            gameListener = Listen(gamePort, false);
            LoginPort = ((IPEndPoint)loginListener.LocalEndpoint).Port;
            GamePort = ((IPEndPoint)gameListener.LocalEndpoint).Port;
            StartNeiliClock();
        }

        public void Stop()
        {
            loginListener.Stop();
            gameListener.Stop();
            neiliClock.Dispose();
            DropLinks();
        }

        /// <summary>
        /// Ends every client link, as a server restart or a network cut would.
        /// </summary>
        public void DropLinks()
        {
            List<RpcConnection> lst;
            lock (gate)
                lst = new List<RpcConnection>(links.Keys);
            foreach (var link in lst)
                link.Close("server dropped the link");
        }

        public Account FindAccount(string name)
        {
            lock (gate)
            {
                Account a;
                accounts.TryGetValue(name, out a);
                return a;
            }
        }

        /// <summary>
        /// The account's client is connected: its last link has not closed.
        /// </summary>
        private bool Online(Account a)
        {
            return a.Link != null && links.ContainsKey(a.Link);
        }

        /// <summary>
        /// Changes a player on the server's own initiative and pushes the change to its client.
        /// </summary>
        public void Push(string account, Action<PlayerData> change)
        {
            lock (gate)
            {
                Account a = accounts[account];
                change(a.Player);
                var push = new Dbase();
                push["extraResponse"] = TakeChanges(a.Player);
                if (a.Link != null)
                    a.Link.Send((ushort)CMD.SyncData, 0, push);
            }
        }

        private TcpListener Listen(int port, bool isLogin)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            var t = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var link = new RpcConnection(listener.AcceptSocket()) { MaxRecvPktLen = 65536 };
                        link.onPacket = (id, serial, body) => OnPacket(link, isLogin, id, serial, body);
                        link.onClosed = reason => { lock (gate) links.Remove(link); };
                        lock (gate)
                            links[link] = null;
                        link.StartReceive();
                    }
                }
                catch (Exception)
                {
                    // the listener was stopped
                }
            });
            t.IsBackground = true;
            t.Start();
            return listener;
        }

        private void OnPacket(RpcConnection link, bool isLogin, ushort id, int serial, Dbase body)
        {
            Dbase reply;
            var after = new List<Action>();
            lock (gate)
            {
                try
                {
                    reply = isLogin ? LoginServer(id, body) : GameServer(link, id, body, after);
                }
                catch (Refusal r)
                {
                    reply = Error(4, r.Message);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    reply = Error(5, e.Message);
                }
                if (serial != 0)
                    link.Send(id, serial, reply);
                foreach (var action in after)
                    action();
            }
        }

        private static Dbase Error(int errType, string desc)
        {
            var res = new Dbase();
            res["errType"] = errType;
            res["errDesc"] = desc;
            return res;
        }

        private Dbase GameServer(RpcConnection link, ushort id, Dbase body, List<Action> after)
        {
            if (id == 1002 || id == 1003)
                return Auth(link, id, body, after);
            Account a;
            links.TryGetValue(link, out a);
            if (a == null)
                return Error(5, "未登录");
            int cookie = body.QueryInt("_p1");
            if (body.ContainsKey("_p1") && cookie == a.LastCookie && a.LastReply != null)
                return a.LastReply;
            DailyReset(a);
            TimedRefresh(a.Player);
            MethodInfo handler;
            if (!handlers.TryGetValue(id, out handler))
                return Error(5, "未知请求" + id);
            Dbase reply;
            try
            {
                reply = (Dbase)handler.Invoke(this, new object[] { a, body.QueryDbase("args") ?? new Dbase() }) ?? new Dbase();
                UpdateExpects(a.Player);
            }
            catch (TargetInvocationException e) when (e.InnerException is Refusal)
            {
                reply = Error(4, e.InnerException.Message);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                reply = Error(5, e.InnerException.Message);
            }
            Dbase[] changes = TakeChanges(a.Player);
            if (changes.Length > 0)
                reply["extraResponse"] = changes;
            if (body.ContainsKey("_p1"))
            {
                a.LastCookie = cookie;
                a.LastReply = reply;
            }
            return reply;
        }

        /// <summary>
        /// The changes to a player since the last call, in the form PlayerData.Apply takes them.
        /// </summary>
        public static Dbase[] TakeChanges(PlayerData player)
        {
            var changes = new List<Dbase>();
            foreach (var obj in player.DirtyObjects)
            {
                var change = new Dbase("t", KindOf(obj));
                var entity = obj as Entity;
                if (obj.Removed)
                {
                    change["token"] = entity.Token;
                    change["type"] = entity.Data.QueryInt("type");
                    change["del"] = true;
                }
                else
                {
                    var fields = new Dbase();
                    foreach (var kv in obj.Dirty)
                        fields[kv.Key] = obj.Data[kv.Key];
                    if (entity != null)
                    {
                        fields["token"] = entity.Token;
                        if (entity is ShopData)
                            fields["type"] = entity.Data.QueryInt("type");
                    }
                    change["d"] = fields;
                }
                obj.Dirty = null;
                changes.Add(change);
            }
            player.DirtyObjects.Clear();
            return changes.ToArray();
        }

        private static string KindOf(IDirtyObject obj)
        {
            return obj is PlayerProfile ? "profile" : obj is GrowProfile ? "grow" : obj is Hero ? "hero"
                : obj is Stuff ? "stuff" : obj is Skill ? "skill" : "shop";
        }
    }
}
