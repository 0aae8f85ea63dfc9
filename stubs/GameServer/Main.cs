// Stand-in of the game server: the main screen's requests: the growth tip (CMD.GrowQuery), the plus
// button (CMD.GetPlus) and redeem codes (CMD.CdKey).
using System.Collections.Generic;
using DraroTia;
using Game.Config;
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
            { "XINSHOU", new[] { new[] { BonusType.Gem, 200, 0 }, new[] { BonusType.Money, 2000, 0 } } },
            { "DANYAO", new[] { new[] { BonusType.Item, 5, 101 }, new[] { BonusType.Item, 2, 201 } } },
        };

        private const int PlusGem = 100;

        private readonly Dictionary<string, HashSet<string>> cdKeysUsed = new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// What the login's catch-up of the growth clock credited, until the growth query tells it once:
        /// "age" years and "lst" of {type, num} gains; empty when nothing was due.
        /// </summary>
        [Request((ushort)CMD.GrowQuery)]
        private Dbase GrowQuery(Account a, Dbase args)
        {
            var res = a.GrownAway ?? new Dbase();
            a.GrownAway = null;
            return res;
        }

        /// <summary>
        /// The age and the loot types 101-106 (aptitudes) and 111-116 (attributes) as they stand.
        /// </summary>
        private static Dbase GrowthRows(PlayerProfile pr)
        {
            var rows = new Dbase("age", pr.Age);
            for (int i = 0; i < Attributes.Length; i++)
            {
                rows[(101 + i).ToString()] = pr.Data.QueryInt(Attributes[i] + "zz");
                rows[(111 + i).ToString()] = pr.Data.QueryInt(Attributes[i]);
            }
            return rows;
        }

        /// <summary>
        /// What grew since the rows seen: "age" years and "lst" of {type, num} gains.
        /// </summary>
        private static Dbase GrowthSince(PlayerProfile pr, Dbase seen)
        {
            var res = new Dbase();
            var now = GrowthRows(pr);
            if (pr.Age > seen.QueryInt("age"))
                res["age"] = pr.Age - seen.QueryInt("age");
            var lst = new List<Dbase>();
            foreach (var kv in now)
            {
                int gain = (int)kv.Value - seen.QueryInt(kv.Key);
                if (kv.Key != "age" && gain > 0)
                    lst.Add(BonusUtil.BuildBonus(int.Parse(kv.Key), gain, 0));
            }
            if (lst.Count > 0)
                res["lst"] = lst;
            return res;
        }

        [Request((ushort)CMD.GetPlus)]
        private Dbase GetPlus(Account a, Dbase args)
        {
            return new Dbase("bonusLst", new List<Dbase>() { AddReward(a.Player, BonusType.Gem, PlusGem, 0) });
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
