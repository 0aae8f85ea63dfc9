/*
 * Finds a control in the prefab-set ctrls array by GameObject name and returns the first match.
 */
using UnityEngine;

/// <summary>
/// 界面控件表：界面上要用到的控件按名字列在 ctrls 中（在预制体里设置），脚本按名字取。
/// </summary>
public class UICtrlPair : MonoBehaviour
{
    public GameObject[] ctrls;

    public GameObject GetCtrl(string name)
    {
        foreach (GameObject ctrl in ctrls)
        {
            if (ctrl != null && ctrl.name == name)
            {
                return ctrl;
            }
        }
        // A missing name logs an error and returns null, so GetCtrlComponent then throws on the
        // null.
        Debug.LogError(gameObject.name + ": UICtrlPair has no ctrl " + name);
        return null;
    }

    public T GetCtrlComponent<T>(string name)
    {
        return GetCtrl(name).GetComponent<T>();
    }
}
