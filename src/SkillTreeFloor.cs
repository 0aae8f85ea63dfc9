/*
 * Fills one floor row of the skill tree with one item per skill group configured on that floor,
 * sorted by config id, and shows the floor's lock state. A floor whose state is 0 shows the
 * activate button if the floor below has state 1, and the lock icon otherwise. Both open
 * SkillUnlockDlg for this floor, but only the activate button allows unlocking. When the row has
 * no activate button, AddItem fills items with the preview setup instead of the player's skill
 * state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DraroTia.Business;

public class SkillTreeFloor : MonoBehaviour {
    GameObject goItem;
    Transform tfContainer;
    Button btnActivate;
    GameObject lockIcon;
    int floor;

    void Awake() {
        var c = GetComponent<UICtrlPair>();
        goItem = c.GetCtrl("item");
        tfContainer = c.GetCtrlComponent<Transform>("container");
        btnActivate = c.GetCtrlComponent<Button>("btnactivate");
        lockIcon = c.GetCtrl("lockicon");
    }

    void Start() {

    }

    void Update() {

    }

    public void SetData(int floorindex) {
        floor = floorindex;
        var lstsk = new List<Game.Config.SkillTreeInfo>();
        var list = Game.Config.ConfigMgr.Instance.GetSkillTreeInfos();
        foreach (var n in list.Values)
        {
            if (n.floor == floor) {
                lstsk.Add(n);
            }
        }
        
        // Sorting by id makes the item order independent of the enumeration order of the config
        // collection.
        lstsk.Sort((Game.Config.SkillTreeInfo a, Game.Config.SkillTreeInfo b) => {
             return a.id.CompareTo(b.id);
        });

        GameObjectUtil.ClearChildren(tfContainer);
        for (int i = 0; i < lstsk.Count; i++) {
            AddItem(lstsk[i].skill_group);

        }

        if (PlayerMgr.Instance.Player.GrowProfile.GetSkillFloor(floor) == 0)
        {
            // Only the floor directly above an open floor can be activated; floors further up show
            // the lock icon instead.
            if (PlayerMgr.Instance.Player.GrowProfile.GetSkillFloor(floor - 1) == 1)
            {
                if (btnActivate != null)
                {
                    btnActivate.gameObject.SetActive(true);
                    btnActivate.onClick.AddListener(OnBtnActivateClick);
                    var floorInfo = Game.Config.ConfigMgr.Instance.GetSkillTreeFloorInfo(floor);
                    // The button gets a red point only when the player already meets the floor's
                    // condition group.
                    if (bnCommonHelper.IsCondGpActive(PlayerMgr.Instance.Player, floorInfo.condition))
                    {
                        RedPointHelper.Instance.ShowRedPoint(btnActivate.transform);
                    }
                }
            }
            else if (lockIcon != null)
            {
                lockIcon.SetActive(true);
                lockIcon.GetComponent<Button>().onClick.AddListener(OnBtnLockClick);
            }
        }
        
    }

    void AddItem(int skgid) {
        var go = GameObjectUtil.CreateItem(goItem, tfContainer);
        if (go != null) {
            var item = go.GetComponent<SkillTreeItem>();
            // A row without an activate button shows previews only: SetDataDlg sets the icon and
            // name but no learned state, red point or tip.
            if (btnActivate != null) {
                item.SetData(skgid);
            }
            else{
                item.SetDataDlg(skgid);
            }
        }
    }

    void OnBtnActivateClick() {

        var go = DlgMgr.Instance.ShowDlg("SkillUnlockDlg", DlgGroup.Middle);
        if (go != null) {
            go.GetComponent<SkillUnlockDlg>().SetData(floor, true);
        }
    }

    void OnBtnLockClick(){
        var go = DlgMgr.Instance.ShowDlg("SkillUnlockDlg", DlgGroup.Middle);
        if (go != null) {
            go.GetComponent<SkillUnlockDlg>().SetData(floor, false);
        }
    }
}
