using System.Collections.Generic;

namespace Swift.Lib
{
    public delegate void FieldListener(object oldval, object newval);

    public delegate void SyncRoutine(IDirtyObject d, Dbase db, Dbase dirtyFields);

    /// <summary>
    /// A synced game object: its fields (wire names) live in Data. A change marks the field dirty and
    /// queues the object with its owner; on flush each field listener hears (old, new) and each sync
    /// routine hears the object, its data and the changed fields with their new values.
    /// </summary>
    public class IDirtyObject
    {
        public readonly Dbase Data = new Dbase();

        /// <summary>
        /// Changed fields with their values before the change; null while nothing changed.
        /// </summary>
        public Dbase Dirty;

        /// <summary>
        /// Set when the object left its container; it is flushed once more, with no changed fields,
        /// so routines see it go.
        /// </summary>
        public bool Removed;

        /// <summary>
        /// Where the object queues itself when it first becomes dirty.
        /// </summary>
        public List<IDirtyObject> DirtyQueue;

        private readonly Dictionary<string, FieldListener> listeners = new Dictionary<string, FieldListener>();

        private static readonly Dictionary<int, Dictionary<string, SyncRoutine>> routines = new Dictionary<int, Dictionary<string, SyncRoutine>>();

        public virtual ECComType ComType { get { return ECComType.ST_ALL; } }

        public void Set(string field, object value)
        {
            object old = Data[field];
            if (Data.ContainsKey(field) && Equals(old, value))
                return;
            Data[field] = value;
            MarkDirty(field, old);
        }

        public void MarkDirty(string field, object old)
        {
            if (Dirty == null)
            {
                Dirty = new Dbase();
                if (DirtyQueue != null)
                    DirtyQueue.Add(this);
            }
            if (!Dirty.ContainsKey(field))
                Dirty[field] = old;
        }

        public void AddListener(string field, FieldListener cb)
        {
            FieldListener cur;
            listeners.TryGetValue(field, out cur);
            listeners[field] = cur + cb;
        }

        public void RemoveListener(string field, FieldListener cb)
        {
            FieldListener cur;
            if (listeners.TryGetValue(field, out cur))
                listeners[field] = cur - cb;
        }

        public void Flush()
        {
            Dbase dirty = Dirty;
            Dirty = null;
            if (dirty == null)
                return;
            var fields = new Dbase();
            foreach (var kv in dirty)
            {
                fields[kv.Key] = Data[kv.Key];
                FieldListener cb;
                if (listeners.TryGetValue(kv.Key, out cb) && cb != null)
                    cb(kv.Value, Data[kv.Key]);
            }
            CallRoutines(ECComType.ST_ALL, fields);
            if (ComType != ECComType.ST_ALL)
                CallRoutines(ComType, fields);
        }

        private void CallRoutines(ECComType type, Dbase fields)
        {
            Dictionary<string, SyncRoutine> byKey;
            if (routines.TryGetValue((int)type, out byKey))
            {
                foreach (var routine in new List<SyncRoutine>(byKey.Values))
                    routine(this, Data, fields);
            }
        }

        public static void RegisterSyncRoutine(int type, string key, SyncRoutine cb)
        {
            Dictionary<string, SyncRoutine> byKey;
            if (!routines.TryGetValue(type, out byKey))
                routines[type] = byKey = new Dictionary<string, SyncRoutine>();
            byKey[key] = cb;
        }

        public static void UnregisterSyncRoutine(int type, string key)
        {
            Dictionary<string, SyncRoutine> byKey;
            if (routines.TryGetValue(type, out byKey))
                byKey.Remove(key);
        }
    }
}
