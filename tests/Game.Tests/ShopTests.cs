/*
 * Covers the market, lottery, sect and chat screens and the neili fight dialog against the
 * in-process server. Shop checks compare the goods the server holds with the names parsed from the
 * EngineLoop.Show dump, both sorted so order does not matter. Good tokens are followed to tell
 * whether goods were replaced. Tests push server-side edits and wait with RunUntil until the
 * client player shows them before touching the UI. LoginNamed is shared with NeiliFightTests so
 * the fight shows a known player name.
 */
using System.Collections.Generic;
using System.Linq;
using DraroTia;
using GameServer;
using Swift;
using Swift.Lib;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Logs in, names the server player, and waits until the client's NickName matches, so dialogs
    /// opened afterwards show that name.
    /// </summary>
    public static void LoginNamed(string account, string name)
    {
        Harness.Login(account);
        Harness.Server.Push(account, p => p.Profile.Set("name", name));
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.NickName == name, 5));
    }

    private static List<string> ServerGoods(string account, int type)
    {
        // Reads the server's shop of the given type and maps each good's item id to its config
        // name.
        var shop = Harness.Server.FindAccount(account).Player.GetShop(type).Values.Cast<ShopData>();
        return shop.Select(d => Game.Config.ConfigMgr.Instance.GetItemInfo(d.Info.goods).name).OrderBy(n => n).ToList();
    }

    private static List<string> ShownGoods()
    {
        // Keeps dump lines under a /Content/ path that name a /Name control and takes the first
        // quoted text of each; the result is sorted to match ServerGoods.
        return EngineLoop.Show().Split('\n').Where(l => l.Contains("/Content/") && l.Contains("/Name ")).Select(l => l.Split('"')[1]).OrderBy(n => n).ToList();
    }

    [Fact]
    public void ARefreshIsPaidAndShowsNewGoodsUpToTenADay()
    {
        Harness.Login("shop1");
        Harness.Server.Push("shop1", p => p.Profile.Set("money", 10000));
        // The shop is opened only once the client holds the 10000.
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.Money == 10000, 5));
        DlgMgr.Instance.ShowDlg("ShopDlg", DlgGroup.Bottom);
        Assert.Equal(ServerGoods("shop1", 1), ShownGoods());
        // Tokens identify individual goods, so a refresh is proven by none of these surviving it.
        var before = PlayerMgr.Instance.Player.GetShop(1).Values.Select(e => e.Token).ToList();
        EngineLoop.Click("RefreshBtn");
        Assert.Contains("是否花费100银两刷新集市", EngineLoop.Show());
        EngineLoop.Click("btnOK");
        // The first refresh costs the 100 the prompt named: 10000 − 100 = 9900.
        Assert.Equal(9900, PlayerMgr.Instance.Player.Profile.Money);
        Assert.Equal(ServerGoods("shop1", 1), ShownGoods());
        Assert.Empty(PlayerMgr.Instance.Player.GetShop(1).Values.Select(e => e.Token).Intersect(before));
        Assert.Contains("txtRefreshTimes \"1/10\"", EngineLoop.Show());
        // Nine more refreshes bring the count to the daily limit of 10.
        for (int i = 2; i <= 10; i++)
        {
            EngineLoop.Click("RefreshBtn");
            EngineLoop.Click("btnOK");
        }
        // Ten refreshes cost 5500 in all; with the first at 100, the other nine average 600 each.
        Assert.Equal(10000 - 5500, PlayerMgr.Instance.Player.Profile.Money);
        EngineLoop.Click("RefreshBtn");
        // The eleventh is refused, and the server counts 10 under statistic "33".
        Assert.Contains("银两集市每日最多手动刷新10次", EngineLoop.Show());
        Assert.Equal(10, Harness.Server.FindAccount("shop1").Player.GrowProfile.GetStatisticData("33"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheShopAndTheCampPoolTurnOnTimeAndARefreshNeedsItsPrice()
    {
        Harness.Login("shop2");
        var player = PlayerMgr.Instance.Player;
        var before = player.GetShop(1).Values.Select(e => e.Token).ToList();
        long now = TimeUtil.GetTime();
        Harness.Server.Push("shop2", p =>
        {
            p.Profile.Set("money", 50);
            // Both stamps are backdated one second past their spans: 10800000 ms is 3 hours for
            // the market, and 2 × 86400000 ms is 2 days for the pool.
            p.Profile.Set("mShopTime", now - 10800000L - 1000);
            p.Profile.Set("lotTime", now - 2 * 86400000L - 1000);
        });
        DlgMgr.Instance.ShowDlg("ShopDlg", DlgGroup.Bottom);
        EngineLoop.Click("RefreshBtn");
        // The paid refresh is refused at 50 money, yet the goods below are new, so the timed
        // turnover happened by itself.
        EngineLoop.Click("btnOK");
        Assert.Contains("txtMsg \"银两不足\"", EngineLoop.Show());
        Assert.Equal(50, player.Profile.Money);
        Assert.Empty(player.GetShop(1).Values.Select(e => e.Token).Intersect(before));
        // The market's new refresh time is the current time, within 10 s of now.
        Assert.InRange(player.Profile.LastMoneyShopRefreshTime, now, now + 10000);
        Assert.Equal(3, player.Profile.LotteryType);
        // The pool's switch time moves on by exactly its span from the old stamp rather than to
        // now: (now − 2 days − 1000) + 2 days = now − 1000.
        Assert.Equal(now - 1000, player.Profile.LotterySwitchTime);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AGoodIsBoughtForItsPriceIntoTheBagOnceAndNotWithoutTheMoney()
    {
        Harness.Login("shop3");
        var player = PlayerMgr.Instance.Player;
        // Takes the lowest-id good of each shop; money is set to exactly its price and gems to one
        // more than the gem good's price.
        var good = player.GetShop(1).Values.Cast<ShopData>().Select(d => d.Info).OrderBy(i => i.goods).First();
        var gemGood = player.GetShop(0).Values.Cast<ShopData>().Select(d => d.Info).OrderBy(i => i.goods).First();
        Harness.Server.Push("shop3", p => { p.Profile.Set("money", good.cost_num); p.Profile.Set("gem", gemGood.cost_num + 1); });
        Assert.True(EngineLoop.RunUntil(() => player.Profile.Gem == gemGood.cost_num + 1, 5));
        int had = player.StuffMgr.GetStuffTotalCount(good.goods), hadGem = player.StuffMgr.GetStuffTotalCount(gemGood.goods);
        DlgMgr.Instance.ShowDlg("ShopDlg", DlgGroup.Bottom);
        EngineLoop.Click("Content/Item#1");
        EngineLoop.Click("btnbuy");
        // Paying the exact price leaves 0; the bought good leaves the list and the bag gains one.
        Assert.Contains("MoneyBox/Money \"0\"", EngineLoop.Show());
        Assert.Equal(ServerGoods("shop3", 1), ShownGoods());
        Assert.DoesNotContain(Game.Config.ConfigMgr.Instance.GetItemInfo(good.goods).name, ShownGoods());
        Assert.Equal(had + 1, player.StuffMgr.GetStuffTotalCount(good.goods));
        EngineLoop.Click("Content/Item#1");
        EngineLoop.Click("btnbuy");
        Assert.Contains("txtMsg \"银两不足\"", EngineLoop.Show());
        // The refused buy changes nothing: three goods remain.
        Assert.Equal(3, player.GetShop(1).Values.Count());
        // The server alone drops the lowest-id good; the buy tapped next is answered with the
        // sold-out message.
        string token = player.GetShop(1).Values.Cast<ShopData>().OrderBy(d => d.Info.goods).First().Token;
        Harness.Server.Push("shop3", p => p.GetShop(1).Remove(token));
        EngineLoop.Click("btnbuy");
        Assert.Contains("txtMsg \"该商品已售出\"", EngineLoop.Show());
        EngineLoop.Click("btnclose");
        // Tg0 switches to the shop of type 0, whose goods are paid in gems.
        EngineLoop.Click("Tg0");
        EngineLoop.Click("Content/Item#1");
        EngineLoop.Click("btnbuy");
        // cost_num + 1 gems less cost_num leaves 1, and the buy button is gone afterwards.
        Assert.Contains("GemBox/Gem \"1\"", EngineLoop.Show());
        Assert.DoesNotContain("btnbuy", EngineLoop.Show());
        Assert.Equal(hadGem + 1, player.StuffMgr.GetStuffTotalCount(gemGood.goods));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AnotherPlayersLineShowsOnTheChatScreenWithTheSendersName()
    {
        LoginNamed("chat1", "甲");
        // The chat manager is initialised and the big chat dialog filled before any message
        // arrives.
        ChatMgr.Instance.Init();
        DlgMgr.Instance.ShowDlg("ChatDlg", DlgGroup.Bottom).GetComponent<ChatBigDlg>().ShowData();
        // A second client on its own session plays the other player.
        var (gs, replies) = Harness.OtherClient("chat2", "乙");
        gs.Send((ushort)CMDCode.ChatCross, 3, new Dbase("args", new Dbase("msg", "有人吗")) { ["_p1"] = 2 });
        // Take blocks until the other client's reply arrives, then the screen is polled.
        replies.Take();
        // A line from another player is shown under OtherItem; the player's own line below is
        // shown under MyItem.
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.Show().Contains("OtherItem/InfoTxt \"有人吗\""), 5));
        Assert.Contains("OtherItem/NameTxt \"乙\"", EngineLoop.Show());
        EngineLoop.Type("InputBox", "在");
        EngineLoop.Click("btnSend");
        Assert.True(EngineLoop.RunUntil(() => EngineLoop.Show().Contains("MyItem/InfoTxt \"在\""), 5));
        Assert.Contains("MyItem/NameTxt \"甲\"", EngineLoop.Show());
        // The store read with GetMsg(20) then holds both lines, the received one and the sent one.
        Assert.Equal(2, ChatMgr.Instance.GetMsg(20).Count);
        Assert.Empty(EngineLoop.Errors);
    }
}

public class NeiliFightTests
{
    /// <summary>
    /// Turns flat id and neili pairs into fight entries at level 1; Side(2001, 300, 2002, 100)
    /// gives two entries.
    /// </summary>
    private static List<Dbase> Side(params int[] idAndNeili)
    {
        var lst = new List<Dbase>();
        for (int i = 0; i < idAndNeili.Length; i += 2)
            lst.Add(new Dbase("id", idAndNeili[i]) { ["lvl"] = 1, ["nl"] = idAndNeili[i + 1] });
        return lst;
    }

    [Fact]
    public void AFightPlaysToItsEndAndSkipEndsItAtOnce()
    {
        ShopTests.LoginNamed("nlfight1", "甲");
        var dlg = DlgMgr.Instance.ShowDlg("NeiliFightDlg", DlgGroup.Middle).GetComponent<NeiliFightDlg>();
        int done = 0;
        // The right side's neili sums to 300 + 100 = 400, the total its bar shows at the end.
        dlg.SetData(Side(1111, 500), Side(2001, 300, 2002, 100), () => done++);
        EngineLoop.Wait(1.5f);
        string screen = EngineLoop.Show();
        Assert.Contains("Hero_L/Name \"甲\"", screen);
        Assert.Contains("tfRHeroList/Hero_R/Name \"山贼喽啰\"", screen);
        Assert.Contains("tfRHeroList/Hero_R/Name \"山贼头目\"", screen);
        // The fight plays out unaided; done counts how often the end callback runs.
        Assert.True(EngineLoop.RunUntil(() => done == 1, 15));
        Assert.False(dlg.gameObject.activeSelf);
        // The left side ends at 92 of its 500, and the right side is drained to 0 of 400.
        Assert.Equal("92/500", dlg.transform.Find("HP_L/Num").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("0/400", dlg.transform.Find("HP_R/Num").GetComponent<UnityEngine.UI.Text>().text);

        // The same dialog instance is reactivated and reused for a second fight.
        dlg.gameObject.SetActive(true);
        dlg.SetData(Side(1111, 500), Side(2001, 300), () => done++);
        // Skip runs the end callback at once, within the click, and hides the dialog.
        EngineLoop.Click("btnSkip");
        Assert.Equal(2, done);
        Assert.False(dlg.gameObject.activeSelf);
        EngineLoop.Wait(1.5f);
        // Waiting out a fight's time afterwards does not run the callback a second time.
        Assert.Equal(2, done);
        Assert.Empty(EngineLoop.Errors);
    }
}

public class LotteryTests
{
    [Fact]
    public void TenDrawsArePaidShownAndInTheBagOrRefusedWithoutGems()
    {
        Harness.Login("lot1");
        var player = PlayerMgr.Instance.Player;
        DlgMgr.Instance.ShowDlg("LotteryDlg", DlgGroup.Middle);
        Assert.DoesNotContain("TenPanel", EngineLoop.Show());
        // With the fresh account's gems, the camp ten-draw is refused and the panel stays closed.
        EngineLoop.Click("CampTenBtn");
        Assert.Contains("txtMsg \"元宝不足\"", EngineLoop.Show());
        Assert.DoesNotContain("TenPanel", EngineLoop.Show());
        Harness.Server.Push("lot1", p => p.Profile.Set("gem", 3000));
        EngineLoop.Click("CampTenBtn");
        // The ten-draw takes LotteryCampTenCost at once, and its panel offers another draw at the
        // same price.
        Assert.Equal(3000 - GlobalConst.LotteryCampTenCost, player.Profile.Gem);
        Assert.Contains("TenPanel/TenBtn/CostTxt \"" + GlobalConst.LotteryCampTenCost + "\"", EngineLoop.Show());
        // Bag totals per item id and hero ids are taken before the second ten-draw, so its rewards
        // can be told apart from the first's.
        var before = player.StuffMgr.Values.GroupBy(st => st.id).ToDictionary(g => g.Key, g => g.Sum(st => st.Count));
        var heroesBefore = player.HeroMgr.Values.Select(h => h.id).ToList();
        EngineLoop.Click("TenPanel/TenBtn");
        Assert.Equal(3000 - 2 * GlobalConst.LotteryCampTenCost, player.Profile.Gem);
        // Only lines under /Slots/ belong to the result panel; names and nums are read in slot
        // order, so index i is the same slot in both.
        var shown = EngineLoop.Show().Split('\n').Where(l => l.Contains("/Slots/")).ToList();
        var names = shown.Where(l => l.Contains("BonusItem/Name")).Select(l => l.Split('"')[1]).ToList();
        var nums = shown.Where(l => l.Contains("BonusItem/Num")).Select(l => int.Parse(l.Split('"')[1])).ToList();
        Assert.Equal(10, names.Count);
        var cfg = Game.Config.ConfigMgr.Instance;
        foreach (int id in new[] { 7, 101, 201, 401, 402, 403 })
        {
            // Sums the counts of every slot that shows this item's name; the bag must grow by
            // exactly that.
            int got = Enumerable.Range(0, 10).Where(i => names[i] == cfg.GetItemInfo(id).name).Sum(i => nums[i]);
            Assert.Equal((before.ContainsKey(id) ? before[id] : 0) + got, player.StuffMgr.GetStuffTotalCount(id));
        }
        // A hero is owned afterwards exactly when it was drawn now or owned before.
        foreach (int id in new[] { 1111, 1211, 1411, 1511, 1711, 1811 })
            Assert.Equal(names.Contains(cfg.GetHeroInfo(id).name) || heroesBefore.Contains(id), player.HeroMgr.Values.Any(h => h.id == id));
        // Every tenth draw comes from the heroes' loot.
        Assert.Contains(names[9], new[] { "林青云", "沈飞霜", "顾长风", "柳如烟" });
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void OneDrawShowsItsReward()
    {
        Harness.Login("lot3");
        Harness.Server.Push("lot3", p => p.Profile.Set("gem", 3000));
        DlgMgr.Instance.ShowDlg("LotteryDlg", DlgGroup.Middle);
        EngineLoop.Click("OneBtn");
        // A single draw costs a tenth of LotteryTenCost.
        Assert.Equal(3000 - GlobalConst.LotteryTenCost / 10, PlayerMgr.Instance.Player.Profile.Gem);
        Assert.Single(EngineLoop.Show().Split('\n').Where(l => l.Contains("OnePanel/Content/BonusItem/Name")));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void SwitchingThePoolShowsTheNewCamp()
    {
        Harness.Login("lot2");
        DlgMgr.Instance.ShowDlg("LotteryDlg", DlgGroup.Middle);
        // Clicking the greyed west pool asks for confirmation, and btnOK makes the switch.
        EngineLoop.Click("West/GrayOb");
        EngineLoop.Click("btnOK");
        string screen = EngineLoop.Show();
        Assert.Contains("CampTxt \"— 当前卡池：【西】\"", screen);
        // After the switch, the west control is gone, the east one is the greyed clickable one,
        // and the server stores LotteryType 2.
        Assert.Contains("East/GrayOb [Button]", screen);
        Assert.DoesNotContain("West/GrayOb", screen);
        Assert.Equal(2, Harness.Server.FindAccount("lot2").Player.Profile.LotteryType);
        Assert.Empty(EngineLoop.Errors);
    }
}

public class SectTests
{
    [Fact]
    public void ALockedButtonShowsItsTipAndAnOpenOneItsScreen()
    {
        Harness.Login("sect1");
        var sect = DlgMgr.Instance.ShowDlg("DlgMenpai", DlgGroup.Middle).GetComponent<DlgMenpai>();
        // SetData builds the buttons from the current stage; it is called again below after the
        // stage changes.
        sect.SetData();
        // Before the unlock stage, the market button only shows its tip: no shop opens and the
        // survey button is absent.
        EngineLoop.Click("btnMarket");
        string screen = EngineLoop.Show();
        Assert.Contains("txtMsg \"完成第一章 第二关可解锁【集市】\"", screen);
        Assert.DoesNotContain("ShopDlg", screen);
        Assert.DoesNotContain("btnJoinResearch", screen);
        EngineLoop.Click("btnSkill");
        Assert.Contains("SkillListDlg/List/tfContainer/Ctrl/SkillItem/frame/head [Image Icons/Skill/1001]", EngineLoop.Show());
        EngineLoop.Click("SkillItem/frame");
        Assert.Contains("DlgSkillInfo", EngineLoop.Show());
        // Opening a skill's info leaves every skill the player has marked as checked.
        Assert.All(PlayerMgr.Instance.Player.SkillMgr.Values, sk => Assert.True(sk.IsCheck));

        // Raising the main stage to GlobalConst.ResearchUnlock opens the market and its survey
        // button.
        Harness.Server.Push("sect1", p => p.Profile.Set("mstage", GlobalConst.ResearchUnlock));
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.MainStage == GlobalConst.ResearchUnlock, 5));
        sect.SetData();
        Assert.Contains("DlgMenpai/btnMarket/redpoint [Image UI/redpoint]", EngineLoop.Show());
        EngineLoop.Click("btnMarket");
        Assert.Contains("ShopDlg/Tabs/Tg1 [Toggle on]", EngineLoop.Show());
        EngineLoop.Click("btnJoinResearch");
        // Joining the survey is stored on the server as 1, and a second join is refused.
        Assert.Equal(1, Harness.Server.FindAccount("sect1").Player.Profile.Data.QueryInt("survey"));
        EngineLoop.Click("btnJoinResearch");
        Assert.Contains("txtMsg \"已参与过问卷调查\"", EngineLoop.Show());
        Assert.Empty(EngineLoop.Errors);
    }
}
