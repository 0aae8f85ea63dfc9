/*
 * Checks the client PlayerData built at login against the server's copy. It also follows pushed
 * changes through property listeners and registered sync routines. The rule helpers in
 * bnCommonHelper are tested on players assembled locally by the Player helper, so no session is
 * needed for them.
 */
using System.Collections.Generic;
using DraroTia;
using DraroTia.Business;
using GameServer;
using Swift.Lib;
using UnityEngine;
using Xunit;

public class ModelTests
{
    [Fact]
    public void LoginBuildsTheWholeModelFromTheServersPlayer()
    {
        Harness.Login("m1");
        PlayerData client = PlayerMgr.Instance.Player, server = Harness.Server.FindAccount("m1").Player;
        // The profile's serialized data must match the server's text-for-text.
        Assert.Equal(server.Profile.Data.ToString(), client.Profile.Data.ToString());
        Assert.Equal(1000, client.Profile.Money);
        Hero hero = client.HeroMgr.Query(client.HeroMgr.GetHeroToken());
        Assert.Equal(1111, hero.id);
        Assert.Equal(server.HeroMgr.Query(hero.Token).HP, hero.HP);
        Assert.True(hero.HP > client.Profile.QiXue);
        Assert.Equal(20, client.StuffMgr.GetStuffTotalCount(7));
        Assert.Equal(2, client.StuffMgr.GetEquips(true).Count);
        Assert.Equal(1, client.SkillMgr.GetSkill_gid(1001).level);
        Assert.Equal(1, client.GrowProfile.GetSkillFloor(1));
    }

    [Fact]
    public void ServerChangesReachListenersAndSyncRoutines()
    {
        Harness.Login("m2");
        PlayerData client = PlayerMgr.Instance.Player;
        var heard = new List<string>();
        client.Profile.AddListener("money", (o, n) => heard.Add("money " + o + "->" + n));
        // The sync routine registered under 0 and "test" logs the type name of each dirty object
        // it sees. It appends " new" when the dirty set contains "token" and " gone" when the
        // dirty set is empty.
        IDirtyObject.RegisterSyncRoutine(0, "test", (d, db, dirty) => heard.Add(d.GetType().Name + (dirty.ContainsKey("token") ? " new" : dirty.Count == 0 ? " gone" : "")));
        Harness.Server.Push("m2", p =>
        {
            p.Profile.Set("money", 1500);
            StandInServer.AddReward(p, 22, 2, 102);
            StandInServer.TakeItem(p, 202, 1);
        });
        // The loop waits for at least four entries, then unregisters the routine before asserting
        // so later pushes add nothing more.
        Assert.True(EngineLoop.RunUntil(() => heard.Count >= 4, 5));
        IDirtyObject.UnregisterSyncRoutine(0, "test");
        // The expected order is the money listener first, then the profile sync, then the added
        // stuff, then the removed stuff.
        Assert.Equal(new[] { "money 1000->1500", "PlayerProfile", "Stuff new", "Stuff gone" }, heard);
        Assert.Equal(2, client.StuffMgr.GetStuffTotalCount(102));
        Assert.Equal(0, client.StuffMgr.GetStuffTotalCount(202));
    }

    /// <summary>
    /// Builds a PlayerData locally from age, mstage, a GrowProfile "stt" Dbase, a fixed skf of
    /// {"1":1}, and items given as id,count pairs. AddReward takes the count before the id, so
    /// items 401,1,402,1 add one 401 and one 402.
    /// </summary>
    private static PlayerData Player(int age, int mainStage, Dbase stt, params int[] items)
    {
        var p = new PlayerData();
        p.Profile.Set("age", age);
        p.Profile.Set("mstage", mainStage);
        p.GrowProfile.Set("stt", stt);
        p.GrowProfile.Set("skf", new Dbase("1", 1));
        for (int i = 0; i < items.Length; i += 2)
            StandInServer.AddReward(p, 22, items[i + 1], items[i]);
        return p;
    }

    [Fact]
    public void EnhanceLevelAndMoneyFollowTheTotalExp()
    {
        int q;
        // EquipLevelCalc returns the level reached from the total exp and puts the remainder in q.
        // For example, 350 gives level 2 with 50 left over. 99999 gives level 5 with 99999-1500
        // left, so 1500 is what the capped level uses up.
        Assert.Equal(0, bnCommonHelper.EquipLevelCalc(1, 1, 0, out q));
        Assert.Equal(0, q);
        Assert.Equal(2, bnCommonHelper.EquipLevelCalc(1, 1, 350, out q));
        Assert.Equal(50, q);
        Assert.Equal(5, bnCommonHelper.EquipLevelCalc(1, 1, 99999, out q));
        Assert.Equal(99999 - 1500, q);
        Assert.Equal(350, bnCommonHelper.CalcMoneyOnEnhance(350));
    }

    [Fact]
    public void ShopSkillAndConditionRules()
    {
        // The refresh price is 100 with an empty stt and 300 when stt holds "33" at 2.
        Assert.Equal(100, bnCommonHelper.CalcShopRefreshPrice(Player(0, 0, new Dbase())));
        Assert.Equal(300, bnCommonHelper.CalcShopRefreshPrice(Player(0, 0, new Dbase("33", 2))));

        // Age 12 with mstage 260 and these items activates condition group 1, while age 11 with
        // the same stage does not.
        var p = Player(12, 260, new Dbase(), 401, 1, 402, 1);
        Assert.True(bnCommonHelper.IsCondGpActive(p, 1));
        Assert.False(bnCommonHelper.IsCondGpActive(Player(11, 260, new Dbase()), 1));
        Assert.True(bnCommonHelper.CanSkillLearned(p, 1001));
        Assert.False(bnCommonHelper.CanSkillLearned(p, 1002));
        Assert.False(bnCommonHelper.CanSkillLearned(p, 1033));
        // Once skill 1001 is applied, it can no longer be learned.
        p.SkillMgr.Apply(new Dbase("token", "s") { ["gid"] = 1001, ["lv"] = 1 });
        Assert.False(bnCommonHelper.CanSkillLearned(p, 1001));
    }

    [Fact]
    public void TrialChecksRankComboAndCategories()
    {
        var trial = Game.Config.ConfigMgr.Instance.GetTrialInfo(2);
        int rankNum, prob2, prob3;
        List<int> categories;
        // Trial 2 passes with these three skills, giving rankNum 2, prob2 4000 and categories
        // 1,2,2. Swapping in 1043 fails with prob2 2000, and a zero slot fails with rankNum 1.
        Assert.True(bnCommonHelper.CheckTrial(trial, new[] { 1001, 1002, 1038 }, out rankNum, out prob2, out prob3, out categories));
        Assert.Equal(2, rankNum);
        Assert.Equal(4000, prob2);
        Assert.Equal(new[] { 1, 2, 2 }, categories);
        Assert.False(bnCommonHelper.CheckTrial(trial, new[] { 1001, 1043, 1002 }, out rankNum, out prob2, out prob3, out categories));
        Assert.Equal(2000, prob2);
        Assert.False(bnCommonHelper.CheckTrial(trial, new[] { 1001, 1002, 0 }, out rankNum, out prob2, out prob3, out categories));
        Assert.Equal(1, rankNum);
    }
}
