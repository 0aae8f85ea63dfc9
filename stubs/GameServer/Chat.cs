// Stand-in of the game server: the chat. A line sent (CMDCode.ChatCross) goes to every player
// online, with the sender's name; the recent lines are kept for CMD.ChatOld.
using System.Collections.Generic;
using Swift.Lib;

namespace GameServer
{
    public partial class StandInServer
    {
        private const int ChatKept = 20;
        private readonly List<Dbase> chats = new List<Dbase>();

        [Request((ushort)CMDCode.ChatCross)]
        private Dbase Chat(Account a, Dbase args)
        {
            string msg = args.QueryString("msg");
            if (string.IsNullOrEmpty(msg))
                throw new Refusal("说点什么吧");
            var line = new Dbase("name", a.Player.Profile.NickName) { ["msg"] = msg };
            chats.Add(line);
            if (chats.Count > ChatKept)
                chats.RemoveAt(0);
            foreach (Account other in accounts.Values)
            {
                if (Online(other))
                    other.Link.Send((ushort)CMDCode.ChatCross, 0, line);
            }
            return null;
        }

        [Request((ushort)CMD.ChatOld)]
        private Dbase ChatOld(Account a, Dbase args)
        {
            return new Dbase("msgs", new List<Dbase>(chats));
        }
    }
}
