// Stand-in of the game server: the hero's equipment (put on 3102, take off 3105), enhancing
// equipment (3200) and using items from the bag (3350 one use, 3351 the whole stack).
using System;
using System.Collections.Generic;
using DraroTia;
using DraroTia.Business;
using Game.Config;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        private static readonly Random HeroDraw = new Random();

        /// <summary>
        /// The loot type that shows neili gained (LootTypeInfo 内力).
        /// </summary>
        private const int NeiliLootType = 9;

        private static Hero FindHero(PlayerData p, string token)
        {
            var h = p.HeroMgr.Query(token);
            if (h == null)
                throw new Refusal("侠客不存在");
            return h;
        }

        private static Stuff FindStuff(PlayerData p, string token)
        {
            var st = p.StuffMgr.Query(token);
            if (st == null)
                throw new Refusal("物品不存在");
            return st;
        }

        /// <summary>
        /// The hero's equipment with slot set to token (none when token is null); the player's 战力
        /// ("score") is the 战斗力 of all that its heroes wear.
        /// </summary>
        private static void SetSlot(Hero h, string slot, string token)
        {
            var equip = new Dbase();
            foreach (var kv in h.Equip)
                if (kv.Key != slot)
                    equip[kv.Key] = kv.Value;
            if (token != null)
                equip[slot] = token;
            h.Set("equip", equip);
            int score = 0;
            foreach (var hero in h.Player.HeroMgr.Values)
                foreach (var kv in hero.Equip)
                    score += bnCommonHelper.ForceScoreCalc_Equip(h.Player.StuffMgr.Query((string)kv.Value).id);
            h.Player.Profile.Set("score", score);
        }

        /// <summary>
        /// The equipment goes to the slot of its kind (sub_type); what the slot held goes back to the
        /// bag, and a hero that wore it loses it.
        /// </summary>
        [Request(3102)]
        private Dbase PutOn(Account a, Dbase args)
        {
            var p = a.Player;
            Hero h = FindHero(p, args.QueryString("htoken"));
            Stuff st = FindStuff(p, args.QueryString("etoken"));
            string slot = args.QueryInt("index").ToString();
            if (st.stInfo.type != ItemTypeDefine.Equip || st.stInfo.sub_type.ToString() != slot)
                throw new Refusal("该装备不能穿在这个栏位");
            if (st.Used)
                SetSlot(FindHero(p, st.htoken), slot, null);
            var old = p.StuffMgr.Query(h.Equip.QueryString(slot));
            if (old != null)
                old.Set("htoken", string.Empty);
            SetSlot(h, slot, st.Token);
            st.Set("htoken", h.Token);
            return null;
        }

        [Request(3105)]
        private Dbase TakeOff(Account a, Dbase args)
        {
            var p = a.Player;
            Hero h = FindHero(p, args.QueryString("token"));
            string slot = args.QueryInt("index").ToString();
            var st = p.StuffMgr.Query(h.Equip.QueryString(slot));
            if (st == null)
                throw new Refusal("该栏位没有装备");
            SetSlot(h, slot, null);
            st.Set("htoken", string.Empty);
            return null;
        }

        /// <summary>
        /// The materials (whole stacks of 强化石 10 exp and 玄铁精 1000 exp apiece, or unworn
        /// equipment worth its enhance value) melt into the equipment for money, as DlgEnhance counts.
        /// </summary>
        [Request(3200)]
        private Dbase Enhance(Account a, Dbase args)
        {
            var p = a.Player;
            Stuff st = FindStuff(p, args.QueryString("etoken"));
            ItemInfo info = st.stInfo;
            if (info.type != ItemTypeDefine.Equip)
                throw new Refusal("只有装备可以强化");
            if (st.Level >= ConfigHelper.GetEquipEnhanceLimit(info.rank, info.level_id))
                throw new Refusal("已强化至最高级");
            var mats = new List<Stuff>();
            int exp = 0;
            foreach (string token in (args.QueryString("mat") ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Stuff m = FindStuff(p, token);
                if (m == st || mats.Contains(m) || m.Used || (m.id != 7 && m.id != 8 && m.stInfo.type != ItemTypeDefine.Equip))
                    throw new Refusal("该物品不能作为强化材料");
                mats.Add(m);
                exp += m.id == 7 ? m.Count * 10 : m.id == 8 ? m.Count * 1000 : m.GetEnhanceValue();
            }
            if (mats.Count == 0)
                throw new Refusal("请选择强化材料！");
            int money = bnCommonHelper.CalcMoneyOnEnhance(exp);
            if (p.Profile.Money < money)
                throw new Refusal("银两不足");
            foreach (Stuff m in mats)
                p.StuffMgr.Remove(m.Token);
            p.Profile.Set("money", p.Profile.Money - money);
            int leftover;
            st.Set("exp", st.Exp + exp);
            st.Set("lv", bnCommonHelper.EquipLevelCalc(info.rank, info.level_id, st.Exp, out leftover));
            AddStatistic(p, "35", 1);
            return null;
        }

        [Request(3350)]
        private Dbase UseItem(Account a, Dbase args)
        {
            return Use(a, args.QueryString("token"), false);
        }

        [Request(3351)]
        private Dbase BatchUseItem(Account a, Dbase args)
        {
            return Use(a, args.QueryString("token"), true);
        }

        /// <summary>
        /// One use takes "once" of the stack (at least one); a batch makes as many uses as the stack
        /// holds. 消耗品 (type 2) take off their relation of fatigue; a 英雄随机卡 (type 4) brings a
        /// hero the player does not have yet; 内力丹药 (type 6) are taken pill by pill as NeiliDlg takes
        /// them (3811), a batch as many as the day allows.
        /// </summary>
        private Dbase Use(Account a, string token, bool all)
        {
            PlayerData p = a.Player;
            Stuff st = FindStuff(p, token);
            ItemInfo info = st.stInfo;
            if (!st.CanUse())
                throw new Refusal("数量不足");
            int once = Math.Max(1, info.once);
            int times = all ? st.Count / once : 1;
            var result = new List<Dbase>();
            var pr = p.Profile;
            switch (info.type)
            {
                case ItemTypeDefine.Consume:
                    if (pr.Fatigue <= 0)
                        throw new Refusal("当前没有疲劳");
                    result.Add(AddReward(p, BonusType.Fatigue, -Math.Min(pr.Fatigue, info.relation * times), 0));
                    break;
                case ItemTypeDefine.RandomHero:
                    var heroes = new List<int>();
                    foreach (var kv in ConfigMgr.Instance.GetHeroInfos())
                        if (!HasHero(p, kv.Key))
                            heroes.Add(kv.Key);
                    if (heroes.Count == 0)
                        throw new Refusal("已拥有全部侠客");
                    times = Math.Min(times, heroes.Count);
                    for (int i = 0; i < times; i++)
                    {
                        int id = heroes[HeroDraw.Next(heroes.Count)];
                        heroes.Remove(id);
                        result.Add(AddReward(p, BonusType.Hero, 1, id));
                    }
                    break;
                case ItemTypeDefine.Drug:
                    int exp = 0;
                    for (int i = 0; i < times; i++)
                    {
                        try
                        {
                            exp += TakeDrug(a, new Dbase("token", token)).QueryInt("exp");
                        }
                        catch (Refusal) when (i > 0)
                        {
                            break;
                        }
                    }
                    result.Add(BonusUtil.BuildBonus(NeiliLootType, exp, 0));
                    times = 0;
                    break;
                default:
                    throw new Refusal("该物品不能在这里使用");
            }
            TakeItem(p, st.id, once * times);
            var reply = new Dbase("result", result);
            reply["token"] = token;
            return reply;
        }

        private static bool HasHero(PlayerData p, int id)
        {
            foreach (var h in p.HeroMgr.Values)
                if (h.id == id)
                    return true;
            return false;
        }
    }
}
