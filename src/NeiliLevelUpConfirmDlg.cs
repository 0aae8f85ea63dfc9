/*
 * Confirms a breakthrough that costs an item. NeiliDlg calls SetData with the current NeiliID and
 * its BreakOut action. The dialog then shows the current and next stage names, the next row's
 * required item, and the owned count against the required count. The break-out button runs the
 * stored action only when stock suffices, and NeiliDlg hides this dialog after a successful
 * request. Clicking the icon opens details for the required item.
 */
using Game;
using Game.Config;
using DraroTia;
using Swift;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// 内力突破确定对话框
public class NeiliLevelUpConfirmDlg : MonoBehaviour
{
    Text txtNow;
    Text txtNext;
    Image imgIcon;
    Image imgFrame;
    Text txtCount;
    Button btnBreakOut;
    Button btnClose;

    /// <summary>
    /// Set by SetData: the action to run on confirm, the next row id (current + 1), and whether
    /// stock was short when SetData ran.
    /// </summary>
    Action OnBreakOut;
    int nextNeili;
    bool notEnough;

    void Awake()
    {
        UICtrlPair uiCtrlDlg = GetComponent<UICtrlPair>();
        txtNow = uiCtrlDlg.GetCtrlComponent<Text>("txtNow");
        txtNext = uiCtrlDlg.GetCtrlComponent<Text>("txtNext");
        imgIcon = uiCtrlDlg.GetCtrlComponent<Image>("imgIcon");
        imgFrame = uiCtrlDlg.GetCtrlComponent<Image>("imgFrame");
        txtCount = uiCtrlDlg.GetCtrlComponent<Text>("txtCount");

        EventTriggerListener.Get(imgIcon.gameObject).onPointerClick.AddListener(OnIconClick);

        btnClose = uiCtrlDlg.GetCtrlComponent<Button>("btnClose");
        // Closing only deactivates the dialog; no callback runs.
        btnClose.onClick.AddListener(() => {
            gameObject.SetActive(false);
        });

        btnBreakOut = uiCtrlDlg.GetCtrlComponent<Button>("btnBreakOut");
        btnBreakOut.onClick.AddListener(OnBtnBreakOutClick);        
    }

	// Use this for initialization
	void Start ()
    {
	}

	// Update is called once per frame
	void Update ()
    {
	}

    public void SetData(int curNeili, Action callback)
    {
        OnBreakOut = callback;
        nextNeili = curNeili + 1;
        NeiliInfo cur = ConfigMgr.Instance.GetNeiliInfo(curNeili);
        NeiliInfo next = ConfigMgr.Instance.GetNeiliInfo(nextNeili);
        // Both names have three forms. A "0" sub level gives the level name alone, a "0"
        // progress gives level plus sub level, and otherwise the full name is used with a "·"
        // before the progress.
        if (cur.sub_level_name.Equals("0"))
        {
            txtNow.text = cur.level_name;
        }
        else if (cur.sub_level_progress_name.Equals("0"))
        {
            txtNow.text = cur.level_name + cur.sub_level_name;
        }
        else
        {
            txtNow.text = string.Format("{0}{1}·{2}", cur.level_name, cur.sub_level_name, cur.sub_level_progress_name);
        }        
        if (next.sub_level_name.Equals("0"))
        {
            txtNext.text = next.level_name;
        }
        else if (next.sub_level_progress_name.Equals("0"))
        {
            txtNext.text = string.Format("{0}{1}", next.level_name, next.sub_level_name);
        }
        else
        {
            txtNext.text = string.Format("{0}{1}·{2}", next.level_name, next.sub_level_name, next.sub_level_progress_name);
        }

        ItemInfo itemInfo = ConfigMgr.Instance.GetItemInfo(next.item_id);
        imgIcon.sprite = IconMgr.GetItem(itemInfo.icon.ToString());
        imgFrame.sprite = IconMgr.GetComFrame(itemInfo.rank.ToString());

        // notEnough reflects the count at the moment SetData runs. Example: 2 owned against 3
        // required sets it and shows the 2 in red.
        int cnt = PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(next.item_id);
        int req = next.item_num;
        notEnough = req > cnt;
        if (req > cnt)
        {
            txtCount.text = string.Format("<color=red>{0}</color> / {1}", cnt, req);
        }
        else
        {
            txtCount.text = string.Format("{0} / {1}", cnt, req);
        }
    }

    void OnBtnBreakOutClick()
    {
        // Short stock shows a message and keeps the dialog open. A missing callback does nothing.
        if(notEnough)
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, "突破所需物品数量不足！");
            return;
        }
        if (OnBreakOut == null)
        {
            return;
        }
        OnBreakOut();
    }

    void OnIconClick(PointerEventData data)
    {
        GameObject go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle);
        DlgItemInfo info = go.GetComponent<DlgItemInfo>();
        if (info != null)
        {
            // Looks up the nextNeili row again to pass its item_id to the info dialog.
            NeiliInfo ni = ConfigMgr.Instance.GetNeiliInfo(nextNeili);
            info.SetData_Info(ni.item_id, string.Empty);
        }
    }
}
