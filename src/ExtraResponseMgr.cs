using DraroTia;
using Swift.Lib;

public class ExtraResponseMgr
{
    public static readonly ExtraResponseMgr Instance = new ExtraResponseMgr();

    /// <summary>
    /// One change the server made to the player; listeners hear of it at the next flush.
    /// </summary>
    public void ProcessExtraResponse(PlayerData player, Dbase extra)
    {
        player.Apply(extra);
    }
}
