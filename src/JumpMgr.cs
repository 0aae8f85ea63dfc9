using System;
using System.Collections.Generic;

/// <summary>
/// 主界面页签，跳转路径的第二段（"0&amp;2&amp;202" 的 2）。
/// </summary>
public enum eJumpTab
{
    Hero = 1,
    Shop,
    Train,
    PK,
    Pack,
}

/// <summary>
/// 界面跳转：一条路径如 "0&amp;3&amp;301" 按 '&amp;' 分段，依次执行各 id 注册的处理。
/// 0 回到主界面（UICanvasGroup 关掉中层和顶层界面），1-5 是主界面页签，再后是页签内的分页。
/// </summary>
public class JumpMgr
{
    public enum JumpType
    {
        Main = 0,
    }

    public static JumpMgr Instance = new JumpMgr();

    private Dictionary<int, Action> handlers = new Dictionary<int, Action>();

    /// <summary>
    /// One handler per id: registering again replaces it (a dialog registers in Awake).
    /// </summary>
    public void Register(int id, Action handler)
    {
        handlers[id] = handler;
    }

    public void Register(eJumpTab tab, Action handler)
    {
        Register((int)tab, handler);
    }

    public void JumpTo(string path)
    {
        foreach (string id in path.Split('&'))
        {
            Action handler = null;
            // A handler whose dialog has been destroyed is skipped.
            if (handlers.TryGetValue(int.Parse(id), out handler) && !(handler.Target is UnityEngine.Object && (UnityEngine.Object)handler.Target == null))
            {
                handler();
            }
        }
    }
}
