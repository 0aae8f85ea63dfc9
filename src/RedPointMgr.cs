using System;
using System.Collections.Generic;
using DraroTia;
using Game.Config;
using Swift.Lib;
using UnityEngine;

/// <summary>
/// 红点 ids of RedPointInfo that the screens name.
/// </summary>
public enum RedPointType
{
    Practice_Neili = 301,
    Practice_Recipe = 303,
    Practice_SignIn = 304,
    Practice_Task = 305,
    PracticeExpectation = 306,
    Practice_Plan = 307,
    Incentive_Zhenfa1 = 4031,
    Incentive_Zhenfa2 = 4032,
    Incentive_Zhenfa3 = 4033,
}

public enum eRedPoint
{
    Jump_Hero = 1,
    Jump_Shop = 2,
}

/// <summary>
/// 红点管理：RedPointInfo 的每一行是某个界面（prefabs）上某个控件（position）的红点，sub_id 列出它所包含的红点。
/// 一个红点在它自己的规则成立或任一子红点亮时亮；没有规则的红点表示"新的、还没看过"，HideRedPoint 后不再亮。
/// 界面在 Awake 时 Register 自己的根节点，Perform 重新计算并摆放红点。
/// </summary>
public class RedPointMgr
{
    public static readonly RedPointMgr Instance = new RedPointMgr();

    private readonly Dictionary<string, Transform> roots = new Dictionary<string, Transform>();
    private readonly Dictionary<int, bool> comps = new Dictionary<int, bool>();
    private readonly Dictionary<int, Func<Dbase, bool>> rules;

    private RedPointMgr()
    {
        var h = RedPointHelper.Instance;
        rules = new Dictionary<int, Func<Dbase, bool>>()
        {
            { (int)eRedPoint.Jump_Hero, a => !h.CheckKnown("HeroKnown") },
            { (int)eRedPoint.Jump_Shop, a => !h.CheckKnown("marketKnown") || !h.CheckTime("marketdaily") },
            { (int)RedPointType.PracticeExpectation, a => !h.CheckKnown("expectKnown") || !h.CheckKnown("learnKnown") },
            { 3071, UncheckedSkill },
            { 401, a => FuncActivateMgr.Instance.IsOpen((int)FuncActivateMgr.Func.Sports) && (!h.CheckKnown("ChallengeKnown") || !h.CheckTime("ChallengeDaily")) },
            { 402, a => Profile.MainStage >= GlobalConst.ForceShowUnlock && (!h.CheckKnown("TowerKnown") || !h.CheckTime("TowerDaily")) },
            { 403, a => Profile.TowerStage >= 10020 && !h.CheckKnown("TrialKnown") },
            { (int)RedPointType.Incentive_Zhenfa1, a => Comp((int)RedPointType.Incentive_Zhenfa1) },
            { (int)RedPointType.Incentive_Zhenfa2, a => Comp((int)RedPointType.Incentive_Zhenfa2) },
            { (int)RedPointType.Incentive_Zhenfa3, a => Comp((int)RedPointType.Incentive_Zhenfa3) },
            { 501, NewStuff },
        };
    }

    private static PlayerProfile Profile
    {
        get { return PlayerMgr.Instance.Player.Profile; }
    }

    /// <summary>
    /// A bag item (args "token") is new until the bag has listed it once.
    /// </summary>
    private static bool NewStuff(Dbase args)
    {
        string key = "stuff" + (args == null ? null : args.QueryString("token"));
        if (args == null || RedPointHelper.Instance.CheckKnown(key))
            return false;
        RedPointHelper.Instance.SetKnown(key);
        return true;
    }

    private bool Comp(int id)
    {
        bool on;
        return comps.TryGetValue(id, out on) && on;
    }

    /// <summary>
    /// A skill not yet looked at (its "gid" in args, or any).
    /// </summary>
    private static bool UncheckedSkill(Dbase args)
    {
        foreach (Skill skill in PlayerMgr.Instance.Player.SkillMgr.Values)
        {
            if (!skill.priv && !skill.IsCheck && (args == null || skill.gid == args.QueryInt("gid")))
                return true;
        }
        return false;
    }

    /// <summary>
    /// For a new player: the states set by SetComp belong to the last one.
    /// </summary>
    public void Init()
    {
        comps.Clear();
    }

    public void Register(string key, Transform root)
    {
        roots[key] = root;
    }

    /// <summary>
    /// Re-evaluates the red points on the dialog key and those that hold them.
    /// </summary>
    public void Perform(string key, Dbase args = null)
    {
        foreach (RedPointInfo info in ConfigMgr.Instance.GetRedPointInfos().Values)
        {
            if (info.prefabs == key)
                Refresh(info.id);
        }
    }

    /// <summary>
    /// Whether red point id is on. Without args its dot, those under it and those that hold it are
    /// set too; with args it is the check of one item (501 "token", 3071 "gid") and sets nothing.
    /// </summary>
    public bool Perform(int id, Dbase args = null)
    {
        if (args == null)
            Refresh(id);
        return Check(id, args);
    }

    public void Perform(eRedPoint p)
    {
        Perform((int)p);
    }

    /// <summary>
    /// Sets the state of a red point that its screen works out (on when show is true).
    /// </summary>
    public void SetComp(RedPointInfo info, bool show)
    {
        comps[info.id] = show;
        Refresh(info.id);
    }

    /// <summary>
    /// The player has seen what the red point id showed: it stays off from now on.
    /// </summary>
    public void HideRedPoint(int id)
    {
        RedPointHelper.Instance.SetKnown("redpoint" + id);
        Refresh(id);
    }

    private bool Check(int id, Dbase args)
    {
        Func<Dbase, bool> rule;
        int[] subs = Subs(id);
        bool on = rules.TryGetValue(id, out rule) ? rule(args)
            : subs.Length == 0 && !RedPointHelper.Instance.CheckKnown("redpoint" + id);
        foreach (int sub in subs)
            on = on || Check(sub, null);
        return on;
    }

    private static int[] Subs(int id)
    {
        RedPointInfo info = ConfigMgr.Instance.GetRedPointInfo(id);
        if (info == null || string.IsNullOrEmpty(info.sub_id))
            return new int[0];
        return Array.ConvertAll(info.sub_id.Split('#'), int.Parse);
    }

    private void Refresh(int id)
    {
        Down(id);
        Up(id);
    }

    private void Down(int id)
    {
        foreach (int sub in Subs(id))
            Down(sub);
        SetDot(id);
    }

    private void Up(int id)
    {
        foreach (RedPointInfo info in ConfigMgr.Instance.GetRedPointInfos().Values)
        {
            if (Array.IndexOf(Subs(info.id), id) >= 0)
            {
                SetDot(info.id);
                Up(info.id);
            }
        }
    }

    /// <summary>
    /// Puts the dot of red point id on its control, when its dialog is open.
    /// </summary>
    private void SetDot(int id)
    {
        RedPointInfo info = ConfigMgr.Instance.GetRedPointInfo(id);
        Transform root;
        if (info == null || string.IsNullOrEmpty(info.position) || !roots.TryGetValue(info.prefabs, out root) || root == null)
            return;
        Transform t = FindChild(root, info.position);
        if (t != null)
            RedPointHelper.Instance.SetRedPointActive(t, Check(id, null), new Vector2(info.dev_x, info.dev_y));
    }

    private static Transform FindChild(Transform t, string name)
    {
        foreach (Transform child in t)
        {
            Transform found = child.name == name ? child : FindChild(child, name);
            if (found != null)
                return found;
        }
        return null;
    }
}
