/*
 * Reads the login settings once, in the static constructor, from key=value lines of the Settings
 * text asset. It also runs one-shot timers whose callbacks are posted to NetworkBehaviour's
 * main-thread queue. SetRealTimer and DeleteRealTimer share the timers table under a lock, and
 * whichever first removes an id decides the outcome, so a deleted timer's callback does not run.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Swift
{
    /// <summary>
    /// Settings the code reads, from Resources/Settings.txt (key=value lines), and real-time timers
    /// whose callbacks run on the main thread.
    /// </summary>
    public static class Global
    {
        public static string LoginIp;
        public static int LoginPort;
        public static string Chanel;
        public static int DistId;

        private static int lastTimerId;
        private static readonly Dictionary<int, Timer> timers = new Dictionary<int, Timer>();

        static Global()
        {
            var settings = new Dictionary<string, string>();
            foreach (var line in Resources.Load<TextAsset>("Settings").text.Split('\n'))
            {
                // A line with no '=', or one that starts with it, is skipped. For "a = b" the key
                // is "a" and the value "b", and Trim also drops a trailing '\r'. A later line with
                // the same key overwrites an earlier one.
                int eq = line.IndexOf('=');
                if (eq > 0)
                    settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            // Each of the four keys must be present, since the indexer throws on a missing one. A
            // LoginPort or DistId that is not a number makes int.Parse throw, and either error
            // fails the type initializer.
            LoginIp = settings["LoginIp"];
            LoginPort = int.Parse(settings["LoginPort"]);
            Chanel = settings["Chanel"];
            DistId = int.Parse(settings["DistId"]);
        }

        public static int SetRealTimer(string name, int delayMs, TimerCallback callback, object state)
        {
            // Ids start at 1, so 0 can mean no timer, which is what DeleteRealTimer writes back.
            int id = ++lastTimerId;
            lock (timers)
            {
                // The Timer fires once after delayMs (period Infinite) and only posts. The lookup
                // and the callback run later in NetworkBehaviour.Update.
                timers[id] = new Timer(s => NetworkBehaviour.Post(() =>
                {
                    bool alive;
                    // Removing the id is the claim to run. If DeleteRealTimer removed it first,
                    // Remove returns false and the callback is skipped.
                    lock (timers)
                        alive = timers.Remove(id);
                    if (alive)
                        callback(state);
                }), null, delayMs, Timeout.Infinite);
            }
            return id;
        }

        public static void DeleteRealTimer(ref int id)
        {
            Timer t;
            lock (timers)
            {
                if (timers.TryGetValue(id, out t))
                {
                    timers.Remove(id);
                    t.Dispose();
                }
            }
            // The caller's variable is zeroed whether or not the timer still existed.
            id = 0;
        }
    }
}
