/*
 * Shows a tip for a skill group: a preview of the group's item plus the reward description of its
 * level-1 skill. Clicking the background hides the tip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Swift.Lib;

public class SkillLearnTipDlg : MonoBehaviour
{
    Image imgBg;
    GameObject skillItem;
    Text txtProp;
    void Awake()
    {
        var c = GetComponent<UICtrlPair>();
        imgBg = c.GetCtrlComponent<Image>("imgBg");
        skillItem = c.GetCtrl("skillItem");
        txtProp = c.GetCtrlComponent<Text>("txtProp");
        // Any click on the background hides the dialog without destroying it, so a later SetData
        // can fill it again.
        EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener((d)=>{this.gameObject.SetActive(false);});
    }

    public void SetData(int skgid)
    {
        skillItem.GetComponent<SkillTreeItem>().SetDataDlg(skgid);
        int skillId = Game.Config.ConfigHelper.GetSkillID(skgid, 1);
        var skillInfo = Game.Config.ConfigMgr.Instance.GetSkillInfo(skillId);
        if (skillInfo!=null){
            // Config text stores line breaks as a backslash followed by n, so these are turned
            // into real newlines. A missing skill clears the text instead.
            txtProp.text = skillInfo.reward_desc.Replace("\\n","\n");
        } else{
            txtProp.text = String.Empty;
        }
    }
}
