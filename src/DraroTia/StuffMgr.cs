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
    }
}
