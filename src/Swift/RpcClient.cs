/*
 * Wraps one RpcConnection. TryToConnect opens a socket on a worker task with a time limit, then
 * builds the connection on the main thread. Request numbers each request with a serial and parks
 * its callback in the waiting table. OnPacket sends serial 0 to MessageDispatcher as a push and
 * hands any other serial to its parked callback. OnClosed, reached when the peer closes or from
 * Dispose, answers every parked callback with errType 2 and raises OnConectionLost once.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using Swift.Lib;

namespace Swift
{
    public delegate void RpcRequestCallback(Dbase response);

    /// <summary>
    /// The client side of a server link. Everything it reports (connect result, replies, pushes, a lost
    /// link) reaches the game on the main thread through NetworkBehaviour.
    /// </summary>
    public class RpcClient
    {
        public delegate void ConnectCallback(bool succ, RpcConnection conn, string errDesc);

        /// <summary>
        /// Time allowed for the socket connect before the attempt is reported as failed.
        /// </summary>
        private const int ConnectTimeoutMs = 5000;

        /// <summary>
        /// Raised once when the link ends, whether the peer closed it or Dispose did.
        /// </summary>
        public event Action OnConectionLost;

        private RpcConnection conn;
        private bool disposed;
        private int nextSerial;
        /// <summary>
        /// Parked reply callbacks by request serial, guarded by a lock because OnPacket reads it
        /// before posting.
        /// </summary>
        private readonly Dictionary<int, Action<Dbase>> waiting = new Dictionary<int, Action<Dbase>>();

        public bool IsConnected { get { return conn != null && conn.Connected && !disposed; } }

        public string LastDisposeDesc { get; private set; }

        public void TryToConnect(string host, int port, ConnectCallback callback)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Raised before the task starts and lowered in the posted result, so
            // NetworkBehaviour.Busy stays true until the callback has run.
            NetworkBehaviour.Connecting++;
            Task.Run(async () =>
            {
                string err = null;
                try
                {
                    Task t = socket.ConnectAsync(host, port);
                    // WhenAny returns the delay task if the connect is still unfinished after 5000
                    // ms. Otherwise awaiting t rethrows any connect failure into the catch.
                    if (await Task.WhenAny(t, Task.Delay(ConnectTimeoutMs)) != t)
                        err = "connect timeout";
                    else
                        await t;
                }
                catch (Exception e)
                {
                    err = e.Message;
                }
                NetworkBehaviour.Post(() =>
                {
                    NetworkBehaviour.Connecting--;
                    // A client disposed while connecting closes the socket and reports failure
                    // with "disposed" instead of building a connection.
                    if (err == null && !disposed)
                    {
                        conn = new RpcConnection(socket);
                        conn.onPacket = OnPacket;
                        // The close report is posted, so OnClosed runs on the main thread.
                        conn.onClosed = reason => NetworkBehaviour.Post(() => OnClosed(reason));
                        conn.StartReceive();
                        callback(true, conn, null);
                    }
                    else
                    {
                        socket.Close();
                        callback(false, null, err ?? "disposed");
                    }
                });
            });
        }

        public void SetMaxRecvPktLen(int len)
        {
            if (conn != null)
                conn.MaxRecvPktLen = len;
        }

        public void SendMessage(int flag, ushort msgId, Dbase body)
        {
            // Serial 0 marks a message that expects no reply. With no link, nothing is sent.
            if (IsConnected)
                conn.Send(msgId, 0, body);
        }

        /// <summary>
        /// Sends a request whose reply goes to onReply; a link that ends first gives errType 2.
        /// </summary>
        public void Request(ushort msgId, Dbase body, Action<Dbase> onReply)
        {
            int serial;
            lock (waiting)
            {
                // Serials start at 1, leaving 0 for pushes. The callback is parked before sending,
                // so even an immediate reply finds it.
                serial = ++nextSerial;
                waiting[serial] = onReply;
            }
            // With no link, or when Send returns false, FailWaiting is posted. It answers every
            // callback then parked with errType 2 and the text "not connected".
            if (!IsConnected || !conn.Send(msgId, serial, body))
                NetworkBehaviour.Post(() => FailWaiting("not connected"));
        }

        public void Dispose(string desc = null)
        {
            if (disposed)
                return;
            // Setting disposed first makes any second Dispose return at once and makes IsConnected
            // false.
            disposed = true;
            LastDisposeDesc = desc;
            if (conn != null)
                conn.Close(desc);
            // OnClosed is posted even though closing the connection may report a close too.
            // lostRaised keeps OnConectionLost to a single raise.
            NetworkBehaviour.Post(() => OnClosed(desc));
        }

        private void OnPacket(ushort msgId, int serial, Dbase body)
        {
            if (serial == 0)
            {
                // A serial of 0 is a push, dispatched by message id on the main thread.
                NetworkBehaviour.Post(() => MessageDispatcher.CallHook(msgId, body));
                return;
            }
            Action<Dbase> cb;
            lock (waiting)
            {
                // A reply whose serial is no longer parked, for example after FailWaiting cleared
                // the table, is dropped.
                if (!waiting.TryGetValue(serial, out cb))
                    return;
                waiting.Remove(serial);
            }
            NetworkBehaviour.Post(() => cb(body));
        }

        private bool lostRaised;

        private void OnClosed(string reason)
        {
            // Marking disposed here also covers a close by the peer, so IsConnected turns false
            // and later Requests fail at once.
            disposed = true;
            FailWaiting(reason);
            if (lostRaised)
                return;
            lostRaised = true;
            if (OnConectionLost != null)
                OnConectionLost();
        }

        private void FailWaiting(string reason)
        {
            List<Action<Dbase>> lst;
            lock (waiting)
            {
                // Callbacks are copied and the table cleared under the lock, then called outside
                // it. A callback that issues a new Request therefore does not have it failed by
                // this pass.
                lst = new List<Action<Dbase>>(waiting.Values);
                waiting.Clear();
            }
            foreach (var cb in lst)
            {
                var res = new Dbase();
                res.Set("errType", 2);
                // A null reason falls back to the default errDesc text.
                res.Set("errDesc", reason ?? "网络异常断开");
                cb(res);
            }
        }
    }
}
