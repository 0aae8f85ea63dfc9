/*
 * Shows the sign-in slots assigned to ctrls and refreshes them all whenever a RefreshSign event
 * arrives.
 */
using Game.Config;
using DraroTia;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

public class SignDlg : MonoBehaviour
{
    public SignItemCtrl[] ctrls;
    private EventSystemManager.EventListener onRefreshSign;
    private void Awake()
    {
        // Any "RefreshSign" event rebuilds all slots, until OnDestroy removes the listener.
        EventSystemManager.Instance.AddListener("RefreshSign", onRefreshSign = (d) =>
        {
            SetData();
        });
    }

    private void OnDestroy()
    {
        EventSystemManager.Instance.RemoveListener("RefreshSign", onRefreshSign);
    }

    public void SetData()
    {
        for (int i = 0; i < ctrls.Length; i++)
        {
            // Slots are numbered from 1, so ctrls[0] gets 1 and the last slot gets ctrls.Length.
            ctrls[i].SetData(i + 1);
        }
    }
}
