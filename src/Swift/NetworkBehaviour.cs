/*
 * Keeps a static queue of actions posted from any thread and a list of pending requests, and
 * drains both in Update on the main thread. Post is how timer and network threads reach game code.
 * SendAsyn stamps each request with a deadline from a shared Stopwatch. Whichever of the reply and
 * the deadline reaches Complete first runs the callback, so each callback runs at most once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using Swift.Lib;
using UnityEngine;

namespace Swift
{
    /// <summary>
    /// Hosts the session's coroutines and brings everything the network threads report onto the main
    /// thread, once a frame. A request with no reply in time is answered with errType 1.
    /// </summary>
    public class NetworkBehaviour : MonoBehaviour
    {
        public static NetworkBehaviour Instance;

        private static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        /// <summary>
        /// RpcClient.TryToConnect raises this counter and lowers it in the posted result, so Busy
        /// stays true across a connect.
        /// </summary>
        internal static int Connecting;

        private class Pending
        {
            public RpcRequestCallback callback;
            public long deadline;
            public bool done;
        }

        private readonly List<Pending> pending = new List<Pending>();

        /// <summary>
        /// True while a connect, a request or a delivery is under way.
        /// </summary>
        public static bool Busy
        {
            get { return Connecting > 0 || !mainThread.IsEmpty || (Instance != null && Instance.pending.Count > 0); }
        }

        public static void Post(Action action)
        {
            mainThread.Enqueue(action);
        }

        void Awake()
        {
            // Instance is the last component to wake. Busy treats a null Instance as having no
            // pending requests.
            Instance = this;
        }

        public void SendAsyn(RpcClient client, ushort reqId, Dbase body, RpcRequestCallback callback, long timeoutMs)
        {
            var p = new Pending() { callback = callback, deadline = clock.ElapsedMilliseconds + timeoutMs };
            pending.Add(p);
            // The reply lambda only calls Complete. RpcClient invokes it through Post, so Complete
            // and the pending list are touched only from Update.
            client.Request(reqId, body, response => Complete(p, response));
        }

        private void Complete(Pending p, Dbase response)
        {
            // A reply that comes after the timeout, or a timeout that comes after the reply, stops
            // here.
            if (p.done)
                return;
            p.done = true;
            pending.Remove(p);
            p.callback(response);
        }

        void Update()
        {
            Action action;
            // Actions posted while the queue drains, even by an action, run in the same frame. An
            // exception is logged and the remaining actions still run.
            while (mainThread.TryDequeue(out action))
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    LogManager.Instance.Exception(e);
                }
            }
            long now = clock.ElapsedMilliseconds;
            // Iterating a copy lets Complete remove entries. A request sent at clock 1000 with a
            // 3000 ms timeout is failed on the first frame where the clock passes 4000.
            foreach (var p in pending.ToArray())
            {
                if (!p.done && now > p.deadline)
                {
                    var res = new Dbase();
                    res.Set("errType", 1);
                    res.Set("errDesc", "请求超时");
                    Complete(p, res);
                }
            }
        }
    }
}
