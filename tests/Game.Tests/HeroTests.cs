/*
 * Exercises hero equipment, enhancement, item use, code redemption and item sources through the
 * client screens. It also sends the same actions straight to the server to check its refusals.
 * Screen tests launch a fresh game per account and check the text from EngineLoop.Show plus the
 * server's PlayerData. The direct tests log in without the UI and send request ids through
 * GameSession, waiting on each reply. Every refusal case also checks that money, item counts,
 * equipment level and the hero's equipment are left as they started.
 */
using System.Linq;
using DraroTia;
using GameServer;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using Xunit;

public class HeroTests
{
    private static PlayerData Server(string account)
    {
        return Harness.Server.FindAccount(account).Player;
    }

    /// <summary>
    /// First throws when the player holds no stuff with this id, so callers ask only for items the
    /// account has.
    /// </summary>
    private static Stuff Item(PlayerData p, int id)
    {
        return p.StuffMgr.Values.First(s => s.id == id);
    }

    /// <summary>
    /// The bag opened from the main screen, and the click on the row of item id.
    /// </summary>
    private static void ClickInBag(int id)
    {
        EngineLoop.Click("btnBag");
        // Reads the bag rows in child order to find the row that holds this id.
        var rows = DlgMgr.Instance.FindDlg("PackDlg").transform.Find("tfContainer").Cast<Transform>().ToList();
        // The #n selector counts from 1, so the zero-based index from FindIndex gets 1 added.
        EngineLoop.Click("tfContainer/Ctrl/StuffItem/frame#" + (rows.FindIndex(t => t.GetComponent<StuffItemCtrl>().stuffID == id) + 1));
    }

    [Fact]
    public void PutAnEquipmentOnTheHeroAndTakeItOff()
    {
        Harness.Launch("h_equip");
        EngineLoop.Click("btnHero");
        // 林青云 at level 1: attack 110 and agility 35, plus the trained 10 each
        Assert.Contains("heroprop/attack/val \"120\"", EngineLoop.Show());
        EngineLoop.Click("e1/btn");
        EngineLoop.Click("btnwear");
        string screen = EngineLoop.Show();
        Assert.Contains("e1/equip/frame/head [Image Icons/Item/1001]", screen);
        // Wearing item 1001 in slot e1 adds 30 attack, taking it from 120 to 150.
        Assert.Contains("heroprop/attack/val \"150\"", screen);
        Assert.Contains("heroprop/bingqi/val \"65\"", screen);
        Assert.Contains("攻击+30", screen);
        Assert.Contains("txtScore \"50\"", screen); // 铁剑's 战斗力 in the top bar
        Hero hero = Server("h_equip").HeroMgr.Values.First();
        // The server ties the equipment to the hero by setting its htoken to the hero's token.
        Assert.Equal(hero.Token, Item(Server("h_equip"), 1001).htoken);

        EngineLoop.Click("e1/btn");
        Assert.Contains("DlgEquipInfo/Panel/wear \"已装备\"", EngineLoop.Show());
        EngineLoop.Click("btntakeoff");
        screen = EngineLoop.Show();
        Assert.DoesNotContain("e1/equip", screen);
        // Taking the item off returns attack to 120 and the score to 0, and the server's hero no
        // longer has equipment in slot 1.
        Assert.Contains("heroprop/attack/val \"120\"", screen);
        Assert.Contains("txtScore \"0\"", screen);
        Assert.False(hero.HasEquip(1));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void EnhanceAnEquipmentWithTwoMaterials()
    {
        Harness.Launch("h_enh");
        PlayerData p = PlayerMgr.Instance.Player;
        ClickInBag(1001);
        EngineLoop.Click("DlgEquipInfo/Panel/btnenhance");
        EngineLoop.Click("btnenhance");
        // Enhancing with no material chosen is refused with a tip.
        Assert.Contains("\"请选择强化材料！\"", EngineLoop.Show());

        // 布衣 picked by hand, then quick select: the 强化石 alone cover level 1, and 布衣 is let go
        EngineLoop.Click("matlist/Ctrl/StuffItem/frame#2");
        EngineLoop.Click("btnquickselect");
        Assert.Contains("money \"200/1000\"", EngineLoop.Show());
        // the stack of 20 强化石 (200 exp) and the 布衣 (50): 250 exp for 250 money, level 1 at 100
        EngineLoop.Click("matlist/Ctrl/StuffItem/frame#2");
        Assert.Contains("money \"250/1000\"", EngineLoop.Show());
        EngineLoop.Click("btnenhance");
        string screen = EngineLoop.Show();
        Assert.Contains("nowlevel \"强化等级：1\"", screen);
        // Of the 250 exp, level 1 takes 100, which leaves 150 toward the 200 needed for the next
        // level.
        Assert.Contains("progressTxt \"150 / 200\"", screen);
        PlayerData s = Server("h_enh");
        // On the server, item 1001 is at level 1 with 250 exp, and money is 1000 - 250 = 750. Both
        // materials, ids 7 and 1003, are gone, and statistic 35 reads 1.
        Assert.Equal(new[] { 1, 250, 750, 0, 0, 1 }, new[] { Item(s, 1001).Level, Item(s, 1001).Exp, s.Profile.Money,
            s.StuffMgr.GetStuffTotalCount(7), s.StuffMgr.GetStuffTotalCount(1003), s.GrowProfile.GetStatisticData("35") });
        Assert.Equal(750, p.Profile.Money);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void UseItemsFromTheBagOnceAndAllAtOnce()
    {
        Harness.Launch("h_use");
        // Sets fatigue to 100 and adds three of item 501. Settle then lets the client receive the
        // push.
        Harness.Server.Push("h_use", p =>
        {
            p.Profile.Set("fatigue", 100);
            GameServer.StandInServer.AddItem(p, 501, 3);
        });
        EngineLoop.Settle();
        ClickInBag(201);
        EngineLoop.Click("btnuse");
        string screen = EngineLoop.Show();
        Assert.Contains("BonusItem/Name \"疲劳度\"", screen);
        Assert.Contains("BonusItem/Num \"-20\"", screen);
        // After one use, txtnum shows 4 / 1, so four of item 201 remain; one use lowers fatigue by
        // 20.
        Assert.Contains("txtnum \"4 / 1\"", screen);
        EngineLoop.Click("btnbatchuse");
        // A batch use takes the other four at once for -80, so fatigue is 100 - 20 - 80 = 0 and
        // the row leaves the bag.
        Assert.Contains("BonusItem/Num \"-80\"", EngineLoop.Show());
        Assert.Equal(0, Server("h_use").StuffMgr.GetStuffTotalCount(201));
        Assert.Equal(0, Server("h_use").Profile.Fatigue);
        Assert.Null(DlgMgr.Instance.FindDlg("PackDlg").transform.Find("tfContainer").Cast<Transform>()
            .FirstOrDefault(t => t.GetComponent<StuffItemCtrl>().stuffID == 201));

        ClickInBag(501);
        EngineLoop.Click("btnuse");
        // Holding only three of item 501 is not enough, so the use is refused and the server count
        // stays at 3.
        Assert.Contains("\"数量不足\"", EngineLoop.Show());
        Assert.Equal(3, Server("h_use").StuffMgr.GetStuffTotalCount(501));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ACodeIsRedeemedOnceAndRefusedTheSecondTime()
    {
        Harness.Launch("h_code");
        EngineLoop.Click("btnHero");
        // The same code is entered twice. The first grants 300 gem and the second is refused, so
        // the gem count stays at 300 on both sides.
        for (int i = 0; i < 2; i++)
        {
            EngineLoop.Click("btnCDKey");
            EngineLoop.Type("ipfInput", "XINSHOU");
            EngineLoop.Click("btnOK");
        }
        string screen = EngineLoop.Show();
        Assert.Contains("BonusItem/Name \"元宝\"", screen);
        Assert.Contains("\"这个密令已经用过了\"", screen);
        Assert.Equal(300, Server("h_code").Profile.Gem);
        Assert.Equal(300, PlayerMgr.Instance.Player.Profile.Gem);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void HowToGetListsAnItemsSourcesAndASourceJumpsToItsScreen()
    {
        Harness.Launch("h_route");
        ClickInBag(7);
        EngineLoop.Click("btnget");
        Assert.Contains("HowToGetDlg/Panel/name \"强化石\"", EngineLoop.Show());
        var rows = DlgMgr.Instance.FindDlg("HowToGetDlg").transform.Find("Panel/container").Cast<Transform>().ToList();
        Assert.Equal(new[] { "闯荡江湖", "集市", "签到" }, rows.Select(r => r.Find("way").GetComponent<UnityEngine.UI.Text>().text));
        // The third row jumps to SignDlg and closes HowToGetDlg.
        EngineLoop.Click("btnJump#3");
        Assert.False(DlgMgr.Instance.FindDlg("HowToGetDlg").activeSelf);
        Assert.True(DlgMgr.Instance.FindDlg("SignDlg").activeSelf);
        Assert.Empty(EngineLoop.Errors);
    }

    private static Dbase Send(GameSession session, int id, Dbase args)
    {
        Dbase res = null;
        session.SendAsyn((ushort)id, args, r => res = r);
        Assert.True(EngineLoop.RunUntil(() => res != null, 5));
        return res;
    }

    /// <summary>
    /// Each row gives a request id, the item whose token fills the arguments (0 means none, with an
    /// empty token), and the expected refusal.
    /// </summary>
    [Theory]
    [InlineData(3102, 1003, "该装备不能穿在这个栏位")]
    [InlineData(3105, 0, "该栏位没有装备")]
    [InlineData(3200, 0, "请选择强化材料！")]
    [InlineData(3200, 7, "银两不足")]
    [InlineData(3350, 201, "当前没有疲劳")]
    [InlineData(3351, 501, "数量不足")]
    public void TheServerRefusesWhatTheRulesForbidAndChangesNothing(int id, int item, string desc)
    {
        GameSession session = Harness.Login("h_rules");
        Harness.Server.Push("h_rules", p =>
        {
            p.Profile.Set("money", 100);
            StandInServer.AddItem(p, 501, 3);
        });
        PlayerData s = Server("h_rules");
        string hero = s.HeroMgr.GetHeroToken(), sword = Item(s, 1001).Token, tok = item == 0 ? "" : Item(s, item).Token;
        // Fills every field any of these requests reads. Request 3105 gets the hero's token as
        // token, and 3200 gets the sword as etoken with the item as mat.
        var args = new Dbase("index", 1) { ["token"] = id == 3105 ? hero : tok, ["htoken"] = hero, ["etoken"] = id == 3200 ? sword : tok, ["mat"] = tok };
        Assert.Equal(desc, RpcResponseUtil.Desc(Send(session, id, args)));
        // None of the refusals changes anything: money stays 100, item counts stay 20, 5 and 3,
        // the sword is at level 0, and the hero has no equipment.
        Assert.Equal(new[] { 100, 20, 5, 3, 0, 0 }, new[] { s.Profile.Money, s.StuffMgr.GetStuffTotalCount(7),
            s.StuffMgr.GetStuffTotalCount(201), s.StuffMgr.GetStuffTotalCount(501), Item(s, 1001).Level, s.HeroMgr.Values.First().Equip.Count });
    }

    [Fact]
    public void ABatchOfHeroCardsBringsNewHeroesAndOneOfNeiliPillsTakesThemAll()
    {
        GameSession session = Harness.Login("h_batch");
        Harness.Server.Push("h_batch", p => StandInServer.AddItem(p, 501, 25));
        PlayerData s = Server("h_batch");
        // Using item 501 once with 25 held lists the heroes it brought. Two of them differ from
        // hero 1111.
        var heroes = Send(session, 3351, new Dbase("token", Item(s, 501).Token)).QueryDbaseList("result");
        Assert.Equal(2, heroes.Select(b => b.QueryInt("para")).Where(h => h != 1111).Distinct().Count());
        // Afterwards the player has three heroes and five of item 501 left.
        Assert.Equal(new[] { 3, 5 }, new[] { s.HeroMgr.Values.Count(), s.StuffMgr.GetStuffTotalCount(501) });

        var neili = Send(session, 3351, new Dbase("token", Item(s, 101).Token)).QueryDbaseList("result");
        // A single use of item 101 takes the whole stack. It reports type 9 with 150, NeiliExp
        // becomes 150, and DrugTimes reads 3.
        Assert.Equal(new[] { 9, 150 }, new[] { neili[0].QueryInt("type"), neili[0].QueryInt("num") });
        Assert.Equal(new[] { 0, 150, 3 }, new[] { s.StuffMgr.GetStuffTotalCount(101), s.Profile.NeiliExp, s.Profile.DrugTimes });
    }
}
