// Stand-in of the Unity engine: the player loop. Runs frames in real time and, between frames, the player's console
// commands (show, click, down, up, type, drag, wait, open, quit). The same calls are public for the tests.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>Exceptions from messages, coroutines and listeners, Debug.LogError, and command errors.</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>While any returns true, Settle keeps running frames (up to 15 s).</summary>
        public static readonly List<Func<bool>> BusyChecks = new List<Func<bool>>();
        /// <summary>How `open` shows a layout; the host sets it.</summary>
        public static Action<string> Opener;

        internal static volatile bool quit;
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrame;

        /// <summary>Reads commands on a thread and executes them between frames; ends at end of input or quit.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            bool ended = false;
            Thread reader = new Thread(() =>
            {
                for (string line; (line = input.ReadLine()) != null;) lines.Enqueue(line);
                Volatile.Write(ref ended, true);
            }) { IsBackground = true };
            quit = false;
            reader.Start();
            Settle();
            while (!quit)
            {
                if (lines.TryDequeue(out string line))
                {
                    if (line.Trim().Length == 0 || line.TrimStart()[0] == '#') continue;
                    output.WriteLine("> " + line.Trim());
                    output.Write(Execute(line));
                    output.Flush();
                }
                else if (Volatile.Read(ref ended) && lines.IsEmpty) break;
                else Frame();
            }
        }

        /// <summary>One command, then settle; returns what it printed.</summary>
        public static string Execute(string line)
        {
            string[] parts = line.Trim().Split(' ', 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            string[] args = rest.Split(' ', 2);
            string second = args.Length > 1 ? args[1].Trim() : "";
            switch (parts[0])
            {
                case "show": return Show();
                case "click": return Click(rest);
                case "down": return Down(rest);
                case "up": return Up(rest);
                case "type": return Type(args[0], second.Length >= 2 && second[0] == '"' && second[^1] == '"' ? second[1..^1] : second);
                case "drag": return Drag(args[0], second);
                case "wait": return float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float s) ? Wait(s) : Fail("wait needs seconds");
                case "open": return Open(rest);
                case "quit": quit = true; return "";
                default: return Fail("unknown command: " + line.Trim());
            }
        }

        /// <summary>Every active object with something to show, one line each, path from its root.</summary>
        public static string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach ((GameObject go, string path) in Paths())
            {
                string shown = Describe(go);
                if (shown.Length > 0) sb.Append(path).Append(shown).Append('\n');
            }
            Settle();
            return sb.ToString();
        }

        private static string Describe(GameObject go)
        {
            StringBuilder sb = new StringBuilder();
            foreach (Component c in go.components)
            {
                if (c is Text t) sb.Append(" \"").Append(t.text.Replace("\n", "\\n")).Append('"');
                else if (c is InputField f) sb.Append(" [InputField \"").Append(f.text.Replace("\n", "\\n")).Append("\"]");
                else if (c is Toggle tg) sb.Append(tg.isOn ? " [Toggle on]" : " [Toggle off]");
                else if (c is Slider sl) sb.Append(" [Slider ").Append(sl.value.ToString("0.##", CultureInfo.InvariantCulture)).Append(']');
                else if (c is Button b) sb.Append(b.interactable ? " [Button]" : " [Button disabled]");
                else if (c is Image i && i.sprite != null) sb.Append(" [Image ").Append(i.sprite.name).Append(']');
                else if (c is Canvas) sb.Append(" [Canvas]");
            }
            return sb.ToString();
        }

        /// <summary>Active objects with their paths; those destroyed at the frame's end are gone already for the player.</summary>
        private static IEnumerable<(GameObject, string)> Paths()
        {
            return Scene.roots.ToArray().SelectMany(r => Paths(r, r.name));
        }

        private static IEnumerable<(GameObject, string)> Paths(Transform t, string path)
        {
            if (!t.go.activeSelf || Scene.doomed.Contains(t.go)) return Enumerable.Empty<(GameObject, string)>();
            return new[] { (t.go, path) }.Concat(t.children.ToArray().SelectMany(c => Paths(c, path + "/" + c.name)));
        }

        /// <summary>The one active object whose path is PATH or ends with "/PATH"; else an error. "PATH#N" picks the N-th
        /// of several such objects, in the order `show` lists them (list items share their template's name).</summary>
        private static GameObject Find(string path, out string error)
        {
            int hash = path.LastIndexOf('#'), n = 0;
            if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n)) path = path.Substring(0, hash);
            List<(GameObject go, string path)> hits = Paths().Where(p => p.Item2 == path || p.Item2.EndsWith("/" + path)).ToList();
            if (n > 0) hits = hits.Count >= n ? hits.GetRange(n - 1, 1) : new List<(GameObject, string)>();
            error = hits.Count == 1 ? "" : Fail(hits.Count == 0 ? "no active object " + path + (n > 0 ? "#" + n : "")
                : path + " is ambiguous: " + string.Join(", ", hits.Select(h => h.path)) + " (add #N to pick one)");
            return hits.Count == 1 ? hits[0].go : null;
        }

        private static string Fail(string message)
        {
            lock (Errors) Errors.Add(message);
            return "error: " + message + "\n";
        }

        /// <summary>Pointer down, up and click on PATH, each to the first handler up the hierarchy.</summary>
        public static string Click(string path) { return Pointer(path, true, true, true); }
        public static string Down(string path) { return Pointer(path, true, false, false); }
        public static string Up(string path) { return Pointer(path, false, true, false); }

        private static string Pointer(string path, bool down, bool up, bool click)
        {
            GameObject go = Find(path, out string error);
            if (go != null)
            {
                PointerEventData e = new PointerEventData { pointerEnter = go, pointerPress = go };
                if (down) Send<IPointerDownHandler>(Handler<IPointerDownHandler>(go), h => h.OnPointerDown(e));
                if (up) Send<IPointerUpHandler>(Handler<IPointerUpHandler>(go), h => h.OnPointerUp(e));
                if (click) Send<IPointerClickHandler>(Handler<IPointerClickHandler>(go), h => h.OnPointerClick(e));
            }
            Settle();
            return error;
        }

        /// <summary>Begin-drag and drag on the first drag handler up from PATH, drop up from TARGET, end-drag on the source.</summary>
        public static string Drag(string path, string target)
        {
            GameObject from = Find(path, out string error), to = from != null ? Find(target, out error) : null;
            GameObject dragged = from != null ? Handler<IDragHandler>(from) ?? Handler<IBeginDragHandler>(from) : null;
            if (to != null && dragged == null) error = Fail("nothing to drag at " + path);
            else if (to != null)
            {
                PointerEventData e = new PointerEventData { pointerEnter = from, pointerPress = from, pointerDrag = dragged };
                Send<IBeginDragHandler>(dragged, h => h.OnBeginDrag(e));
                Send<IDragHandler>(dragged, h => h.OnDrag(e));
                e.pointerEnter = to;
                Send<IDropHandler>(Handler<IDropHandler>(to), h => h.OnDrop(e));
                Send<IEndDragHandler>(dragged, h => h.OnEndDrag(e));
            }
            Settle();
            return error;
        }

        private static GameObject Handler<T>(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.go.components.Any(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled))) return t.go;
            return null;
        }

        private static void Send<T>(GameObject go, Action<T> call)
        {
            if (go == null) return;
            foreach (Component c in go.components.ToArray())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) Guard(() => call(h));
        }

        private static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Sets the InputField's text and fires onValueChanged, then onEndEdit; a disabled field ignores it.</summary>
        public static string Type(string path, string text)
        {
            GameObject go = Find(path, out string error);
            InputField field = go?.GetComponent<InputField>();
            if (go != null && field == null) error = Fail("no InputField at " + path);
            else if (field != null && !field.Usable) error = path + " ignores typing (disabled)\n";
            else if (field != null)
            {
                field.m_Text = text;
                Guard(() => field.onValueChanged.Invoke(text));
                Guard(() => field.onEndEdit.Invoke(text));
            }
            Settle();
            return error;
        }

        /// <summary>Runs frames for that many seconds of game time.</summary>
        public static string Wait(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end && !quit) Frame();
            Settle();
            return "";
        }

        /// <summary>Shows Prefabs/LAYOUT through Opener (Play: as the game's code shows a screen).</summary>
        public static string Open(string layout)
        {
            string error = Resources.Load<GameObject>("Prefabs/" + layout) == null ? Fail("no layout " + layout) : "";
            if (error == "") Opener(layout);
            Settle();
            return error;
        }

        /// <summary>One frame: Start, Update, coroutines, end-of-frame coroutines, then the queued destructions.</summary>
        public static void Frame()
        {
            double wait = lastFrame + 1 / 60.0 - clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)Math.Min(now - lastFrame, 1 / 3.0);
            lastFrame = now;
            Time.time += Time.deltaTime;
            Time.frameCount++;
            MonoBehaviour[] live = Scene.live.ToArray();
            foreach (MonoBehaviour b in live)
            {
                if (b.on && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Scene.Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in live) if (b.on && b.started && !b.destroyed) Scene.Send(b, "Update");
            Coroutines.Tick(false);
            Coroutines.Tick(true);
            Scene.Flush();
        }

        /// <summary>Runs a few frames, then more while any BusyChecks entry is true (up to 15 s).</summary>
        public static void Settle()
        {
            // Settled once no busy check has said busy for three frames in a row, so a dialog shown by the last
            // reply has run its Start (and whatever that sends has come back).
            int idle = 0;
            RunUntil(() => (idle = BusyChecks.ToArray().Any(Busy) ? 0 : idle + 1) > 3, 15);
        }

        private static bool Busy(Func<bool> check)
        {
            try { return check(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
        }

        /// <summary>Runs frames until cond is true (returns true) or the timeout in real seconds passes (false).</summary>
        public static bool RunUntil(Func<bool> cond, float timeoutSeconds)
        {
            double end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (!cond())
            {
                if (clock.Elapsed.TotalSeconds >= end || quit) return false;
                Frame();
            }
            return true;
        }

        /// <summary>Destroys every scene object (OnDisable/OnDestroy run); clears coroutines, Errors and BusyChecks.</summary>
        public static void Reset()
        {
            foreach (Transform root in Scene.roots.ToArray()) Scene.DestroyNow(root.go);
            Scene.Flush();
            Coroutines.running.Clear();
            lock (Errors) Errors.Clear();
            BusyChecks.Clear();
            Opener = null;
            quit = false;
        }
    }
}
