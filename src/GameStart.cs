using Swift;
using UnityEngine;

/// <summary>
/// 游戏入口：场景里最先运行的脚本。读表，挂上网络组件，然后打开登录界面。
/// </summary>
public class GameStart : MonoBehaviour
{
    void Awake()
    {
        // reading the instance loads the tables
        Game.Config.ConfigMgr tables = Game.Config.ConfigMgr.Instance;
        gameObject.AddComponent<NetworkBehaviour>();
        DlgMgr.Instance.Init();
    }

    void Start()
    {
        DlgMgr.Instance.ShowDlg("DlgLogin", DlgGroup.Middle);
    }
}
