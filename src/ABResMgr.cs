using UnityEngine;

/// <summary>
/// 资源加载：预制体从 Resources/Prefabs 读取。
/// </summary>
public class ABResMgr
{
    public static T LoadMainAsset<T>(string name) where T : Object
    {
        return Resources.Load<T>("Prefabs/" + name);
    }
}
