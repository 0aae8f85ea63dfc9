using System;
using System.Collections.Generic;
using Game.Config;
using Swift.Lib;

namespace DraroTia
{
    public class StuffMgr : Container<Stuff>
    {
        public int GetStuffTotalCount(int id)
        {
            int total = 0;
            foreach (var st in Values)
                if (st.id == id)
                    total += st.Count;
            return total;
        }

        public List<Stuff> GetStuffs(int[] ids)
        {
            var lst = new List<Stuff>();
            foreach (var st in Values)
                if (Array.IndexOf(ids, st.id) >= 0)
                    lst.Add(st);
            return lst;
        }

        /// <summary>
        /// The equipment in the bag; with unusedOnly, only what no hero wears.
        /// </summary>
        public List<Stuff> GetEquips(bool unusedOnly)
        {
            var lst = new List<Stuff>();
            foreach (var st in Values)
                if (st.stInfo.type == ItemTypeDefine.Equip && !(unusedOnly && st.Used))
                    lst.Add(st);
            return lst;
        }
    }

    /// <summary>
    /// An item stack in the bag: table id, count; equipment also has level, exp and the hero that
    /// wears it ("htoken").
    /// </summary>
    public class Stuff : Entity
    {
        public int id { get { return Data.QueryInt("id"); } }
        public int Count { get { return Data.QueryInt("num"); } }
        public int Level { get { return Data.QueryInt("lv"); } }
        public int Exp { get { return Data.QueryInt("exp"); } }
        public string htoken { get { return Data.QueryString("htoken"); } }
        public bool Used { get { return !string.IsNullOrEmpty(htoken); } }
        public ItemInfo stInfo { get { return ConfigMgr.Instance.GetItemInfo(id); } }

        /// <summary>
        /// A usable item with as many as one use takes ("once", at least one).
        /// </summary>
        public bool CanUse()
        {
            return stInfo.usable == 1 && Count >= Math.Max(1, stInfo.once);
        }

        /// <summary>
        /// The enhance experience this equipment gives when it is melted into another: a base by rank
        /// and all the experience put into it.
        /// </summary>
        public int GetEnhanceValue()
        {
            return 50 * stInfo.rank + Exp;
        }
    }
}
