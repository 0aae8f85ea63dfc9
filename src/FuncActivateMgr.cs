using System.Collections.Generic;
using DraroTia;
using UnityEngine;

/// <summary>
/// Function ids of the practice screen's buttons (and 15, the income button of DlgBishi).
/// </summary>
public class GameFunc
{
    public const int Plan = 10;
    public const int Task = 11;
    public const int Neili = 12;
    public const int Recipe = 13;
    public const int SignIn = 14;
    public const int Income = 15;
}

/// <summary>
/// 功能开启：按钮在其功能开启（到某年龄或打过某主线关）之前隐藏，开启时随年龄、关卡的变化显示出来。
/// 表里没有的功能一开始就开着。
/// </summary>
public class FuncActivateMgr
{
    public enum Func
    {
        Sports = 1, // 闯荡
        Backpack,
        Market, // 集市
        Hero,
        Chat,
    }

    private class Opening
    {
        public int age;
        public int stage; // main stage cleared
        public string name;
    }

    // 闯荡江湖 at 10 as the phases say; the market as DlgMenpai's; income once a stage gives some.
    private static readonly Dictionary<int, Opening> openings = new Dictionary<int, Opening>()
    {
        { (int)Func.Sports, new Opening() { age = 10, name = "闯荡江湖" } },
        { (int)Func.Market, new Opening() { stage = GlobalConst.MarketUnlock, name = "集市" } },
        { GameFunc.Income, new Opening() { stage = 256, name = "挂机收益" } },
    };

    public static readonly FuncActivateMgr Instance = new FuncActivateMgr();

    private readonly Dictionary<GameObject, int> buttons = new Dictionary<GameObject, int>();

    /// <summary>
    /// After login: follows the new player's age and main stage.
    /// </summary>
    public void Init()
    {
        buttons.Clear();
        PlayerMgr.Instance.Player.Profile.AddListener("age", OnProgress);
        PlayerMgr.Instance.Player.Profile.AddListener("mstage", OnProgress);
    }

    public void RegisterFunc(GameObject go, int funcId)
    {
        buttons[go] = funcId;
        go.SetActive(IsOpen(funcId));
    }

    public bool IsOpen(int funcId)
    {
        Opening o;
        if (!openings.TryGetValue(funcId, out o))
            return true;
        PlayerProfile profile = PlayerMgr.Instance.Player.Profile;
        return profile.Age >= o.age && profile.MainStage >= o.stage;
    }

    /// <summary>
    /// What opens at the next age above age, e.g. "10岁开启：闯荡江湖"; empty when nothing is left.
    /// </summary>
    public string GetFuncTip(int age)
    {
        int next = 0;
        string names = null;
        foreach (Opening o in openings.Values)
        {
            if (o.age <= age || (next != 0 && o.age > next))
                continue;
            names = o.age == next ? names + "、" + o.name : o.name;
            next = o.age;
        }
        return next == 0 ? string.Empty : string.Format("{0}岁开启：{1}", next, names);
    }

    private void OnProgress(object oldval, object newval)
    {
        foreach (var kv in new List<KeyValuePair<GameObject, int>>(buttons))
        {
            if (kv.Key == null)
                buttons.Remove(kv.Key);
            else
                kv.Key.SetActive(IsOpen(kv.Value));
        }
    }
}
