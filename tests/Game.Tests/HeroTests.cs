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

    [Fact]
    public void EnhanceAnEquipmentWithTwoMaterials()
    {
        Harness.Login("h_enh");
        PlayerData p = PlayerMgr.Instance.Player;
        string sword = Item(p, 1001).Token;
        DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo").GetComponent<DlgEquipInfo>().SetData(sword);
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
}
