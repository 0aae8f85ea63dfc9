/*
 * Builds one tower item per floor on Awake and fills them in order while the dialog is shown.
 * OnEnable listens to the profile's "tstage" field and refreshes at once, and OnDisable removes
 * the listener, so refreshes happen only while the dialog is active.
 */
using System.Collections.Generic;
using DraroTia;
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 拜山爬塔：塔的每一层（从第一层起按 pre_id 相连）一个 TowerItemCtrl，爬过一层就刷新。
/// </summary>
public class TowerDlg : MonoBehaviour
{
    private List<TowerItemCtrl> towerCtrls = new List<TowerItemCtrl>();

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        GameObject towerItemOb = pair.GetCtrl("TowerItem");
        Transform towerContent = pair.GetCtrlComponent<Transform>("TowerLst");
        // The walk starts from 0 and stops when GetTowerNextStage returns 0. For example, a chain
        // 0→1→2→0 makes two items, and the count stays fixed from here on.
        for (int id = ConfigMgr.Instance.GetTowerNextStage(0); id != 0; id = ConfigMgr.Instance.GetTowerNextStage(id))
        {
            towerCtrls.Add(GameObjectUtil.CreateItem(towerItemOb, towerContent).GetComponent<TowerItemCtrl>());
        }

        pair.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });
    }

    private void OnEnable()
    {
        PlayerMgr.Instance.Player.Profile.AddListener("tstage", OnTowerChange);
        ShowInfos();
    }

    private void OnDisable()
    {
        PlayerMgr.Instance.Player.Profile.RemoveListener("tstage", OnTowerChange);
    }

    private void OnTowerChange(object oldval, object newval)
    {
        ShowInfos();
    }

    private void ShowInfos()
    {
        int id = 0;
        foreach (TowerItemCtrl ctrl in towerCtrls)
        {
            // This repeats the walk from Awake, so the k-th item gets the k-th floor.
            id = ConfigMgr.Instance.GetTowerNextStage(id);
            ctrl.SetData(ConfigMgr.Instance.GetStageInfo(id));
        }
    }
}
