/*
 * Tick runs once from SetData and then on every Update. Each time it works out the whole seconds
 * left and calls onTick only when that count has changed.
 */
using System;
using Swift;
using UnityEngine;

/// <summary>
/// 倒计时：到 endTimeMs（毫秒时间）为止，剩余秒数每变一次调一次 onTick，到点时以 0 调最后一次，再调一次 onEnd。
/// 运行时 AddComponent 即可用；Stop 取消。物体隐藏时暂停，显示后按真实时间接着走。
/// </summary>
public class CountDownCtrl : MonoBehaviour
{
    private long endTime;
    private long lastLeft;
    private Action<long> onTick;
    private Action onEnd;

    public void SetData(long endTimeMs, Action<long> onTickSecondsLeft, Action onEnd)
    {
        endTime = endTimeMs;
        lastLeft = -1;
        onTick = onTickSecondsLeft;
        this.onEnd = onEnd;
        Tick();
    }

    public void Stop()
    {
        onTick = null;
        onEnd = null;
    }

    void Update()
    {
        Tick();
    }

    private void Tick()
    {
        if (onTick == null)
            return;
        // Adding 999 rounds up: 1500 ms left gives 2 and 1 ms gives 1. The count reaches 0 only at
        // or after endTime, and a time already past is held at 0.
        long left = Math.Max(0, (endTime - TimeUtil.GetTime() + 999) / 1000);
        if (left == lastLeft)
            return;
        lastLeft = left;
        // Both callbacks are copied and cleared before being called. The tick for 0 and onEnd
        // therefore run only once, and a callback that calls SetData again keeps the new
        // callbacks.
        Action<long> tick = onTick;
        Action end = onEnd;
        if (left == 0)
            Stop();
        tick(left);
        if (left == 0 && end != null)
            end();
    }
}
