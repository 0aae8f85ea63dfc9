using System;
using System.Collections.Generic;
using Swift;
using Swift.Lib;
using Swift.Server;

/// <summary>
/// 聊天：服务器把每条聊天（CMDCode.ChatCross，发送者名字 name 和内容 msg）推给所有在线玩家，这里收下并通知聊天界面；
/// 登录后 GetOldMsg 取服务器留着的最近几条。
/// </summary>
public class ChatMgr
{
    public static readonly ChatMgr Instance = new ChatMgr();

    private const int MaxMsg = 50;
    private readonly List<ChatData> msgs = new List<ChatData>(); // oldest first
    private Action<ChatData> onMsg;

    public void Init()
    {
        msgs.Clear();
        MessageDispatcher.UnregisterCallback((ushort)CMDCode.ChatCross, OnChatMsg);
        MessageDispatcher.RegisterCallback((ushort)CMDCode.ChatCross, OnChatMsg);
    }

    public void GetOldMsg()
    {
        GameSession.Instance.SendAsyn((ushort)CMD.ChatOld, null, (Dbase res) =>
        {
            if (!RpcResponseUtil.IsSuccessAll(res))
                return;
            msgs.Clear();
            foreach (Dbase d in res.QueryList<Dbase>("msgs") ?? new List<Dbase>())
                msgs.Add(new ChatData(d.QueryString("name"), d.QueryString("msg")));
        });
    }

    /// <summary>
    /// The last n messages, newest first.
    /// </summary>
    public List<ChatData> GetMsg(int n)
    {
        var lst = new List<ChatData>();
        for (int i = msgs.Count - 1; i >= 0 && lst.Count < n; i--)
            lst.Add(msgs[i]);
        return lst;
    }

    public void AddChatMsgListener(Action<ChatData> cb)
    {
        onMsg += cb;
    }

    public void RemoveChatMsgListener(Action<ChatData> cb)
    {
        onMsg -= cb;
    }

    /// <summary>
    /// A push carries the message; the session also calls this, with no args, after our own send.
    /// </summary>
    private void OnChatMsg(ushort msgId, Dbase args)
    {
        if (args == null)
            return;
        var data = new ChatData(args.QueryString("name"), args.QueryString("msg"));
        msgs.Add(data);
        if (msgs.Count > MaxMsg)
            msgs.RemoveAt(0);
        if (onMsg != null)
            onMsg(data);
    }
}
