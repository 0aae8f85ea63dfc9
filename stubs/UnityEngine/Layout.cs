// Stand-in of the Unity engine: reads a layout file (what a Unity prefab held) into a prefab asset.
// One object a line, two spaces of indent a level: "Name: Comp Comp"; one level under an object,
// "Comp.member = value" sets a member of one of its components ("GameObject.active/tag" of the object).
// Values: paths inside the layout ("." is the root) for object members, several for arrays/List<>;
// numbers, true/false, enum names, strings (bare or "quoted" with \n \" \\), sprite paths, vectors/colors as numbers;
// a UnityEvent takes a persistent call "PATH Component.Method ARG..." ("GameObject.SetActive" for the object).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Layout
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        private static int scanned;
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static GameObject Parse(string text, string file)
        {
            List<GameObject> stack = new List<GameObject>();
            List<(GameObject go, string comp, string member, string value, string where)> sets = new List<(GameObject, string, string, string, string)>();
            string[] lines = text.Replace("\r", "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd(), s = line.Trim(), where = file + ":" + (i + 1);
                if (s.Length == 0 || s[0] == '#') continue;
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                if (depth > stack.Count || (depth == 0 && stack.Count > 0))
                {
                    Debug.LogError(where + ": bad indent");
                    continue;
                }
                Match m = Regex.Match(s, @"^(\w+)\.(\w+)\s*=\s*(.*)$");
                if (m.Success)
                {
                    if (depth == 0) Debug.LogError(where + ": a member line needs an object above it");
                    else sets.Add((stack[depth - 1], m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, where));
                    continue;
                }
                int colon = s.IndexOf(':');
                GameObject go = new GameObject(colon < 0 ? s : s.Substring(0, colon).Trim(), false);
                if (depth > 0) go.transform.SetParent(stack[depth - 1].transform);
                stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(go);
                if (colon < 0) continue;
                foreach (string comp in s.Substring(colon + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries))
                {
                    Type type = FindType(comp);
                    if (type == null) Debug.LogError(where + ": no component " + comp);
                    else go.AddComponent(type);
                }
            }
            GameObject root = stack.Count > 0 ? stack[0] : new GameObject("Empty", false);
            foreach (var set in sets)
            {
                try { Set(root, set.go, set.comp, set.member, set.value); }
                catch (Exception e) { Debug.LogError(set.where + ": " + set.comp + "." + set.member + ": " + e.Message); }
            }
            return root;
        }

        /// <summary>A Component class by simple name, from the engine or any loaded assembly that uses it.</summary>
        private static Type FindType(string name)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (!types.ContainsKey(name) && scanned != assemblies.Length)
            {
                scanned = assemblies.Length;
                foreach (Assembly a in assemblies.Where(a => a == typeof(Component).Assembly || !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine")))
                    foreach (Type t in a.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract))
                        types.TryAdd(t.Name, t);
            }
            return types.TryGetValue(name, out Type found) ? found : null;
        }

        private static void Set(GameObject root, GameObject go, string comp, string member, string value)
        {
            if (comp == "GameObject" && member == "active")
            {
                go.SetActive(bool.Parse(value));
                return;
            }
            object target = comp == "GameObject" ? go
                : go.components.FirstOrDefault(c => Lineage(c.GetType()).Any(t => t.Name == comp)) ?? throw new Exception("no component " + comp + " on " + go.name);
            // Fields and properties of any visibility are set here, whereas Unity restores only
            // public or SerializeField fields of a script.
            MemberInfo mi = Lineage(target.GetType()).SelectMany(t => t.GetMember(member, MemberTypes.Field | MemberTypes.Property, Members | BindingFlags.DeclaredOnly)).FirstOrDefault()
                ?? throw new Exception("no member " + member);
            if (mi is FieldInfo f) f.SetValue(target, Value(root, value, f.FieldType));
            else ((PropertyInfo)mi).SetValue(target, Value(root, value, ((PropertyInfo)mi).PropertyType));
        }

        private static IEnumerable<Type> Lineage(Type t)
        {
            for (; t != null; t = t.BaseType) yield return t;
        }

        private static object Value(GameObject root, string raw, Type type)
        {
            if (type == typeof(string)) return Unquote(raw);
            List<string> tokens = Regex.Matches(raw, "\"(?:\\\\.|[^\"\\\\])*\"|\\S+").Select(m => m.Value).ToList();
            Type element = type.IsArray ? type.GetElementType()
                : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
            if (element != null)
            {
                IList list = type.IsArray ? Array.CreateInstance(element, tokens.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < tokens.Count; i++)
                {
                    object v = Value(root, tokens[i], element);
                    if (type.IsArray) list[i] = v; else list.Add(v);
                }
                return list;
            }
            float[] n = type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color)
                ? tokens.Select(t => float.Parse(t, CultureInfo.InvariantCulture)).ToArray() : null;
            if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
            if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0);
            if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1);
            if (type == typeof(Sprite)) return Resources.Load<Sprite>(Unquote(raw));
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = raw == "." ? root : root.transform.Find(raw)?.gameObject ?? throw new Exception("no object " + raw);
                if (type == typeof(GameObject)) return go;
                return go.GetComponent(type) ?? throw new Exception("no " + type.Name + " on " + raw);
            }
            if (typeof(UnityEventBase).IsAssignableFrom(type))
            {
                // a persistent call: PATH Component.Method [ARG...] (GameObject for the object itself)
                UnityEventBase ev = (UnityEventBase)Activator.CreateInstance(type);
                GameObject go = (GameObject)Value(root, tokens[0], typeof(GameObject));
                string[] call = tokens[1].Split('.');
                Object target = call[0] == "GameObject" ? go
                    : go.components.FirstOrDefault(c => Lineage(c.GetType()).Any(t => t.Name == call[0])) ?? throw new Exception("no component " + call[0]);
                // Takes the first public method with that name and argument count, of any count,
                // whereas Unity's persistent calls take at most one argument.
                MethodInfo method = target.GetType().GetMethods().First(x => x.Name == call[1] && x.GetParameters().Length == tokens.Count - 2);
                ev.persistent.Add((target, method, method.GetParameters().Select((p, i) => Value(root, tokens[i + 2], p.ParameterType)).ToArray()));
                return ev;
            }
            if (type.IsEnum) return Enum.Parse(type, raw);
            return Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
        }

        private static string Unquote(string s)
        {
            return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? Regex.Unescape(s.Substring(1, s.Length - 2)) : s;
        }
    }
}
