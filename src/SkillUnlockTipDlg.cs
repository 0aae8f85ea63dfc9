/*
 * Shows the skills of a newly unlocked floor by reusing the floor row component on skillList, and
 * hides itself when its background is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Swift.Lib;

public class SkillUnlockTipDlg : MonoBehaviour {
    Text txtTitle;
    Transform skillList;
    Image imgBg;

    void Awake() {
        var c = GetComponent<UICtrlPair>();
        txtTitle = c.GetCtrlComponent<Text>("goTitle");
        skillList = c.GetCtrlComponent<Transform>("skillList");
        imgBg = c.GetCtrlComponent<Image>("imgBg");

        EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener((d)=>{this.gameObject.SetActive(false);});
    }

    public void SetData(int floorindex)
    {
        GameObjectUtil.ClearChildren(skillList);
        skillList.GetComponent<SkillTreeFloor>().SetData(floorindex);
    }
}
