using Game.Config;
using DraroTia;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

public class SignDlg : MonoBehaviour
{
    public SignItemCtrl[] ctrls;
    private void Awake()
    {
        // Any "RefreshSign" event rebuilds all slots.
        EventSystemManager.Instance.AddListener("RefreshSign", (d) =>
        {
            SetData();
        });
    }

    /// <summary>
    /// Gives each sign-in slot its day number, starting at 1, in array order.
    /// </summary>
    public void SetData()
    {
        for (int i = 0; i < ctrls.Length; i++)
        {
            ctrls[i].SetData(i + 1);
        }
    }
}
