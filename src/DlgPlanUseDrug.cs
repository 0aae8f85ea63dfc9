/*
 * Shows a dialog that offers to use a healing stuff item. Awake wires the controls and builds a
 * table of two item ids, each with the number of units one press uses. SetData(callback) must run
 * before the dialog is used: it picks the first table entry the player holds any of, then fills in
 * the icon, frame, count and button label. DoUse sends a one-key-use command. On success, the
 * reply opens the bonus dialog, hides this one and runs the stored callback; on failure, a tip
 * message is shown.
 */
using Game.Config;
using DraroTia;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class DlgPlanUseDrug : MonoBehaviour
{
    private Image imgIcon;
    private Image imgFrame;
    private Text txtCount;
    private Button btnUse;
    private Button btnClose;
    private Image imgBg;

    /// <summary>
    /// Maps a stuff id to how many units one press uses; SetData reads both the key and the value.
    /// </summary>
    private Dictionary<int, int> DicDrug;

    private int itemid;

    private Action AfterDrugEvent;

    private void Awake()
    {
        UICtrlPair ctrlPair = base.GetComponent<UICtrlPair>();
        imgIcon = ctrlPair.GetCtrlComponent<Image>("imgIcon");
        imgFrame = ctrlPair.GetCtrlComponent<Image>("imgFrame");
        txtCount = ctrlPair.GetCtrlComponent<Text>("txtCount");
        btnUse = ctrlPair.GetCtrlComponent<Button>("btnUse");
        btnUse.onClick.AddListener(DoUse);
        btnClose = ctrlPair.GetCtrlComponent<Button>("btnClose");
        btnClose.onClick.AddListener(OnBtnClose);
        EventTriggerListener.Get(imgFrame.gameObject).onPointerClick.AddListener(OnItemClick);
        imgBg = ctrlPair.GetCtrlComponent<Image>("imgBg");
        // A background click only hides the dialog; AfterDrugEvent is not run on this path.
        EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener(delegate (PointerEventData d)
        {
            gameObject.SetActive(false);
        });
        DicDrug = new Dictionary<int, int>();
        DicDrug.Add((int)StuffId.EatDrug_MiddleHeal, 1);
        DicDrug.Add((int)StuffId.EatDrug_MinorHeal, 3);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(Action callback)
    {
        AfterDrugEvent = callback;
        // If no entry has stock, iCount ends at 0 and itemid stays the middle heal, so the icon
        // still shows and the zero branch below is taken.
        int iCount = 0;
        itemid = (int)StuffId.EatDrug_MiddleHeal;
        int useCount = 1;
        foreach (KeyValuePair<int, int> kv in DicDrug)
        {
            iCount = bnCommonHelper.GetStuffCount(PlayerMgr.Instance.Player, kv.Key);
            if (iCount > 0)
            {
                itemid = kv.Key;
                useCount = kv.Value;
                break;
            }
        }
        ItemInfo info = ConfigMgr.Instance.GetItemInfo(itemid);
        imgIcon.sprite = IconMgr.GetItem(info.icon.ToString());
        imgFrame.sprite = IconMgr.GetComFrame(info.rank.ToString());
        if (iCount > 0)
        {
            // Clamps the label to what is held: holding 2 minor heals with a per-use count of 3
            // gives the label "使用2个".
            if (useCount > iCount)
                useCount = iCount;
            btnUse.transform.Find("Txt").GetComponent<Text>().text = string.Format("使用{0}个", useCount);
            txtCount.text = iCount.ToString();
        }
        else
        {
            btnUse.transform.Find("Txt").GetComponent<Text>().text = "使用";
            // An empty stock shows a red 0 and a label with no number.
            txtCount.text = string.Format("<color=red>{0}</color>", iCount);
        }
    }

    /// <summary>
    /// Enabled buttons get a pale yellow label (255, 247, 115); disabled ones get a white label.
    /// </summary>
    private void SetBtnUseActive(bool enable)
    {
        btnUse.interactable = enable;
        Text text = btnUse.transform.Find("Txt").GetComponent<Text>();
        if (enable)
        {
            text.color = new Color(255 / 255.0f, 247 / 255.0f, 115 / 255.0f, 255 / 255.0f);
        }
        else
        {
            text.color = Color.white;
        }
    }

    private void DoUse()
    {
        // The request carries no parameters, so the itemid and count chosen in SetData are not
        // sent.
        GameSession.Instance.SendAsyn((int)GameCmd._3950_OneKeyUse, null, new RpcRequestCallback(OnUsedCallBack));
    }
    private void OnUsedCallBack(Dbase args)
    {
        // The bonus dialog opens before this dialog hides, and the callback runs last.
        if (RpcResponseUtil.IsSuccessAll(args))
        {
            List<Dbase> result = args.QueryDbaseList("result");
            GameObject goUI = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
            BonusDlg bonusdlg = goUI.GetComponent<BonusDlg>();
            bonusdlg.SetData(result, string.Empty);
            gameObject.SetActive(false);
            if (AfterDrugEvent != null)
                AfterDrugEvent();
        }
        else
        {
            MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(args));
        }
    }

    private void OnBtnClose()
    {
        gameObject.SetActive(false);
    }

    private void OnItemClick(PointerEventData data)
    {
        // Shows the info dialog for whichever itemid SetData last selected.
        GameObject go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle);
        DlgItemInfo dlg = go.GetComponent<DlgItemInfo>();
        if (dlg != null)
        {
            dlg.SetData_Info(itemid, string.Empty);
        }
    }
}
