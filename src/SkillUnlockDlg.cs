/*
 * Shows what unlocking a skill tree floor needs: a preview of the floor's skills, one row per
 * condition styled as met or unmet, and an unlock button. SetData stores the floor, loads both
 * lists, then shows or hides the unlock button according to canUnlock. LoadCondition decides
 * whether the button can be pressed: it is disabled as soon as any condition is unmet. Pressing it
 * sends an unlock request for the stored floor. On success the dialog opens SkillUnlockTipDlg for
 * that floor and hides itself; on failure it shows the server's description.
 */
using UnityEngine;
using Swift.Lib;
using UnityEngine.UI;

public class SkillUnlockDlg : MonoBehaviour {
    GameObject conditionItem;
    Transform conditionContainer;
    GameObject unlockTip;
    Transform skillList;
    Button btnUnlock;
    Button btnCancel;

    /// <summary>
    /// Floor set by SetData; both the unlock request and the success tip read it.
    /// </summary>
    int floor;

    public void Awake() {
        var c = GetComponent<UICtrlPair>();
        conditionItem = c.GetCtrl("conditionItem");
        conditionContainer = c.GetCtrlComponent<Transform>("conditionContainer");
        unlockTip = c.GetCtrl("unlockTip");
        skillList = c.GetCtrlComponent<Transform>("skillList");
        btnUnlock = c.GetCtrlComponent<Button>("btnUnlock");
        btnCancel = c.GetCtrlComponent<Button>("btnCancel");
        btnUnlock.onClick.AddListener(OnBtnUnlock);
        btnCancel.onClick.AddListener(OnBtnCancel);

    }

    public void SetData(int floorindex, bool canUnlock=true) {
        floor = floorindex;
        LoadSkillFloor(floorindex);
        LoadCondition(floorindex);
        // Visibility is set after LoadCondition, so the button stays hidden when canUnlock is
        // false even if every condition is met.
        if (!canUnlock)
        {
            btnUnlock.gameObject.SetActive(false);
        }else
        {
            btnUnlock.gameObject.SetActive(true);
        }

    }

    void LoadSkillFloor(int floorindex) {
        GameObjectUtil.ClearChildren(skillList);
        // The preview reuses the floor row component on skillList, so that row's own lock and
        // activate logic also runs inside this dialog.
        skillList.GetComponent<SkillTreeFloor>().SetData(floorindex);
    }

    void LoadCondition(int floorindex) {
        GameObjectUtil.ClearChildren(conditionContainer);
        var skillftinfo = Game.Config.ConfigMgr.Instance.GetSkillTreeFloorInfo(floorindex);
        // The tip starts hidden on each load and is shown again only by an unmet condition.
        unlockTip.SetActive(false);

        // Condition 0 means no conditions: the list stays empty and the button can be pressed.
        if (skillftinfo.condition == 0) {
            SetUnlockBtnActive(true);
            return;
        }

        var condlist = Game.Config.ConfigHelper.GetConditionsInGp(skillftinfo.condition);
        var player = PlayerMgr.Instance.Player;
        GameObject go = null;
        Text txtdesc = null;
        
        bool bCanUnlock = true;
        foreach (var skCond in condlist) {
            go = GameObjectUtil.CreateItem(conditionItem, conditionContainer);
            // Each condition item needs Desc and Sign children; the text color and the sign's
            // visibility show whether the condition is met.
            txtdesc = go.transform.Find("Desc").GetComponent<Text>();
            
            txtdesc.text = skCond.desc;

            // State 1 marks a met condition; any unmet one disables unlocking and shows unlockTip.
            if (player.GrowProfile.GetCondState(skCond.id) == 1)
            {

                txtdesc.color= Color.white;
                go.transform.Find("Sign").gameObject.SetActive(true);
            }
            else
            {

                unlockTip.SetActive(true);
                txtdesc.color=new Color(1,0.4117647f,0.41960785f,1);
                go.transform.Find("Sign").gameObject.SetActive(false);
                bCanUnlock = false;
            }
        }

        SetUnlockBtnActive(bCanUnlock);
    }
    void SetUnlockBtnActive(bool enable)
    {
        // The label color and the scale tween follow the same state as the button, and the tween
        // is reset before being switched on or off.
        btnUnlock.interactable = enable;
        Text txt = btnUnlock.transform.Find("Text").GetComponent<Text>();
        if(enable) {txt.color=new Color(1,0.96862745f,0.4509804f,1);}
        else{txt.color=Color.white;}
        var tweenScale = btnUnlock.GetComponent<TweenScale>();
        tweenScale.ResetToBeginning();
        tweenScale.enabled=enable;
    }

    void OnBtnUnlock() {
        var dbSend = new Dbase();
        dbSend.Add("fr", floor);
        // The request carries the floor under key fr, with masking on and no automatic retry.
        GameSession.Instance.SendAsyn(4000, dbSend, OnUnlockCallback, enableMask: true, autoRetry: false);
    }

    void OnBtnCancel() {
        gameObject.SetActive(false);
    }

    void OnUnlockCallback(Dbase db) {
        if (Swift.Server.RpcResponseUtil.IsSuccessAll(db)) {
            var obj = DlgMgr.Instance.ShowDlg("SkillUnlockTipDlg", DlgGroup.Middle, null);
            if (obj != null) {
                var dlg = obj.GetComponent<SkillUnlockTipDlg>();
                dlg.SetData(floor);

            }
            gameObject.SetActive(false);
        }
        else {
            Swift.SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(Swift.Server.RpcResponseUtil.Desc(db));
        }

    }
}
