// Stand-in of the Unity engine: coroutines and the yield instructions the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    /// <summary>Waits the given seconds of game time (Time.time).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object wait;
        internal float until;
        internal int frame;
    }

    /// <summary>
    /// Runs started coroutines to their first yield at once, then steps them after Update: yield null/0/anything
    /// else resumes next frame, WaitForSeconds after that much game time, WaitForEndOfFrame at the frame's end,
    /// a Coroutine or IEnumerator when that one is done.
    /// </summary>
    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.go.activeH)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Step(c);
            return c;
        }

        private static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || c.done)
            {
                Finish(c);
                return;
            }
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
            else if (c.wait is IEnumerator nested) c.wait = Start(c.owner, nested);
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.wait is Coroutine nested) return nested.done;
            if (c.wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (c.wait is WaitForSeconds) return Time.time >= c.until;
            return Time.frameCount > c.frame;
        }

        internal static void Tick(bool endOfFrame)
        {
            foreach (Coroutine c in running.ToArray()) if (!c.done && Ready(c, endOfFrame)) Step(c);
        }

        internal static void Finish(Coroutine c)
        {
            if (c == null) return;
            c.done = true;
            running.Remove(c);
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            Finish(running.Find(c => ReferenceEquals(c.owner, owner) && c.routine == routine));
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in running.ToArray()) if (ReferenceEquals(c.owner, owner)) Finish(c);
        }
    }
}
