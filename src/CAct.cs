using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One step of a fight animation: DoAct calls back once its time (game time) has passed; Clear
/// cancels a step under way. The steps are timed by a runner object made on first use.
/// </summary>
public class CAct
{
    private readonly float time;
    private Action onComplete;
    private float end;
    private static CActRunner runner;

    public CAct(float seconds)
    {
        time = seconds;
    }

    public void DoAct(Action onComplete)
    {
        this.onComplete = onComplete;
        end = Time.time + time;
        if (runner == null)
            runner = new GameObject("CAct").AddComponent<CActRunner>();
        if (!runner.acts.Contains(this))
            runner.acts.Add(this);
    }

    public void Clear()
    {
        onComplete = null;
    }

    private class CActRunner : MonoBehaviour
    {
        public readonly List<CAct> acts = new List<CAct>();

        void Update()
        {
            foreach (CAct act in acts.ToArray())
            {
                if (act.onComplete != null && Time.time < act.end)
                    continue;
                acts.Remove(act);
                Action done = act.onComplete;
                act.onComplete = null;
                if (done != null)
                    done();
            }
        }
    }
}
