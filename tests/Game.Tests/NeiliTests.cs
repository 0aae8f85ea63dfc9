/*
 * Drives the neili dialog's pill, breathing and breakthrough flows by clicking and reading the
 * screen dump. It checks that server-side changes to neili exp and time reach the client. Raw
 * command ids are also sent to collect the server's refusal texts. Change and Shows are the shared
 * helpers: the first pushes a server edit and waits for a client-side predicate, the second polls
 * the dump for expected lines.
 */
using System;
using DraroTia;
using GameServer;
using Swift;
using Swift.Lib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class NeiliTests
{
    /// <summary>
    /// Reads PlayerMgr on every access, so it follows whichever player the latest login built.
    /// </summary>
    internal static PlayerData Client { get { return PlayerMgr.Instance.Player; } }

    /// <summary>
    /// A change on the server's player, once the client has it.
    /// </summary>
    internal static void Change(string account, Action<PlayerData> change, Func<bool> arrived)
    {
        Harness.Server.Push(account, change);
        // The predicate is what proves the push has reached the client. Without it, the asserts
        // would race the reply.
        Assert.True(EngineLoop.RunUntil(arrived, 5));
    }

    /// <summary>
    /// The screen shows every line (waiting a little for a reply's callback).
    /// </summary>
    internal static void Shows(params string[] lines)
    {
        // The RunUntil result is ignored on purpose: the asserts below name the first missing line
        // instead of failing on a bare timeout.
        EngineLoop.RunUntil(() => Array.TrueForAll(lines, EngineLoop.Show().Contains), 5);
        string show = EngineLoop.Show();
        foreach (string line in lines)
            Assert.Contains(line, show);
    }

    [Fact]
    public void APillAddsItsNeiliAndCountsAgainstTheDaysLimit()
    {
        Harness.Launch("n1");
        EngineLoop.Click("btnNeiLi");
        Shows("txtCount \"今日服用次数：0/4\"", "txtNum \"3\"");
        EngineLoop.Click("goDrugItem/imgIcon");
        // One pill moves the count from 0/4 to 1/4 and the stock from 3 to 2, and adds 50 exp on
        // the server.
        Shows("\"内力+50\"", "txtCount \"今日服用次数：1/4\"", "txtNum \"2\"", "needTxt \"50 / 100\"");
        Assert.Equal(50, Harness.Server.FindAccount("n1").Player.Profile.NeiliExp);

        // Setting drug to 4 fills the day's limit. A further pill is refused, and both the exp and
        // the stock stay unchanged.
        Change("n1", p => p.Profile.Set("drug", 4), () => Client.Profile.DrugTimes == 4);
        EngineLoop.Click("goDrugItem/imgIcon");
        Shows("txtMsg \"今日服用次数已用完\"");
        Assert.Equal(50, Client.Profile.NeiliExp);
        Assert.Equal(2, Client.StuffMgr.GetStuffTotalCount(101));
        EngineLoop.Click("btnOK");
        // Tapping the count shows the tip explaining when it resets.
        EngineLoop.Click("Drug/txtCount");
        Shows("\"每天早上8点或内力升阶重置服药次数\"");
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void HoldingOrQuickBreathingAddsACyclesNeiliWhileBreathsRemain()
    {
        Harness.Launch("n2");
        EngineLoop.Click("btnNeiLi");
        // A 0.5 hold is released too early and adds nothing. A 1.8 hold reaches 100%, and its
        // release adds 10 and leaves 2 of 3 breaths.
        EngineLoop.Down("btnBreathe");
        EngineLoop.Wait(0.5f);
        EngineLoop.Up("btnBreathe");
        Assert.Equal(0, Client.Profile.NeiliExp);
        EngineLoop.Down("btnBreathe");
        EngineLoop.Wait(1.8f);
        Shows("txtTiaoxiPro \"100%\"");
        EngineLoop.Up("btnBreathe");
        Shows("\"内力+10\"", "txtBreatheCnt \"(2/3)\"");
        Assert.Equal(10, Client.Profile.NeiliExp);

        // Giving item 99999 exposes the quick-breath button. Two quick uses spend the last two
        // breaths, bringing the server to 30, and then the button goes away.
        Change("n2", p => StandInServer.AddItem(p, 99999, 1), () => Client.StuffMgr.GetStuffTotalCount(99999) == 1);
        EngineLoop.Click("btnNeiLi");
        EngineLoop.Click("btnBreathQuick");
        EngineLoop.Click("btnBreathQuick");
        Shows("txtBreatheCnt \"(0/3)\"");
        Assert.Equal(30, Harness.Server.FindAccount("n2").Player.Profile.NeiliExp);
        Assert.DoesNotContain("btnBreathQuick", EngineLoop.Show());
        EngineLoop.Down("btnBreathe");
        EngineLoop.Wait(1.8f);
        EngineLoop.Up("btnBreathe");
        // With no breaths left, a full hold is refused and the exp stays at 30.
        Shows("txtMsg \"今日调息次数已用完\"");
        Assert.Equal(30, Client.Profile.NeiliExp);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void WithFullNeiliABreakthroughPaysItsItemAndShowsTheNewRow()
    {
        Harness.Launch("n3");
        // Row 4 with 850 exp and one 301 shows the row as full at 3/3. The breakthrough must
        // consume the 301 and move NeiliID to 5.
        Change("n3", p => { p.Profile.Set("nlid", 4); p.Profile.Set("nlexp", 850); StandInServer.AddItem(p, 301, 1); },
            () => Client.StuffMgr.GetStuffTotalCount(301) == 1);
        EngineLoop.Click("btnNeiLi");
        Shows("txtLevel \"练气后期\"", "txtSubLevel \"3/3\"");
        EngineLoop.Click("btnUpLevel");
        Shows("txtNow \"练气后期·3\"", "txtNext \"筑基初期·1\"", "txtCount \"1 / 1\"");
        EngineLoop.Click("Item/imgIcon");
        Shows("txtname \"洗髓丹\"", "txtnum \"1\"");
        EngineLoop.Click("btnclose");
        EngineLoop.Click("btnBreakOut");
        Shows("Now \"练气后期·3\"", "Next \"筑基初期·1\"", "txtGrow \"内力+10\"", "txtLevel \"筑基初期\"", "needTxt \"50 / 1200\"");
        Assert.Equal(5, Client.Profile.NeiliID);
        Assert.Equal(0, Harness.Server.FindAccount("n3").Player.StuffMgr.GetStuffTotalCount(301));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ADestroyedNeiliDialogNoLongerHearsTheExpChange()
    {
        Harness.Launch("n8");
        EngineLoop.Click("btnNeiLi");
        // Destroying the dialog and then changing the exp it listened to must log no error.
        UnityEngine.Object.Destroy(DlgMgr.Instance.FindDlg("NeiliDlg"));
        EngineLoop.Settle();
        Change("n8", p => p.Profile.Set("nlexp", 50), () => Client.Profile.NeiliExp == 50);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void NeiliGrowsByTheCyclesPassedUpToAHundredTimesTheRow()
    {
        Harness.Login("n4");
        // ExpTime is set 65000 back. The server credits one cycle (exp 20) and moves LastNeiliTime
        // only to start+60000, keeping the 5000 remainder for the next cycle.
        long start = TimeUtil.GetTime() - 65000;
        Change("n4", p => p.Profile.Set("nlTime", start), () => Client.Profile.NeiliExp == 20);
        Assert.Equal(start + 60000, Client.Profile.LastNeiliTime);
        // At 9995 the cycle's gain stops at 10000, yet the time still advances by exactly one
        // cycle.
        Change("n4", p => { p.Profile.Set("nlexp", 9995); p.Profile.Set("nlTime", start); }, () => Client.Profile.NeiliExp == 10000);
        Assert.Equal(start + 60000, Client.Profile.LastNeiliTime);
    }

    /// <summary>
    /// Sends a raw command id and requires an errType 4 reply, returning its errDesc.
    /// </summary>
    private static string Refusal(ushort id, Dbase args)
    {
        Dbase reply = null;
        GameSession.Instance.SendAsyn(id, args, r => reply = r);
        Assert.True(EngineLoop.RunUntil(() => reply != null, 5));
        Assert.Equal(4, reply.QueryInt("errType"));
        return reply.QueryString("errDesc");
    }

    [Fact]
    public void TheServerRefusesWhatTheRulesDoNotAllow()
    {
        Harness.Login("n5");
        Assert.Equal("内力修为不足", Refusal(3810, null));
        Assert.Equal("没有调息符", Refusal(3813, null));
        Assert.Equal("请先解锁上一层", Refusal(4000, new Dbase("fr", 3)));
        Assert.Equal("解锁条件未达成", Refusal(4000, new Dbase("fr", 2)));
        Assert.Equal("已学会这门武功", Refusal(4010, new Dbase("sk", 1001)));
        Assert.Equal("所需残页不足", Refusal(4010, new Dbase("sk", 1002)));
        Assert.Equal("这一层尚未解锁", Refusal(4010, new Dbase("sk", 1033)));
        // Row 4 with 800 exp and item 103 makes a pill that is above the realm. It also lets the
        // breakthrough fail on the missing item rather than on exp.
        Change("n5", p => { p.Profile.Set("nlid", 4); p.Profile.Set("nlexp", 800); StandInServer.AddItem(p, 103, 1); },
            () => Client.StuffMgr.GetStuffTotalCount(103) == 1);
        string pill = null;
        // The pill's token is found by scanning the client's stuff for id 103, and the last match
        // wins.
        foreach (Stuff st in Client.StuffMgr.Values)
            if (st.id == 103)
                pill = st.Token;
        Assert.Equal("境界不足，无法服用", Refusal(3811, new Dbase("token", pill)));
        Assert.Equal("突破所需物品数量不足！", Refusal(3810, null));
        // Row 8 is refused as the top realm. The server exp stays at 800 through every refusal.
        Change("n5", p => p.Profile.Set("nlid", 8), () => Client.Profile.NeiliID == 8);
        Assert.Equal("内力已达最高境界", Refusal(3810, null));
        Assert.Equal(800, Harness.Server.FindAccount("n5").Player.Profile.NeiliExp);
    }
}
