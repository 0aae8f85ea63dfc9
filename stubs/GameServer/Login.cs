// Stand-in of the game's servers: the login server (1000, 1001) and the game server's login (1002,
// 1003, then the 1009 push), the name (1008) and the kick of an older link (1005).
using System;
using System.Collections.Generic;
using System.Net;
using DraroTia;
using Swift;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        private static string NewKey()
        {
            return Guid.NewGuid().ToString("N");
        }

        private Dbase LoginServer(ushort id, Dbase args)
        {
            string name = args.QueryString("account");
            if (string.IsNullOrEmpty(name))
                return Error(3, "账号为空");
            Account a;
            if (!accounts.TryGetValue(name, out a))
            {
                if (id != 1000)
                    return Error(3, "账号不存在");
                accounts[name] = a = new Account() { Name = name, Guid = NewKey() };
            }
            if (id == 1001 && args.QueryString("tkt") != a.Ticket)
                return Error(3, "票据无效");
            if (id != 1000 && id != 1001)
                return Error(5, "未知请求" + id);
            a.LoginCookie = NewKey();
            a.Seed = NewKey();
            a.Ticket = NewKey();
            var res = new Dbase();
            res["account"] = name;
            res["ip"] = ((IPEndPoint)gameListener.LocalEndpoint).Address.ToString();
            res["port"] = GamePort;
            res["logincookie"] = a.LoginCookie;
            res["seed"] = a.Seed;
            res["tkt"] = a.Ticket;
            return res;
        }

        private Dbase Auth(RpcConnection link, ushort id, Dbase args, List<Action> after)
        {
            Account a;
            accounts.TryGetValue(args.QueryString("account") ?? string.Empty, out a);
            if (a == null || a.LoginCookie == null || args.QueryString("logincookie") != a.LoginCookie || args.QueryString("seed") != a.Seed)
                return Error(3, "登录验证失败");
            if (id == 1003 && args.QueryString("guid") != a.Guid)
                return Error(3, "角色不符");
            a.LoginCookie = null;
            if (a.Link != null && a.Link != link)
            {
                RpcConnection old = a.Link;
                links[old] = null;
                old.Send((ushort)CMD.Kicked, 0, new Dbase());
                after.Add(() => old.Close("kicked"));
            }
            a.Link = link;
            links[link] = a;
            if (a.Player == null)
                a.Player = NewPlayer();
            Dbase seen = GrowthRows(a.Player.Profile);
            CreditGrowth(a.Player);
            a.GrownAway = GrowthSince(a.Player.Profile, seen);
            TakeChanges(a.Player);
            var res = PlayerDump(a.Player);
            res["guid"] = a.Guid;
            res["serTime"] = TimeUtil.GetTime();
            res["timeZone"] = (long)TimeZoneInfo.Local.BaseUtcOffset.TotalHours;
            if (id == 1003)
                after.Add(() => link.Send(1009, 0, new Dbase("lastCookie", a.LastCookie)));
            return res;
        }

        /// <summary>
        /// The whole player, as CreatePlayerData and ReBuildPlayerData read it.
        /// </summary>
        private static Dbase PlayerDump(PlayerData p)
        {
            var res = new Dbase();
            res["profile"] = p.Profile.Data;
            res["grow"] = p.GrowProfile.Data;
            res["heros"] = Datas(p.HeroMgr);
            res["stuffs"] = Datas(p.StuffMgr);
            res["skills"] = Datas(p.SkillMgr);
            var shops = new List<Dbase>();
            foreach (var type in ShopTypes)
                shops.AddRange(Datas(p.GetShop(type)));
            res["shops"] = shops;
            return res;
        }

        private static List<Dbase> Datas(Container c)
        {
            var lst = new List<Dbase>();
            foreach (var e in c.Values)
                lst.Add(e.Data);
            return lst;
        }

        [Request(1008)]
        private Dbase SetName(Account a, Dbase args)
        {
            string name = args.QueryString("name");
            if (string.IsNullOrEmpty(name))
                throw new Refusal("名字不能为空");
            a.Player.Profile.Set("name", name);
            return null;
        }
    }
}
