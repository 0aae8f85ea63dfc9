/*
 * Lists the player's non-private skills as clickable items, ordered by category and then by
 * descending rank. Any skill not yet checked gets a red point. Clicking an item opens the skill
 * info dialog, marks the skill as checked and clears that token's red point by searching lstItems,
 * which mirrors the created items. Each SetData call rebuilds the whole list from scratch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Swift.Lib;
using UnityEngine.UI;

public class SkillListDlg : MonoBehaviour {
    Transform tfContainer;
    Button btnBack;
    /// <summary>
    /// Holds the item controls created in the current rebuild, in display order. HideRedPoint
    /// searches it by skill token.
    /// </summary>
    List<SkillItemCtrl> lstItems;

    void Awake() {
        var c = GetComponent<UICtrlPair>();
        tfContainer = c.GetCtrlComponent<Transform>("tfContainer");
        btnBack = c.GetCtrlComponent<Button>("btnBack");
        btnBack.onClick.AddListener(OnBtnBack);
        this.lstItems = new List<SkillItemCtrl>();

    }

    void Start() {

    }

    void Update() {

    }

    public void SetData() {
        LoadSkillList();
    }

    void LoadSkillList() {
        // Both the cached controls and the child objects are cleared, so repeated SetData calls
        // never duplicate items.
        lstItems.Clear();
        GameObjectUtil.ClearChildren(tfContainer);
        List<DraroTia.Skill> skillList = new List<DraroTia.Skill>();
        foreach (DraroTia.Skill st in PlayerMgr.Instance.Player.SkillMgr.Values) {
            if (st.priv) {
                continue;
            }

            skillList.Add(st    );
        }

        skillList.Sort(Sort);
        for (int i = 0; i < skillList.Count; ++i) {
            AddItem(skillList[i]);
        }
    }

    /// <summary>
    /// Sorts by ascending category, then by rank with the operands swapped so higher ranks come
    /// first. For example, two category-2 skills of rank 3 and rank 5 list the rank-5 one first.
    /// </summary>
    int Sort(DraroTia.Skill a, DraroTia.Skill b) {
        int result = a.Info.category.CompareTo(b.Info.category);
        if (result == 0) {
            result = b.Info.rank.CompareTo(a.Info.rank);
        }

        return result;
    }

    void AddItem(DraroTia.Skill st) {
        var go = DlgMgr.Instance.LoadDlg("Ctrl/SkillItem", tfContainer);
        var ctrl = go.GetComponent<SkillItemCtrl>();
        if (ctrl != null) {
            ctrl.SetData_Ins(st.Token, 0, OnItemClick);
            lstItems.Add(ctrl);
            if (!st.IsCheck) {
                ctrl.SetRedPoint(true);
            }
        }
    }


    void OnItemClick(string token) {
        var obj = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle);
        var dlg = obj.GetComponent<DlgSkillInfo>();
        if (dlg != null) {
            var skill = PlayerMgr.Instance.Player.SkillMgr.Query(token) ;
            if (skill == null) {
                return;
            }

            // The check flag is set only on the first click, so later clicks skip the red-point
            // update.
            if (!skill.IsCheck) {
                skill.IsCheck = true;
                HideRedPoint(token);
            }
            dlg.SetData_ID(skill.GetSkillID(0));
        }
    }

    void HideRedPoint(string token) {
        for (int i = 0; i < lstItems.Count; ++i) {
            if (lstItems[i].skillToken == token) {
                lstItems[i].SetRedPoint(false);
            }
        }
    }

    void OnBtnBack() {
        gameObject.SetActive(false);
    }
}
