/*
 * Popup showing an expectation's name and its reward lines. SetData hides the new title, shows the
 * done title only when asked, clears the list and adds one text row per reward. Tapping the
 * background image hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using System.Collections.Generic;
using UnityEngine.EventSystems;
public class ExpectTipDlg : MonoBehaviour {

    private Text txtName;

    private Text txtNewTitle;

    private Text txtDoneTitle;

    private Transform tfList;
    private GameObject goItem;
    private Image imgBg;
    void Awake() {
        UICtrlPair uipair = base.GetComponent<UICtrlPair>();
        txtName = uipair.GetCtrlComponent<Text>("txtName");
        txtNewTitle = uipair.GetCtrlComponent<Text>("txtNewTitle");
        txtDoneTitle = uipair.GetCtrlComponent<Text>("txtDoneTitle");
        tfList = uipair.GetCtrlComponent<Transform>("tfList");
        goItem = uipair.GetCtrl("goItem");
        imgBg = uipair.GetCtrlComponent<Image>("imgBg");
        EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener((PointerEventData d) => {
            this.gameObject.SetActive(false);
        });
    }
    void Start() {
    }
    void Update() {
    }

    /// <summary>
    /// 显示期待值达成信息
    /// </summary>
    /// <param name="epid"></param>
    /// <param name="hastitle">是否显示已达成标题</param>
    public void SetData(int epid,bool hastitle=false) {
        // epinfo is used without a null check, so epid must exist in the config.
        ExpectInfo epinfo = ConfigMgr.Instance.GetExpectInfo(epid);
        this.txtName.text = epinfo.name;
        this.txtNewTitle.gameObject.SetActive(false);
        this.txtDoneTitle.gameObject.SetActive(hastitle);

        // Old reward rows are removed so the popup can be reused.
        GameObjectUtil.ClearChildren(tfList);
        List<RewardInfo> lstInfo = ConfigHelper.GetRewardList(epinfo.reward);

        // An empty reward list leaves the list blank.
        if(lstInfo.Count > 0) {
            GameObject go;
            RewardInfo rInfo = null;
            for(int i = 0; i < lstInfo.Count; i++) {
                rInfo = lstInfo[i];
                go = GameObjectUtil.CreateItem(goItem, tfList);
                // Rows that fail to create are skipped.
                if(go != null) {
                    // Each row reads as bonus name plus count in green. For example, a count of 50
                    // gives "name <color=green>+50</color>".
                    go.GetComponent<Text>().text = string.Format("{0} <color=green>+{1}</color>",BonusType.GetBonusName(rInfo.reward_type), rInfo.reward_count);
                }
            }
        }
    }
}
