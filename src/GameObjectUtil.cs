using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 列表项的创建与清空。
/// </summary>
public class GameObjectUtil
{
    /// <summary>
    /// Clones the item template (usually an inactive child of the dialog) under parent, active.
    /// </summary>
    public static GameObject CreateItem(GameObject prefab, Transform parent)
    {
        GameObject go = GameObject.Instantiate<GameObject>(prefab, parent);
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Destroys every child; they are detached first, so a list rebuilt in the same frame does not count them.
    /// </summary>
    public static void ClearChildren(Transform parent)
    {
        List<Transform> children = new List<Transform>();
        foreach (Transform child in parent)
        {
            children.Add(child);
        }
        foreach (Transform child in children)
        {
            child.SetParent(null);
            GameObject.Destroy(child.gameObject);
        }
    }
}
