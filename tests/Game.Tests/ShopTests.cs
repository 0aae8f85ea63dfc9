using System.Collections.Generic;
using System.Linq;
using DraroTia;
using GameServer;
using UnityEngine;
using Xunit;

public class ShopTests
{
    private static List<string> ServerGoods(string account, int type)
    {
        var shop = Harness.Server.FindAccount(account).Player.GetShop(type).Values.Cast<ShopData>();
        return shop.Select(d => Game.Config.ConfigMgr.Instance.GetItemInfo(d.Info.goods).name).OrderBy(n => n).ToList();
    }

    private static List<string> ShownGoods()
    {
        return EngineLoop.Show().Split('\n').Where(l => l.Contains("/Content/") && l.Contains("/Name ")).Select(l => l.Split('"')[1]).OrderBy(n => n).ToList();
    }

    [Fact]
    public void ARefreshIsPaidAndShowsNewGoodsUpToTenADay()
    {
        Harness.Login("shop1");
        Harness.Server.Push("shop1", p => p.Profile.Set("money", 10000));
        Assert.True(EngineLoop.RunUntil(() => PlayerMgr.Instance.Player.Profile.Money == 10000, 5));
        DlgMgr.Instance.ShowDlg("ShopDlg", DlgGroup.Bottom);
        Assert.Equal(ServerGoods("shop1", 1), ShownGoods());
        var before = PlayerMgr.Instance.Player.GetShop(1).Values.Select(e => e.Token).ToList();
        EngineLoop.Click("RefreshBtn");
        Assert.Contains("是否花费100银两刷新集市", EngineLoop.Show());
        EngineLoop.Click("btnOK");
        Assert.Equal(9900, PlayerMgr.Instance.Player.Profile.Money);
        Assert.Equal(ServerGoods("shop1", 1), ShownGoods());
        Assert.Empty(PlayerMgr.Instance.Player.GetShop(1).Values.Select(e => e.Token).Intersect(before));
        Assert.Contains("txtRefreshTimes \"1/10\"", EngineLoop.Show());
        for (int i = 2; i <= 10; i++)
        {
            EngineLoop.Click("RefreshBtn");
            EngineLoop.Click("btnOK");
        }
        Assert.Equal(10000 - 5500, PlayerMgr.Instance.Player.Profile.Money);
        EngineLoop.Click("RefreshBtn");
        Assert.Contains("银两集市每日最多手动刷新10次", EngineLoop.Show());
        Assert.Equal(10, Harness.Server.FindAccount("shop1").Player.GrowProfile.GetStatisticData("33"));
        Assert.Empty(EngineLoop.Errors);
    }
}
