/// <summary>
/// Values the rules share with the tables: unlock stages are main-line stage ids, times are seconds
/// or days, costs are gems.
/// </summary>
public static class GlobalConst
{
    public const int MarketUnlock = 257;
    public const int AutoBatStage = 258;
    public const int WineShopUnlock = 259;
    public const int UpgradeUnlock = 260;
    public const int ForceShowUnlock = 261;
    public const int TrainUnlock = 263;
    public const int ResearchUnlock = 264;

    public const int FatigueRecoveryCycle = 360;
    public const int AfkMaxTime = 28800;
    public const int NeiLiCycle = 30;

    public const int LotteryTenCost = 2800;
    public const int LotteryCampTenCost = 300;

    public const int NormalShopTime = 1;
    public const int DisbandShopTime = 7;
}
