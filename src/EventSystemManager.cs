/*
 * String-keyed publish/subscribe hub. EventID holds the event names, and the singleton
 * EventSystemManager keeps an ordered listener list for each name. Execute calls each listener for
 * that name with an optional Dbase payload, synchronously and in registration order.
 */
using System.Collections.Generic;
using Swift.Lib;
using UnityEngine;

public class EventID
{
    public const string TimeStep = "TimeStep";

    public const string OpenHeroDlg = "OpenHeroDlg";
    public const string RedPointRead = "RedPointRead";
    public const string OnSyncHeroData = "OnSyncHeroData";
    public const string RefreshSign = "RefreshSign";        //请求签到刷新
    public const string RefreshSignPoint = "RefreshSignPoint";//签到到达节点刷新

    public const string ShowMainTopBar = "ShowMainTopBar";//显示主界面顶部工具条
    public const string HideMainTopBar = "HideMainTopBar";//隐藏主界面顶部工具条
}

public class EventSystemManager
{
    public static EventSystemManager Instance = new EventSystemManager();

    public delegate void EventListener(Dbase db);

    private Dictionary<string, List<EventListener>> listeners = new Dictionary<string, List<EventListener>>();

    public void AddListener(string eventId, EventListener action)
    {
        List<EventListener> lst = null;
        if (listeners.TryGetValue(eventId, out lst))
        {
            // Removing the delegate first means that re-adding one already registered moves it to
            // the end instead of registering it twice.
            lst.Remove(action);
            lst.Add(action);
        }
        else
        {
            lst = new List<EventListener>();
            lst.Add(action);
            listeners[eventId] = lst;
        }
    }

    public void RemoveListener(string eventId, EventListener action)
    {
        List<EventListener> lst = null;
        if (listeners.TryGetValue(eventId, out lst))
        {
            lst.Remove(action);
            if (lst.Count == 0)
            {
                // Empty lists are dropped, so the dictionary only holds names that still have
                // listeners.
                listeners.Remove(eventId);
            }
        }
    }

    public void Execute(string eventId, Dbase db = null)
    {
        List<EventListener> lst = null;
        if (listeners.TryGetValue(eventId, out lst))
        {
            //回调函数中也可能有添加移除消息监听器的操作，导致lst大小改变，如果直接foreach会报错，故先拷贝副本迭代
            List<EventListener> copy = new List<EventListener>(lst);
            // The copy is taken up front, so a listener removed by an earlier callback still runs
            // in this dispatch, and one added during it waits for the next Execute.
            for (int i = 0; i < copy.Count; ++i)
            {
                var cb = copy[i];
                if (cb == null)
                    continue;
                cb(db);
            }
        }
    }
}
