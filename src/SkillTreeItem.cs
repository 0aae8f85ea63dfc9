/*
 * Shows one skill group in the tree as an icon, a rank-colored name and a status tip, and handles
 * learning it. SetData looks up the player's skill for the group. An unlearned group gets a dark
 * overlay, a grey name when its floor is not open, and a red point when it can be learned; a
 * learned one shows its level. Clicking the icon opens the skill info dialog in a locked-floor,
 * learnable or learned mode. Learning sends a request with the group id and, on success, shows
 * SkillLearnTipDlg for the group stored in gid.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Swift.Lib;
using Swift.Server;
using DraroTia.Business;

public class SkillTreeItem : MonoBehaviour {
    SkillItemCtrl icon;
    Text txtSkillName;
    Text txtSkillTip;
    GameObject goDark;
    GameObject goRedpoint;
    /// <summary>
    /// Group id from the last SetData call. The learn callback reads it to fill the tip dialog;
    /// SetDataDlg leaves it unchanged.
    /// </summary>
    int gid;
    void Awake() {
        var c = GetComponent<UICtrlPair>();
        icon = c.GetCtrlComponent<SkillItemCtrl>("icon");
        txtSkillName = c.GetCtrlComponent<Text>("skillname");
        txtSkillTip = c.GetCtrlComponent<Text>("skilltip");
        goDark = c.GetCtrl("dark");
        goRedpoint = c.GetCtrl("redpoint");
    }

    void Start() {
    }

    void Update() {
    }

    public void SetData(int skgid) {
        this.gid = skgid;
        var skill = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(gid);
        if (skill == null) {
            icon.SetData_Tmp(gid, 0, OnItemClick);
            var skillGroupInfo = Game.Config.ConfigHelper.GetSkillGroupInfo(gid);
            var rankInfo = Game.Config.ConfigMgr.Instance.GetRankInfo(skillGroupInfo.rank);
            // Only groups on an open floor get their rank color in the name; groups on other
            // floors are shown in grey.
            var activeFloor = PlayerMgr.Instance.Player.GrowProfile.GetSkillFloor(Game.Config.ConfigHelper.GetSkillFloor(skgid)) == 1;
            if(activeFloor)
            {
                txtSkillName.text = String.Format("<color=#{0}>{1}</color>", rankInfo.color, skillGroupInfo.name);
            }
            else
            {
                txtSkillName.text = String.Format("<color=grey>{0}</color>", skillGroupInfo.name);

            }
            txtSkillTip.text = String.Empty;
            goDark.SetActive(true);
            // Only unlearned groups can show the red point; the learned branch always hides it.
            DealRedPoint();
        }
        else {
            icon.SetData_Tmp(gid, skill.level, OnItemClick);
            var skillInfo = skill.Info;
            var rankInfo = Game.Config.ConfigMgr.Instance.GetRankInfo(skillInfo.rank);
            txtSkillName.text = String.Format("<color=#{0}>{1}</color>", rankInfo.color, skillInfo.name);
            txtSkillTip.text = String.Empty;
            goDark.SetActive(false);
            goRedpoint.SetActive(false);
        }

        // Runs after the red point has been set, because the tip text depends on whether it is
        // visible.
        DealSkillTip();
    }

    public void SetDataDlg(int skgid){
        icon.SetData_Tmp(skgid, 0, OnItemClick);
        var skillGroupInfo = Game.Config.ConfigHelper.GetSkillGroupInfo(skgid);
        var rankInfo = Game.Config.ConfigMgr.Instance.GetRankInfo(skillGroupInfo.rank);
        txtSkillName.text = String.Format("<color=#{0}>{1}</color>", rankInfo.color, skillGroupInfo.name);
    }

    void DealRedPoint() {
        goRedpoint.SetActive(bnCommonHelper.CanSkillLearned(PlayerMgr.Instance.Player, gid));
    }



    void DealSkillTip() {
        // The learnable tip takes priority over the full-level tip. If neither applies, the tip
        // object is hidden.
        if (goRedpoint.activeSelf) {
            txtSkillTip.gameObject.SetActive(true);
            txtSkillTip.text = "（可学习）";
            return;
        }

        var skill = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(gid) ;
        if (skill != null && skill.isFullLevel) {
            txtSkillTip.gameObject.SetActive(true);
            txtSkillTip.text = String.Format("<color=#CEFBDE>（满级）</color>");
            return;
        }

        txtSkillTip.gameObject.SetActive(false);
    }
    void OnItemClick(int skgid) {
        var obj = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle);
        var dlg = obj.GetComponent<DlgSkillInfo>();
        if (dlg != null) {
            var activeFloor = PlayerMgr.Instance.Player.GrowProfile.GetSkillFloor(Game.Config.ConfigHelper.GetSkillFloor(skgid)) == 1;
            var skill = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(skgid);
            var learned = skill != null;
            // There are three cases. If the floor is not open, the dialog shows the locked view.
            // If the floor is open but the skill is unlearned, it shows the learn view wired to
            // OnLearnSkill. A learned skill on an open floor falls through to the normal view with
            // its level.
            if (activeFloor) {
                if (!learned) { 
                    dlg.SetDataUnlearned(skgid, 0, 1);
                    dlg.OnLearnEvent = this.OnLearnSkill;
                    return;
                }

               
            }   
            else{
                 dlg.SetDataUnlocked(skgid, 0, 1);
                 return;
            }
            
            
            dlg.SetData(skgid, 0, skill.level, false);
        }
    }

    void OnLearnSkill(int gid) {
        var sendData = new Dbase();
        sendData.Add("sk", gid);
        // The request carries the group id under key sk, with masking on and no automatic retry.
        GameSession.Instance.SendAsyn(4010, sendData, OnLearnCallback, enableMask: true, autoRetry: false);
    }


    void OnLearnCallback(Dbase db) {
        if (Swift.Server.RpcResponseUtil.IsSuccessAll(db)) {
            // On success, opens the learn tip for gid, the group set by the last SetData. On
            // failure, the server's description is shown as a tip message.
            var obj = DlgMgr.Instance.ShowDlg("SkillLearnTipDlg", DlgGroup.Middle, null);
            if (obj!=null){
                var dlg = obj.GetComponent<SkillLearnTipDlg>();
                dlg.SetData(gid);
            }
        }
        else {
            Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(Swift.Server.RpcResponseUtil.Desc(db));
        }
    }
}
