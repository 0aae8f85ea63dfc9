/*
 * Base for animated UI nodes that keep a map from action type to CAct. Subclasses fill actDic and
 * call DoAct to run an action, and Clear forwards to every registered CAct.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class CNode : MonoBehaviour
{
    protected Dictionary<int, CAct> actDic = new Dictionary<int, CAct>();

    public virtual void Clear()
    {
        foreach(var act in actDic.Values)
        {
            act.Clear();
        }
    }

    #region 抽象函数
    protected abstract void Start();

    public abstract void Init(params object[] args);

    public abstract void SetData(params object[] args);
    #endregion

    #region 通用函数
    protected virtual void DoAct(int actType, Action onComplete, params object[] args)
    {
        CAct act = null;
        // An action type that was never registered still fires onComplete right away, so the
        // caller's continuation runs even when there is no animation.
        if (!actDic.TryGetValue(actType, out act))
        {
            if (onComplete != null) onComplete();
            return;
        }

        act.DoAct(onComplete);
    }
    #endregion
}
