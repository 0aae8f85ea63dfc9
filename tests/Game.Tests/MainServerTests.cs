/*
 * Calls server commands through the client's GameSession after Harness.Login, checking both the
 * replies and the client model they update. Send turns the callback-based SendAsyn into a blocking
 * call by pumping the engine loop.
 */
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using Xunit;

public class MainServerTests
{
    /// <summary>
    /// Send stores the reply from the callback and pumps the loop until it is set. It fails after
    /// 10 and returns the reply Dbase.
    /// </summary>
    private static Dbase Send(CMD id, Dbase args = null)
    {
        Dbase reply = null;
        GameSession.Instance.SendAsyn((ushort)id, args, r => reply = r);
        Assert.True(EngineLoop.RunUntil(() => reply != null, 10));
        return reply;
    }

    [Fact]
    public void ARedeemCodeGivesItsRewardsOncePerAccountAndAnUnknownOneIsRefused()
    {
        Harness.Login("cd1");
        // The first redeem returns a two-entry bonus list and lifts gem to 300 and money to 3000.
        Assert.Equal(2, Send(CMD.CdKey, new Dbase("key", "xinshou")).QueryList<Dbase>("bonusLst").Count);
        Assert.Equal(300, PlayerMgr.Instance.Player.Profile.Gem);
        Assert.Equal(3000, PlayerMgr.Instance.Player.Profile.Money);
        // The same code in upper case is refused as already used, so codes match regardless of
        // case. An unknown code is refused and leaves the gem count unchanged.
        Assert.Equal("这个密令已经用过了", Send(CMD.CdKey, new Dbase("key", "XINSHOU")).Desc());
        Assert.Equal("密令无效", Send(CMD.CdKey, new Dbase("key", "NOPE")).Desc());
        Assert.Equal(300, PlayerMgr.Instance.Player.Profile.Gem);
    }

    [Fact]
    public void TheGrowthQueryTellsNothingThatGrewWhileLoggedIn()
    {
        Harness.Login("gq1");
        // The grow query must report nothing both before and after a server-side change made while
        // this session is live.
        Assert.Equal(0, Send(CMD.GrowQuery).Count);
        Harness.Server.Push("gq1", p => { p.Profile.Set("age", 2); p.Profile.Set("qxzz", 14); });
        Assert.Equal(0, Send(CMD.GrowQuery).Count);
    }

    [Fact]
    public void AChatLineComesBackToEveryoneWithTheSendersNameAndStaysForLaterLogins()
    {
        Harness.Login("chat1");
        // Command 1008 sets the nickname, which the server then stamps on this account's chat
        // lines.
        Send((CMD)1008, new Dbase("name", "令狐"));
        ChatMgr.Instance.Init();
        var heard = new System.Collections.Generic.List<ChatData>();
        ChatMgr.Instance.AddChatMsgListener(heard.Add);
        Send((CMD)CMDCode.ChatCross, new Dbase("msg", "有人吗"));
        Send((CMD)CMDCode.ChatCross, new Dbase("msg", "在此"));
        Assert.True(EngineLoop.RunUntil(() => heard.Count == 2, 10));
        Assert.Equal("令狐", heard[0].name);
        Assert.Equal("有人吗", heard[0].msg);
        ChatMgr.Instance.RemoveChatMsgListener(heard.Add);

        // Init clears the client's store and GetOldMsg refetches the history from the server. Both
        // lines must come back, and GetMsg(1) must return the latest one.
        ChatMgr.Instance.Init();
        ChatMgr.Instance.GetOldMsg();
        Assert.True(EngineLoop.RunUntil(() => ChatMgr.Instance.GetMsg(20).Count == 2, 10));
        Assert.Equal("在此", ChatMgr.Instance.GetMsg(1)[0].msg);
    }
}
