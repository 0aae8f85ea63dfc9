/*
 * Keeps every value in one dictionary. The indexer returns null for a missing key, and the typed
 * Query getters convert from it. Add throws on a duplicate key, while Set and the indexer setter
 * overwrite. Enumeration yields the raw pairs, which DbaseCodec and Container.Apply walk, and
 * ToString renders a JSON-like text by recursion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Swift.Lib
{
    /// <summary>
    /// String-keyed values as they travel between client and server: int, long, bool, string, null,
    /// Dbase, Dbase[] / List&lt;Dbase&gt;, int[] / List&lt;int&gt;. The Query getters never throw: a missing
    /// key gives 0, false or null.
    /// </summary>
    public class Dbase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public Dbase() { }

        public Dbase(string key, object value)
        {
            values[key] = value;
        }

        public object this[string key]
        {
            get { object v; values.TryGetValue(key, out v); return v; }
            set { values[key] = value; }
        }

        public int Count { get { return values.Count; } }

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        public void Set(string key, object value)
        {
            values[key] = value;
        }

        public bool Remove(string key)
        {
            return values.Remove(key);
        }

        public bool ContainsKey(string key)
        {
            return values.ContainsKey(key);
        }

        public int QueryInt(string key)
        {
            object v = this[key];
            // Strings are excluded, so "5" reads as 0, not 5. Other convertible values are
            // converted, so true gives 1 and a long 7 gives 7.
            return v is IConvertible && !(v is string) ? Convert.ToInt32(v) : 0;
        }

        public long QueryLong(string key)
        {
            object v = this[key];
            return v is IConvertible && !(v is string) ? Convert.ToInt64(v) : 0;
        }

        public bool QueryBoolean(string key)
        {
            object v = this[key];
            // A stored bool is returned as it is. Anything else is true when QueryInt is nonzero,
            // so 2 is true and "1" is false, since strings read as 0.
            return v is bool ? (bool)v : QueryInt(key) != 0;
        }

        public string QueryString(string key)
        {
            object v = this[key];
            // Non-string values go through ToString, so an int 7 gives "7". Only a missing key or
            // a stored null gives null.
            return v == null ? null : v as string ?? v.ToString();
        }

        public Dbase QueryDbase(string key)
        {
            // A value of another type gives null rather than an exception.
            return this[key] as Dbase;
        }

        public Dbase[] QueryDbaseArray(string key)
        {
            var lst = QueryList<Dbase>(key);
            // Each call builds a new array from a fresh list, so callers may change it freely.
            return lst == null ? null : lst.ToArray();
        }

        public List<Dbase> QueryDbaseList(string key)
        {
            return QueryList<Dbase>(key);
        }

        public List<T> QueryList<T>(string key)
        {
            var seq = this[key] as IEnumerable;
            // Strings and Dbase values are themselves enumerable, so they are ruled out here and
            // give null, as a missing key does.
            if (seq == null || seq is string || seq is Dbase)
                return null;
            var lst = new List<T>();
            // Elements already of type T are cast, and the others go through Convert.ChangeType.
            // An int[] read as List<long> therefore widens each element, while an element that
            // cannot convert makes ChangeType throw.
            foreach (var v in seq)
                lst.Add(v is T ? (T)v : (T)Convert.ChangeType(v, typeof(T)));
            return lst;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb, this);
            return sb.ToString();
        }

        /// <summary>
        /// The Dbase check must come before the IEnumerable one, because a Dbase is enumerable too
        /// and would otherwise print as a list of pairs. Keys print unquoted, and any other value
        /// uses its own ToString.
        /// </summary>
        private static void Write(StringBuilder sb, object v)
        {
            if (v == null)
                sb.Append("null");
            else if (v is string)
                sb.Append('"').Append(v).Append('"');
            else if (v is bool)
                sb.Append((bool)v ? "true" : "false");
            else if (v is Dbase)
            {
                sb.Append('{');
                bool first = true;
                foreach (var kv in (Dbase)v)
                {
                    // The first pair gets no separator. A Dbase holding a=1 and b="x" prints as
                    // {a: 1, b: "x"}, in enumeration order.
                    sb.Append(first ? "" : ", ").Append(kv.Key).Append(": ");
                    Write(sb, kv.Value);
                    first = false;
                }
                sb.Append('}');
            }
            else if (v is IEnumerable)
            {
                // Lists and arrays print as, for example, [1, 2]. Strings never reach here,
                // because they match earlier.
                sb.Append('[');
                bool first = true;
                foreach (var e in (IEnumerable)v)
                {
                    sb.Append(first ? "" : ", ");
                    Write(sb, e);
                    first = false;
                }
                sb.Append(']');
            }
            else
                sb.Append(v);
        }
    }
}
