using System.Collections.Generic;
using Swift.Lib;

namespace DraroTia
{
    /// <summary>
    /// The player as the game server keeps it. The login reply carries all of it; later replies
    /// carry only what changed ("extraResponse"), one change a Dbase: {t: kind, d: fields} or
    /// {t: kind, token, del: true}, where kind is profile, grow, hero, stuff, skill or shop.
    /// </summary>
    public class PlayerData
    {
        public readonly List<IDirtyObject> DirtyObjects = new List<IDirtyObject>();

        public PlayerProfile Profile { get; private set; }
        public GrowProfile GrowProfile { get; private set; }
        public HeroMgr HeroMgr { get; private set; }
        public StuffMgr StuffMgr { get; private set; }
        public SkillMgr SkillMgr { get; private set; }
        private readonly Dictionary<int, Container<ShopData>> shops = new Dictionary<int, Container<ShopData>>();

        public PlayerData()
        {
            Profile = new PlayerProfile() { DirtyQueue = DirtyObjects };
            GrowProfile = new GrowProfile() { DirtyQueue = DirtyObjects, Player = this };
            HeroMgr = new HeroMgr(this) { DirtyQueue = DirtyObjects };
            StuffMgr = new StuffMgr() { DirtyQueue = DirtyObjects };
            SkillMgr = new SkillMgr() { DirtyQueue = DirtyObjects };
        }

        public Container GetShop(int type)
        {
            Container<ShopData> shop;
            if (!shops.TryGetValue(type, out shop))
                shops[type] = shop = new Container<ShopData>() { DirtyQueue = DirtyObjects };
            return shop;
        }

        public Container GetContainer(string kind, Dbase fields)
        {
            switch (kind)
            {
                case "hero": return HeroMgr;
                case "stuff": return StuffMgr;
                case "skill": return SkillMgr;
                case "shop": return GetShop(fields.QueryInt("type"));
                default: return null;
            }
        }

        /// <summary>
        /// Applies one change from the server.
        /// </summary>
        public void Apply(Dbase change)
        {
            string kind = change.QueryString("t");
            Dbase fields = change.QueryDbase("d") ?? new Dbase();
            IDirtyObject obj = kind == "profile" ? Profile : kind == "grow" ? (IDirtyObject)GrowProfile : null;
            if (obj != null)
            {
                foreach (var kv in fields)
                    obj.Set(kv.Key, kv.Value);
            }
            else if (change.QueryBoolean("del"))
                GetContainer(kind, change).Remove(change.QueryString("token"));
            else
                GetContainer(kind, fields).Apply(fields);
        }

        /// <summary>
        /// Takes the whole player from a login reply: what it holds is applied, and entities it no
        /// longer holds are removed.
        /// </summary>
        public void Load(Dbase data)
        {
            Apply(new Dbase("t", "profile") { ["d"] = data.QueryDbase("profile") });
            Apply(new Dbase("t", "grow") { ["d"] = data.QueryDbase("grow") });
            foreach (var kind in new[] { "hero", "stuff", "skill", "shop" })
            {
                var kept = new HashSet<Entity>();
                foreach (var fields in data.QueryDbaseList(kind + "s") ?? new List<Dbase>())
                    kept.Add(GetContainer(kind, fields).Apply(fields));
                var containers = kind == "shop" ? new List<Container>(shops.Values) : new List<Container>() { GetContainer(kind, null) };
                foreach (var c in containers)
                    foreach (var e in new List<Entity>(c.Values))
                        if (!kept.Contains(e))
                            c.Remove(e.Token);
            }
        }

        public void FlushDirtyObject()
        {
            // A listener may change more objects; those are flushed in the same call.
            while (DirtyObjects.Count > 0)
            {
                var lst = new List<IDirtyObject>(DirtyObjects);
                DirtyObjects.Clear();
                foreach (var obj in lst)
                    obj.Flush();
            }
        }
    }
}
