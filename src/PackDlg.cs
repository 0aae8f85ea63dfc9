/*
 * Lists the player's inventory in a container and filters it with three toggles: all, item types
 * (EXP, Consume, Spirit) and equipment. Each filter change reloads the whole list from StuffMgr,
 * sorts it, and hides rows whose config type is outside the filter. Clicking a row opens the
 * equipment or the item info dialog. The item dialog's use callbacks send requests whose shared
 * reply handler shows the rewards and then refreshes, removes or rebuilds rows. Jump ids 501 to
 * 503 let other screens open a given tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia;
using Swift.Lib;
using Swift.Server;
using Swift;

public class PackDlg : MonoBehaviour
{
    private Transform tfContainer;

    private Toggle tgItems;
    private Toggle tgEquip;
    private Toggle tgAll;

    private Button btnBack;

    /// <summary>
    /// Rows currently built in tfContainer, in sorted order. RefreshCtrl and RemoveCtrl look rows
    /// up here by token, so this list must match the children of tfContainer.
    /// </summary>
    private List<StuffItemCtrl> lstItems;

    // Use this for initialization
    void Awake()
    {
        UICtrlPair pair = base.GetComponent<UICtrlPair>();

        tfContainer = pair.GetCtrlComponent<Transform>("tfContainer");

        tgItems = pair.GetCtrlComponent<Toggle>("tgItems");
        tgEquip = pair.GetCtrlComponent<Toggle>("tgEquip");
        tgAll = pair.GetCtrlComponent<Toggle>("tgAll");

        btnBack = pair.GetCtrlComponent<Button>("btnBack");

        btnBack.onClick.AddListener(OnBtnBack);

        lstItems = new List<StuffItemCtrl>();

        tgAll.onValueChanged.AddListener(OnTgAllClick);
        tgItems.onValueChanged.AddListener(OnTgItemsClick);
        tgEquip.onValueChanged.AddListener(OnTgEquipClick);

        JumpRegister();

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void JumpRegister()
    {
        JumpMgr.Instance.Register(501, OnBtnAll);
        JumpMgr.Instance.Register(502, OnBtnItem);
        JumpMgr.Instance.Register(503, OnBtnEquip);
    }

    /// <summary>
    /// Builds the list and then selects the all tab. If that toggle was already on, no
    /// value-changed event fires and the rows stay as LoadStuffList built them.
    /// </summary>
    public void SetData()
    {
        LoadStuffList();
        tgAll.isOn = true;
    }

    private void LoadStuffList()
    {
        // The row list and the container's children are cleared together, so no stale row survives
        // a rebuild.
        lstItems.Clear();

        //清除
        GameObjectUtil.ClearChildren(tfContainer);

        List<Stuff> list = new List<Stuff>();

        foreach (Stuff st in PlayerMgr.Instance.Player.StuffMgr.Values)
        {
            if (st.Used)
                continue;

            if (st.Count == 0)
                continue;

            if (st.stInfo.type == ItemTypeDefine.RTool)
                continue;

            list.Add(st);
        }

        list.Sort(Sort);

        for (int i = 0; i < list.Count; i++)
        {
            AddItem(list[i]);
        }
    }

    /// <summary>
    /// Sorts by config type ascending. Within one type, non-equipment goes by id ascending, while
    /// equipment goes by rank descending, then Level descending, then id ascending. Example: two
    /// rank-3 equipment pieces at Level 10 and Level 12 list the Level 12 one first.
    /// </summary>
    private int Sort(Stuff a, Stuff b)
    {
        int result = a.stInfo.type.CompareTo(b.stInfo.type);

        if (result == 0)
        {
            if (a.stInfo.type != ItemTypeDefine.Equip)
            {
                result = a.id.CompareTo(b.id);
            }
            else
            {
                result = b.stInfo.rank.CompareTo(a.stInfo.rank);

                if (result == 0)
                {
                    result = b.Level.CompareTo(a.Level);

                    if (result == 0)
                        result = a.id.CompareTo(b.id);
                }
            }
        }

        return result;
    }

    private void AddItem(Stuff st)
    {
        GameObject itemObj = DlgMgr.Instance.LoadDlg("Ctrl/StuffItem", this.tfContainer);
        StuffItemCtrl item = itemObj.GetComponent<StuffItemCtrl>();
        if (item != null)
        {
            item.SetData_Ins(st.Token, OnItemClick, true, true);

            Dbase args = new Dbase();
            args.Add("token", st.Token);
            // The first red point comes from RedPointMgr check 501 for this token. RefreshCtrl
            // later sets it from CanUse instead.
            bool show = RedPointMgr.Instance.Perform(501, args);
            item.SetRedPoint(show);

            this.lstItems.Add(item);
        }
    }

    private void OnItemClick(StuffItemCtrl ctrl)
    {
        // The config type of the clicked row picks the dialog. Equipment opens DlgEquipInfo with
        // the token. Anything else opens DlgItemInfo with the use and batch-use callbacks.
        ItemInfo info = ConfigMgr.Instance.GetItemInfo(ctrl.stuffID);

        if (info.type == ItemTypeDefine.Equip)
        {
            GameObject dlgObj = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo", DlgGroup.Middle);
            DlgEquipInfo dlg = dlgObj.GetComponent<DlgEquipInfo>();
            if (dlg != null)
            {
                dlg.SetData(ctrl.stuffToken);
            }
        }
        else
        {
            GameObject dlgObj = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle);
            DlgItemInfo dlg = dlgObj.GetComponent<DlgItemInfo>();
            if (dlg != null)
            {
                dlg.SetData_Use(ctrl.stuffID, ctrl.stuffToken, OnUseItem, OnBatchUseItem);
            }
        }
    }

    private void OnUseItem(int id, string itemtag)
    {
        Stuff st = PlayerMgr.Instance.Player.StuffMgr.Query(itemtag);
        if (st == null)
            return;

        // CanUse is checked locally, so a request goes out only when the stuff reports it can be
        // used. Otherwise a tip is shown.
        if (!st.CanUse())
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("数量不足");
            return;
        }

        Dbase req = new Dbase();
        req.Add("token", itemtag);
        GameSession.Instance.SendAsyn(3350, req, OnUse_Callback, true, 4000, false);
    }

    private void OnBatchUseItem(int id, string itemtag)
    {
        Stuff st = PlayerMgr.Instance.Player.StuffMgr.Query(itemtag);
        if (st == null)
            return;

        if (!st.CanUse())
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("数量不足");
            return;
        }

        Dbase req = new Dbase();
        req.Add("token", itemtag);
        // Batch use differs from single use only in the request id, 3351 instead of 3350. Both
        // replies go to OnUse_Callback.
        GameSession.Instance.SendAsyn(3351, req, OnUse_Callback, true, 4000, false);
    }

    private void OnUse_Callback(Dbase args)
    {
        if (RpcResponseUtil.IsSuccessAll(args))
        {
            List<Dbase> resultlst = args.QueryDbaseList("result");

            GameObject bonusdlgObj = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
            BonusDlg dlg = bonusdlgObj.GetComponent<BonusDlg>();
            dlg.SetData(resultlst, string.Empty);

            //这里还区分是否刷新列表
            bool refresh_list = false;
            // Any item reward causes a full rebuild, because item rewards can change which rows
            // exist. Otherwise only the used row is touched.
            for (int i = 0; i < resultlst.Count; i++)
            {
                if (resultlst[i].QueryInt("type") == BonusType.Item)
                {
                    refresh_list = true;
                    break;
                }
            }

            string st_token = args.QueryString("token");

            GameObject itemdlgObj = DlgMgr.Instance.FindDlg("CommonInfo/DlgItemInfo");

            // Rows are updated only while the item info dialog exists and is active. Otherwise the
            // handler ends after showing the rewards.
            if (itemdlgObj == null || !itemdlgObj.activeSelf)
                return;

            Stuff st = PlayerMgr.Instance.Player.StuffMgr.Query(st_token);
            // A missing stuff means the used stack is gone, so the info dialog closes and its row
            // is removed or the list rebuilt. Otherwise the dialog refreshes with the remaining
            // stack.
            if (st == null)
            {
                itemdlgObj.SetActive(false);

                if (refresh_list)
                    //刷新列表
                    ShowItemList(CurFilter, true);
                else
                //不刷新列表    
                    RemoveCtrl(st_token);
            }
            else
            {
                DlgItemInfo idlg = itemdlgObj.GetComponent<DlgItemInfo> ();
                idlg.RefreshData_Ins(st_token);

                if(refresh_list)
                    //刷新列表
                    ShowItemList(CurFilter, true);
                else
                //不刷新列表    
                    RefreshCtrl(st_token);
            }
        }
        else
            SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(args));
    }

    void RefreshCtrl(string sttoken)
    {
        for (int i = 0; i < lstItems.Count; i++)
        {
            if (lstItems[i].stuffToken == sttoken)
            {
                lstItems[i].RefreshData();
                Stuff st = PlayerMgr.Instance.Player.StuffMgr.Query(sttoken);
                // Expects the token to still be in StuffMgr. This holds when called from
                // OnUse_Callback, which only calls here after the query returned a stuff.
                lstItems[i].SetRedPoint(st.CanUse());
                return;
            }
        }
    }

    void RemoveCtrl(string sttoken)
    {
        for (int i = 0; i < lstItems.Count; i++)
        {
            if (lstItems[i].stuffToken == sttoken)
            {
                GameObject rowObj = lstItems[i].gameObject;
                lstItems.RemoveAt(i);

                GameObject.Destroy(rowObj);
                return;
            }
        }
    }

    List<int> CurFilter;
    /// <summary>
    /// Always rebuilds every row through LoadStuffList, then stores the filter for later refreshes.
    /// A filter containing 0 shows every row. Rows whose item config is missing keep their current
    /// active state.
    /// </summary>
    private void ShowItemList(List<int> typefilters, bool reload = false)
    {
        LoadStuffList();

        this.CurFilter = typefilters;

        bool show = true;

        for (int i = 0; i < lstItems.Count; i++)
        {
            ItemInfo info = ConfigMgr.Instance.GetItemInfo(lstItems[i].stuffID);
            if (info == null)
                continue;

            if (typefilters.Contains(0))
                show = true;
            else
                show = typefilters.Contains(info.type);

            lstItems[i].gameObject.SetActive(show);
        }
    }

    void OnTgItemsClick(bool isOn)
    {
        if (isOn)
        {
            List<int> filters = new List<int>();
            filters.Add(ItemTypeDefine.EXP);
            filters.Add(ItemTypeDefine.Consume);
            filters.Add(ItemTypeDefine.Spirit);

            ShowItemList(filters);
        }
    }

    void OnBtnItem()
    {
        // Turning the wanted toggle on fires its value-changed handler, which applies the matching
        // filter. The other two toggles are switched off explicitly.
        tgItems.isOn = true;
        tgAll.isOn = false;
        tgEquip.isOn = false;
    }

    void OnTgEquipClick(bool isOn)
    {
        if (isOn)
        {
            List<int> filters = new List<int>();
            filters.Add(ItemTypeDefine.Equip);

            ShowItemList(filters);
        }
    }

    void OnBtnEquip()
    {
        tgItems.isOn = false;
        tgAll.isOn = false;
        tgEquip.isOn = true;
    }

    void OnTgAllClick(bool isOn)
    {
        if (isOn)
        {
            List<int> filters = new List<int>();
            filters.Add(0);

            ShowItemList(filters);
        }
    }

    void OnBtnAll()
    {
        tgItems.isOn = false;
        tgAll.isOn = true;
        tgEquip.isOn = false;
    }

    private void OnBtnBack()
    {
        this.gameObject.SetActive(false);
    }

}
