/*
 * Plays TweenAlpha, TweenPosition and TweenScale on one GameObject through EngineLoop time, with a
 * CAct timer beside them. The alpha tween and a CAct of the same total length start together, so
 * by the time the tween disables itself the act must have called back. Each later tween is added
 * to the same object and checked through its transform. The act is reused at the end to show that
 * Clear drops a pending callback.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The tweens and CAct the fight animation nodes and the screens drive.
/// </summary>
public class TweenTests : SceneTest
{
    [Fact]
    public void TweensPlayOverTheirTimeAndCActCallsBackAfterItsTime()
    {
        var go = new GameObject("t");
        var ta = go.AddComponent<Text>().gameObject.AddComponent<TweenAlpha>();
        ta.from = 0;
        ta.to = 1;
        ta.duration = 0.3f;
        ta.delay = 0.1f;
        float last = -1;
        ta.onUpdate = a => last = a;
        // The act lasts delay + duration = 0.1 + 0.3 = 0.4 s, the alpha tween's full run.
        var act = new CAct(ta.duration + ta.delay);
        bool done = false;
        ta.RePlay(true);
        act.DoAct(() => done = true);
        // The from value 0 is applied at once, before the 0.1 s delay ends.
        Assert.Equal(0, go.GetComponent<Text>().color.a);
        Assert.True(EngineLoop.RunUntil(() => !ta.enabled, 2));
        Assert.True(done);
        Assert.Equal(1, last);
        Assert.Equal(1, go.GetComponent<Text>().color.a);

        // PlayReverse goes back; a PingPong tween turns at its end and keeps playing.
        var tp = go.AddComponent<TweenPosition>();
        tp.to = new Vector3(10, 0, 0);
        tp.duration = 0.2f;
        // With from left at its default, the reverse starts at to (x 10), and 0.4 s, twice the
        // duration, brings it back to x 0.
        tp.PlayReverse();
        Assert.Equal(10, go.transform.localPosition.x);
        EngineLoop.Wait(0.4f);
        Assert.Equal(0, go.transform.localPosition.x);
        var ts = go.AddComponent<TweenScale>();
        ts.to = new Vector3(2, 2, 2);
        ts.duration = 0.2f;
        ts.style = UITweener.Style.PingPong;
        float max = 0;
        // The scale must first come near 2 and then fall below 1.2, which needs a turn at the end;
        // the tween is still enabled afterwards.
        Assert.True(EngineLoop.RunUntil(() =>
        {
            max = System.Math.Max(max, go.transform.localScale.x);
            return max > 1.9f && go.transform.localScale.x < 1.2f;
        }, 2));
        Assert.True(ts.enabled);

        // A cleared act never calls back.
        done = false;
        act.DoAct(() => done = true);
        // Cleared before its 0.4 s are up, the act leaves done false even after 0.6 s.
        act.Clear();
        EngineLoop.Wait(0.6f);
        Assert.False(done);
    }
}
