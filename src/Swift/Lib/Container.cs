using System.Collections.Generic;

namespace Swift.Lib
{
    /// <summary>
    /// A synced object that lives in a container under its token.
    /// </summary>
    public class DataObject : IDirtyObject
    {
        public string Index { get { return Data.QueryString("token"); } }
    }

    public class Entity : DataObject
    {
        public string Token { get { return Index; } }
    }

    /// <summary>
    /// Entities by token. Adding or removing one queues it for the next flush like a change does.
    /// </summary>
    public class Container
    {
        protected readonly Dictionary<string, Entity> entities = new Dictionary<string, Entity>();
        public List<IDirtyObject> DirtyQueue;

        public IEnumerable<Entity> Values { get { return entities.Values; } }

        public Entity QueryEntity(string token)
        {
            Entity e;
            entities.TryGetValue(token ?? string.Empty, out e);
            return e;
        }

        public virtual Entity NewEntity()
        {
            return new Entity();
        }

        /// <summary>
        /// Applies fields to the entity with the token in them, making it first if it is new.
        /// </summary>
        public Entity Apply(Dbase fields)
        {
            string token = fields.QueryString("token");
            Entity e = QueryEntity(token);
            if (e == null)
            {
                e = NewEntity();
                e.DirtyQueue = DirtyQueue;
                entities[token] = e;
            }
            foreach (var kv in fields)
                e.Set(kv.Key, kv.Value);
            return e;
        }

        public void Remove(string token)
        {
            Entity e = QueryEntity(token);
            if (e == null)
                return;
            entities.Remove(token);
            e.Removed = true;
            if (e.Dirty == null)
            {
                e.Dirty = new Dbase();
                if (DirtyQueue != null)
                    DirtyQueue.Add(e);
            }
        }
    }

    public class Container<T> : Container where T : Entity, new()
    {
        public new IEnumerable<T> Values
        {
            get
            {
                foreach (var e in entities.Values)
                    yield return (T)e;
            }
        }

        public T Query(string token)
        {
            return (T)QueryEntity(token);
        }

        public override Entity NewEntity()
        {
            return new T();
        }
    }
}
