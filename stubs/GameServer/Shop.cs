// Stand-in of the game server: the shops (goods from ShopInfo, refreshed on time and by hand, bought), the
// lottery (draws from the lottery and loot tables; the camp pool turns each day) and the survey.
using System;
using System.Collections.Generic;
using DraroTia;
using DraroTia.Business;
using Game.Config;
using Swift;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        /// <summary>
        /// Goods a shop holds after a refresh.
        /// </summary>
        private const int ShopSize = 4;
        /// <summary>
        /// Last refresh time of each shop type (0 gems, 1 money, 2 name cards).
        /// </summary>
        private static readonly string[] ShopTimeFields = { "mornTime", "mShopTime", "monthTime" };

        /// <summary>
        /// A shop's goods anew: up to ShopSize rows of its page on sale at the player's neili, picked by
        /// weight, none twice.
        /// </summary>
        private static void FillShop(PlayerData p, int type)
        {
            Container shop = p.GetShop(type);
            foreach (var e in new List<Entity>(shop.Values))
                shop.Remove(e.Token);
            int neili = p.Profile.NeiliID;
            var rows = new List<ShopInfo>();
            foreach (var info in ConfigMgr.Instance.GetShopInfos().Values)
                if (info.page == type && info.lower <= neili && neili <= info.upper)
                    rows.Add(info);
            for (int n = 0; n < ShopSize && rows.Count > 0; n++)
            {
                int total = 0;
                foreach (var info in rows)
                    total += info.weight;
                int roll = Random.Shared.Next(total), i = 0;
                while (roll >= rows[i].weight)
                    roll -= rows[i++].weight;
                shop.Apply(new Dbase("token", NewKey()) { ["type"] = type, ["id"] = rows[i].id });
                rows.RemoveAt(i);
            }
        }

        /// <summary>
        /// When a shop refreshes next, as the shop screen counts down to it: the money shop three hours
        /// after its last refresh, the others at 8:00, NormalShopTime or DisbandShopTime days on.
        /// </summary>
        private static long ShopRefreshTime(PlayerProfile pr, int type)
        {
            if (type == 1)
                return pr.LastMoneyShopRefreshTime + 10800000L;
            int day = type == 0 ? GlobalConst.NormalShopTime : GlobalConst.DisbandShopTime;
            DateTime dt = TimeUtil.GetDateTime(type == 0 ? pr.LastMorningRefreshTime : pr.LastMonthRefreshTime);
            return TimeUtil.GetTime(dt.Hour < 8 ? dt.Date.AddHours(8) : dt.Date.AddDays(day).AddHours(8));
        }

        /// <summary>
        /// At first login and before each request: the shops whose time has come are filled anew, and
        /// the lottery's camp pool (1-4) turns to the next camp each day after its last switch.
        /// </summary>
        private static void TimedRefresh(PlayerData p)
        {
            long now = TimeUtil.GetTime();
            var pr = p.Profile;
            foreach (int type in ShopTypes)
            {
                if (now >= ShopRefreshTime(pr, type))
                {
                    pr.Set(ShopTimeFields[type], now);
                    FillShop(p, type);
                }
            }
            long days = (now - pr.LotterySwitchTime) / ProjectS.Lib.TimeUtil.DAY_MILLISECONDS;
            if (days > 0)
            {
                pr.Set("lotType", (int)((pr.LotteryType - 1 + days) % 4) + 1);
                pr.Set("lotTime", pr.LotterySwitchTime + days * ProjectS.Lib.TimeUtil.DAY_MILLISECONDS);
            }
        }

        [Request(3502)]
        private Dbase RefreshShop(Account a, Dbase args)
        {
            var p = a.Player;
            int type = args.QueryInt("type");
            if (type != 1)
                throw new Refusal("只有银两集市可以手动刷新");
            if (p.GrowProfile.GetStatisticData("33") >= 10)
                throw new Refusal("银两集市每日最多手动刷新10次");
            int price = bnCommonHelper.CalcShopRefreshPrice(p);
            if (p.Profile.Money < price)
                throw new Refusal("银两不足");
            p.Profile.Set("money", p.Profile.Money - price);
            AddStatistic(p, "33", 1);
            FillShop(p, type);
            return null;
        }

        /// <summary>
        /// Buys good "token" of shop "type": its price in its currency (gems, money or name cards), one of
        /// its item, and the good leaves the shop until the next refresh.
        /// </summary>
        [Request(3501)]
        private Dbase BuyShop(Account a, Dbase args)
        {
            var p = a.Player;
            Container shop = p.GetShop(args.QueryInt("type"));
            var good = (ShopData)shop.QueryEntity(args.QueryString("token"));
            if (good == null)
                throw new Refusal("该商品已售出");
            ShopInfo info = good.Info;
            var pr = p.Profile;
            int have = info.cost_type == BonusType.Gem ? pr.Gem : info.cost_type == BonusType.Money ? pr.Money : pr.DisbandCoin;
            if (have < info.cost_num)
                throw new Refusal(BonusType.GetBonusName(info.cost_type) + "不足");
            AddReward(p, info.cost_type, -info.cost_num, 0);
            AddItem(p, info.goods, 1);
            shop.Remove(good.Token);
            return null;
        }

        /// <summary>
        /// A roll of 1..10000 picks the row whose range holds it: a LotteryInfo row of the pool, then a
        /// LootInfo row of the loot table it names.
        /// </summary>
        private static Dbase Loot(PlayerData p, int lootId)
        {
            int roll = Random.Shared.Next(1, 10001);
            foreach (var row in ConfigMgr.Instance.GetLootInfos().Values)
                if (row.lootid == lootId && row.lootratebottom <= roll && roll <= row.lootratetop)
                    return AddReward(p, row.loottype, row.lootcount, row.lootresultid);
            return null;
        }

        /// <summary>
        /// The loot of a player's n-th draw when a step of the reward chain falls on it (0 when none):
        /// the chain starts at step 1 and each step comes `times` draws after the one before.
        /// </summary>
        private static int StepLoot(int n)
        {
            int at = 0;
            for (var step = ConfigMgr.Instance.GetLotteryRewardsInfo(1); step != null && at < n; step = ConfigMgr.Instance.GetLotteryRewardsInfo(step.next_id))
            {
                at += step.times;
                if (at == n)
                    return step.loot_id;
            }
            return 0;
        }

        /// <summary>
        /// Draws "times" from pool "type" (0 the general pool, else the camp pool now open), paid in gems
        /// at the ten-draw price.
        /// </summary>
        [Request(3001)]
        private Dbase DrawLottery(Account a, Dbase args)
        {
            var p = a.Player;
            int type = args.QueryInt("type"), times = args.QueryInt("times");
            if (type != 0 && type != p.Profile.LotteryType)
                throw new Refusal("该阵营卡池尚未开放");
            int cost = (type == 0 ? GlobalConst.LotteryTenCost : GlobalConst.LotteryCampTenCost) * times / 10;
            if (p.Profile.Gem < cost)
                throw new Refusal("元宝不足");
            p.Profile.Set("gem", p.Profile.Gem - cost);
            int drawn = p.Profile.Data.QueryInt("lotCnt");
            var bonus = new List<Dbase>();
            for (int i = 1; i <= times; i++)
            {
                int loot = StepLoot(drawn + i), roll = Random.Shared.Next(1, 10001);
                foreach (var row in ConfigMgr.Instance.GetLotteryInfos().Values)
                    if (loot == 0 && row.type == type && row.lower_limit <= roll && roll <= row.upper_limit)
                        loot = row.loot_id;
                bonus.Add(Loot(p, loot));
            }
            p.Profile.Set("lotCnt", drawn + times);
            return new Dbase("bonusLst", bonus);
        }

        [Request(3002)]
        private Dbase SwitchLottery(Account a, Dbase args)
        {
            var pr = a.Player.Profile;
            int type = args.QueryInt("type");
            if (type < 1 || type > 4)
                throw new Refusal("没有这个卡池");
            if (type == pr.LotteryType)
                throw new Refusal("已是当前卡池");
            pr.Set("lotType", type);
            pr.Set("lotTime", TimeUtil.GetTime());
            return null;
        }

        [Request(9001)]
        private Dbase SurveyDone(Account a, Dbase args)
        {
            var pr = a.Player.Profile;
            if (pr.Data.QueryInt("survey") == 1)
                throw new Refusal("已参与过问卷调查");
            pr.Set("survey", 1);
            return null;
        }
    }
}
