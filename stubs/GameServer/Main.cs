// Stand-in of the game server: the main screen's requests: the growth tip (CMD.GrowQuery), the plus
// button (CMD.GetPlus) and redeem codes (CMD.CdKey).
using System.Collections.Generic;
using DraroTia;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        /// <summary>
        /// The redeem codes this server knows, each good once per account: rewards as {type, num, para}.
        /// </summary>
        private static readonly Dictionary<string, int[][]> CdKeys = new Dictionary<string, int[][]>()
        {
            { "XINSHOU", new[] { new[] { 1, 200, 0 }, new[] { 3, 2000, 0 } } },
            { "DANYAO", new[] { new[] { 22, 5, 101 }, new[] { 22, 2, 201 } } },
        };

        private const int PlusGem = 100;

        private readonly Dictionary<string, HashSet<string>> cdKeysUsed = new Dictionary<string, HashSet<string>>();

        // What each account had when it last looked: age and the loot types 101-106 (aptitudes) and 111-116.
        private readonly Dictionary<string, Dbase> growSeen = new Dictionary<string, Dbase>();

        /// <summary>
        /// The growth since the last query: "age" years and "lst" of {type, num} gains; empty when
        /// there is none (and at the first query).
        /// </summary>
        [Request((ushort)CMD.GrowQuery)]
        private Dbase GrowQuery(Account a, Dbase args)
        {
            var pr = a.Player.Profile;
            var now = new Dbase();
            for (int i = 0; i < Attributes.Length; i++)
            {
                now[(101 + i).ToString()] = pr.Data.QueryInt(Attributes[i] + "zz");
                now[(111 + i).ToString()] = pr.Data.QueryInt(Attributes[i]);
            }
            Dbase seen;
            growSeen.TryGetValue(a.Name, out seen);
            growSeen[a.Name] = new Dbase("age", pr.Age) { ["attr"] = now };
            var res = new Dbase();
            if (seen == null)
                return res;
            if (pr.Age > seen.QueryInt("age"))
                res["age"] = pr.Age - seen.QueryInt("age");
            var lst = new List<Dbase>();
            foreach (var kv in now)
            {
                int gain = (int)kv.Value - seen.QueryDbase("attr").QueryInt(kv.Key);
                if (gain > 0)
                    lst.Add(BonusUtil.BuildBonus(int.Parse(kv.Key), gain, 0));
            }
            if (lst.Count > 0)
                res["lst"] = lst;
            return res;
        }

        [Request((ushort)CMD.GetPlus)]
        private Dbase GetPlus(Account a, Dbase args)
        {
            return new Dbase("bonusLst", new List<Dbase>() { AddReward(a.Player, 1, PlusGem, 0) });
        }

        [Request((ushort)CMD.CdKey)]
        private Dbase CdKey(Account a, Dbase args)
        {
            string key = (args.QueryString("key") ?? string.Empty).Trim().ToUpperInvariant();
            HashSet<string> used;
            if (!cdKeysUsed.TryGetValue(a.Name, out used))
                cdKeysUsed[a.Name] = used = new HashSet<string>();
            if (!CdKeys.ContainsKey(key))
                throw new Refusal("密令无效");
            if (!used.Add(key))
                throw new Refusal("这个密令已经用过了");
            var bonus = new List<Dbase>();
            foreach (int[] r in CdKeys[key])
                bonus.Add(AddReward(a.Player, r[0], r[1], r[2]));
            return new Dbase("bonusLst", bonus);
        }
    }
}
