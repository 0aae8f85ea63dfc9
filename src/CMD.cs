/// <summary>
/// Request and push ids of the game server that the scripts name by member.
/// </summary>
public enum CMD : ushort
{
    CdKey = 3000,
    GrowQuery = 3010,
    GetPlus = 3011,
    /// <summary>
    /// Claims the idle income since "afkTime" (AFKDlg); the reply's bonusLst holds what it paid.
    /// </summary>
    AfkGet = 3012,
    ChatOld = 5002,
    /// <summary>
    /// A stage fight's result (stageId, stageType, win); the reply's bonusLst holds its rewards.
    /// </summary>
    StageFight = 3600,
    Kicked = 1005,
    SyncData = 1010,
}

public enum CMDCode
{
    ChatCross = 5001,
}

public enum GameCmd
{
    _3950_OneKeyUse = 3950,
}

/// <summary>
/// Kinds of synced objects; a sync routine registered under one of them hears only that kind.
/// </summary>
public enum ECComType
{
    ST_ALL = 0,
    ST_PLAYERPROFILE = 1,
}
