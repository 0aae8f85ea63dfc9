using DraroTia;
using Swift.Lib;

public class PlayerMgr
{
    public static readonly PlayerMgr Instance = new PlayerMgr();

    /// <summary>
    /// What a relogin needs: account, ticket, guid, login server address, custody.
    /// </summary>
    public Dbase LoginData { get; private set; }

    public PlayerData Player { get; private set; }

    private PlayerMgr()
    {
        LoginData = new Dbase();
    }

    public void CreatePlayerData(Dbase d)
    {
        Player = new PlayerData();
        Player.Load(d);
        foreach (var obj in Player.DirtyObjects)
            obj.Dirty = null;
        Player.DirtyObjects.Clear();
    }

    /// <summary>
    /// After a relogin, or a login again (after a kick), the same objects take the server's state, so
    /// the screens holding them hear what changed meanwhile.
    /// </summary>
    public void ReBuildPlayerData(Dbase d)
    {
        if (Player == null)
        {
            CreatePlayerData(d);
            return;
        }
        Player.Load(d);
        Player.FlushDirtyObject();
    }
}
