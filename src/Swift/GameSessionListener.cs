using Swift.Lib;

namespace Swift
{
    /// <summary>
    /// Pushes of the game server while a session lives: SyncData carries changes to the player the
    /// server made on its own ("extraResponse", as in a reply).
    /// </summary>
    public static class GameSessionListener
    {
        public static void RegisterAllCallback()
        {
            MessageDispatcher.RegisterCallback((ushort)CMD.SyncData, OnSyncData);
        }

        public static void UnRegisterAllCallback()
        {
            MessageDispatcher.UnregisterCallback((ushort)CMD.SyncData, OnSyncData);
        }

        private static void OnSyncData(ushort msgId, Dbase args)
        {
            var player = PlayerMgr.Instance.Player;
            Dbase[] changes = args.QueryDbaseArray("extraResponse");
            if (player == null || changes == null)
                return;
            foreach (var change in changes)
                ExtraResponseMgr.Instance.ProcessExtraResponse(player, change);
            player.FlushDirtyObject();
        }
    }
}
