using System.Linq;
using DraroTia;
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

    private static Stuff Item(PlayerData p, int id)
    {
        return p.StuffMgr.Values.First(s => s.id == id);
    }

    /// <summary>
    /// List items share their names, so the one to click is named apart for the click.
    /// </summary>
    private static void ClickItem(Component item, string child)
    {
        string name = item.name;
        item.name = "picked";
        EngineLoop.Click("picked/" + child);
        item.name = name;
    }

    /// <summary>
    /// The hero tab as MainDlg's hero button opens it.
    /// </summary>
    private static void OpenHeroTab()
    {
        DlgMgr.Instance.ShowDlg("Hero/DlgHeroInfo", DlgGroup.Bottom).GetComponent<DlgHeroInfo>()
            .SetData(PlayerMgr.Instance.Player.HeroMgr.GetHeroToken(), true, true);
        EngineLoop.Settle();
    }

    /// <summary>
    /// The bag as MainDlg's bag button opens it, and the click on the row of item id.
    /// </summary>
    private static void ClickInBag(int id)
    {
        DlgMgr.Instance.ShowDlg("PackDlg", DlgGroup.Bottom).GetComponent<PackDlg>().SetData();
        EngineLoop.Settle();
        var row = DlgMgr.Instance.FindDlg("PackDlg").transform.Find("tfContainer").Cast<Transform>()
            .First(t => t.GetComponent<StuffItemCtrl>().stuffID == id);
        ClickItem(row, "frame");
    }

    [Fact]
    public void PutAnEquipmentOnTheHeroAndTakeItOff()
    {
        Harness.Login("h_equip");
        OpenHeroTab();
        // 林青云 at level 1: attack 110 and agility 35, plus the trained 10 each
        Assert.Contains("heroprop/attack/val \"120\"", EngineLoop.Show());
        EngineLoop.Click("e1/btn");
        EngineLoop.Click("btnwear");
        string screen = EngineLoop.Show();
        Assert.Contains("e1/equip/frame/head [Image Icons/Item/1001]", screen);
        Assert.Contains("heroprop/attack/val \"150\"", screen);
        Assert.Contains("heroprop/bingqi/val \"65\"", screen);
        Assert.Contains("攻击+30", screen);
        Hero hero = Server("h_equip").HeroMgr.Values.First();
        Assert.Equal(hero.Token, Item(Server("h_equip"), 1001).htoken);

        EngineLoop.Click("e1/btn");
        Assert.Contains("DlgEquipInfo/Panel/wear \"已装备\"", EngineLoop.Show());
        EngineLoop.Click("btntakeoff");
        screen = EngineLoop.Show();
        Assert.DoesNotContain("e1/equip", screen);
        Assert.Contains("heroprop/attack/val \"120\"", screen);
        Assert.False(hero.HasEquip(1));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void EnhanceAnEquipmentWithTwoMaterials()
    {
        Harness.Login("h_enh");
        PlayerData p = PlayerMgr.Instance.Player;
        string sword = Item(p, 1001).Token;
        ClickInBag(1001);
        EngineLoop.Click("DlgEquipInfo/Panel/btnenhance");
        EngineLoop.Click("btnenhance");
        Assert.Contains("\"请选择强化材料！\"", EngineLoop.Show());

        // the stack of 20 强化石 (200 exp) and the 布衣 (50): 250 exp for 250 money, level 1 at 100
        foreach (var mat in DlgMgr.Instance.FindDlg("Hero/DlgEnhance").transform.Find("Panel/matlist").Cast<Transform>())
            ClickItem(mat, "frame");
        Assert.Contains("money \"250/1000\"", EngineLoop.Show());
        EngineLoop.Click("btnenhance");
        string screen = EngineLoop.Show();
        Assert.Contains("nowlevel \"强化等级：1\"", screen);
        Assert.Contains("progressTxt \"150 / 200\"", screen);
        PlayerData s = Server("h_enh");
        Assert.Equal(new[] { 1, 250, 750, 0, 0, 1 }, new[] { Item(s, 1001).Level, Item(s, 1001).Exp, s.Profile.Money,
            s.StuffMgr.GetStuffTotalCount(7), s.StuffMgr.GetStuffTotalCount(1003), s.GrowProfile.GetStatisticData("35") });
        Assert.Equal(750, p.Profile.Money);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void UseItemsFromTheBagOnceAndAllAtOnce()
    {
        Harness.Login("h_use");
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
        Assert.Contains("txtnum \"4 / 1\"", screen);
        EngineLoop.Click("btnbatchuse");
        Assert.Contains("BonusItem/Num \"-80\"", EngineLoop.Show());
        Assert.Equal(0, Server("h_use").StuffMgr.GetStuffTotalCount(201));
        Assert.Equal(0, Server("h_use").Profile.Fatigue);
        Assert.Null(DlgMgr.Instance.FindDlg("PackDlg").transform.Find("tfContainer").Cast<Transform>()
            .FirstOrDefault(t => t.GetComponent<StuffItemCtrl>().stuffID == 201));

        ClickInBag(501);
        EngineLoop.Click("btnuse");
        Assert.Contains("\"数量不足\"", EngineLoop.Show());
        Assert.Equal(3, Server("h_use").StuffMgr.GetStuffTotalCount(501));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ACodeIsRedeemedOnceAndRefusedTheSecondTime()
    {
        Harness.Login("h_code");
        OpenHeroTab();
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
}
