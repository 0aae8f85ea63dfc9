/*
 * Builds the skill tree view as one floor row per configured floor and scrolls so the last open
 * floor is in view on first load. Two subscriptions, added in Awake and removed in OnDestroy, keep
 * it current. A sync routine rebuilds when a skill object is synced, and a listener on the skf
 * grow-profile value rebuilds when floor state changes. Those rebuilds pass false so the scroll
 * position the user chose is kept. The buttons open the rule dialog, open the plan dialog or hide
 * this one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Swift.Lib;
using UnityEngine.UI;

public class SkillTreeDlg : MonoBehaviour {
    Button btnInfo;
    Button btnBack;
    Button btnPlan;
    Transform tfContainer;
    GameObject floorItem;
    List<GameObject> obFloorItems;

    void Awake() {
        var c = GetComponent<UICtrlPair>();
        btnInfo = c.GetCtrlComponent<Button>("btnInfo");
        btnBack = c.GetCtrlComponent<Button>("btnBack");
        btnPlan = c.GetCtrlComponent<Button>("btnPlan");
        tfContainer = c.GetCtrlComponent<Transform>("tfContent");
        floorItem = c.GetCtrl("floorItem");

        btnInfo.onClick.AddListener(OnBtnInfo);
        btnBack.onClick.AddListener(OnBtnBack);
        btnPlan.onClick.AddListener(OnBtnPlan);

        // The instance ID keeps the sync registration of each open copy of this dialog distinct;
        // OnDestroy unregisters with the same key and removes the floor listener.
        IDirtyObject.RegisterSyncRoutine((int)ECComType.ST_ALL, this.GetInstanceID().ToString(), OnSyncPlayerData);
        PlayerMgr.Instance.Player.GrowProfile.AddListener("skf", OnSkillFloorChanged);
    }

    void OnDestroy() {
        IDirtyObject.UnregisterSyncRoutine((int)ECComType.ST_ALL, this.GetInstanceID().ToString());
        PlayerMgr.Instance.Player.GrowProfile.RemoveListener("skf", OnSkillFloorChanged);
    }

    public void SetData() {
        LoadSkillTree();
    }

    void LoadSkillTree(bool doScroll = true) {
        GameObjectUtil.ClearChildren(tfContainer);
        var floors = Game.Config.ConfigMgr.Instance.GetSkillTreeFloorInfos();
        GameObject obItem;
        int open_floor = 0;
        foreach (var d in floors) {
            obItem = GameObjectUtil.CreateItem(floorItem, tfContainer);
            if (obItem != null) {
                var ctrl = obItem.GetComponent<SkillTreeFloor>();
                ctrl.SetData(d.Key);
                // Counts floors whose stored state is 1; the scroll step below treats these as
                // open floors.
                if (PlayerMgr.Instance.Player.GrowProfile.GetSkillFloor(d.Key) == 1)
                {
                    ++open_floor;
                }
            }

        }

        if(doScroll){
            Vector2 pos = tfContainer.localPosition;
            // Scrolls down one row height for each open floor past the first. For example, with 3
            // open floors and 120-unit rows, y becomes 240. With no open floor, y would be -120
            // and is clamped to 0.
            pos.y = (open_floor-1)*floorItem.GetComponent<RectTransform>().rect.height;
            if(pos.y<0f) pos.y=0f;
            tfContainer.localPosition = pos;
        }

    }

    void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields) {
        // Inactive copies ignore syncs; they are rebuilt the next time SetData runs.
        if (!gameObject.activeSelf) {
            return;
        }

        if (d != null) {
            try {
                if (d is DraroTia.Skill) {
                    LoadSkillTree(false);
                }
            } catch (Exception e) {
                LogHelper.LogError(e.Message);
            }
        }
    }

    void OnSkillFloorChanged(object oldval, object newval)
    {
        LoadSkillTree(false);
    }

    void OnBtnInfo(){
        var obj = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
        var dlg = obj.GetComponent<RuleDlg>();
        dlg.SetData(15);
    }

    void OnBtnBack() {
        gameObject.SetActive(false);
    }

    void OnBtnPlan() {
        var obj = DlgMgr.Instance.ShowDlg("PlanDlg", DlgGroup.Middle);
        if (obj != null) {
            var dlg = obj.GetComponent<PlanDlg>();
            dlg.SetData();
        }

        // The tree dialog hides after asking for the plan dialog, even when no plan dialog object
        // came back.
        gameObject.SetActive(false);
    }
}
