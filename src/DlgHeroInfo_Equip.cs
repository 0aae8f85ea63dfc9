/*
 * Equipment panel for the hero view with six slot transforms. Only slots 1–4 are in slotDic and
 * are drawn from hero.Equip, which keys item tokens by slot number as a string. Clicking a filled
 * slot opens an info dialog with take-off and replace hooks, and an empty slot opens a selection
 * dialog; slots 5 and 6 only show a tip. Take-off and equip go to the server as requests 3105 and
 * 3102. On success the callback given to SetData runs so the owner can redraw, and on failure the
 * reply's description is shown. SetData must come before any click or HasEquip, since hero is
 * unset until then.
 */
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 英雄装备页
/// </summary>
public class DlgHeroInfo_Equip : MonoBehaviour
{
    private Transform tsE1;
    private Transform tsE2;
    private Transform tsE3;
    private Transform tsE4;
    private Transform tsE5;
    private Transform tsE6;
    /// <summary>
    /// Holds only slots 1–4, and ShowInfo walks just this map, so e5 and e6 are never drawn.
    /// </summary>
    private Dictionary<int, Transform> slotDic;

    /// <summary>
    /// Owner callback stored by SetData; may be null, which both server callbacks check before
    /// calling it.
    /// </summary>
    private System.Action OnSetEquipEvent;

    /// <summary>
    /// 当前英雄
    /// </summary>
    Hero hero;

    #region common function

    // Use this for initialization
    void Awake()
    {
        UICtrlPair icp = this.GetComponent<UICtrlPair>();
        tsE1 = icp.GetCtrlComponent<Transform>("e1");
        // Each slot's child "btn" is wired to that slot's own click handler.
        var bt= tsE1.Find("btn").GetComponent<Button>();
        bt.onClick.AddListener(this.OnE1Click);

        tsE2 = icp.GetCtrlComponent<Transform>("e2");
        bt = tsE2.Find("btn").GetComponent<Button>();
        bt.onClick.AddListener(this.OnE2Click);

        tsE3 = icp.GetCtrlComponent<Transform>("e3");
        bt = tsE3.Find("btn").GetComponent<Button>();
        bt.onClick.AddListener(this.OnE3Click);

        tsE4 = icp.GetCtrlComponent<Transform>("e4");
        bt = tsE4.Find("btn").GetComponent<Button>();
        bt.onClick.AddListener(this.OnE4Click);

        tsE5 = icp.GetCtrlComponent<Transform>("e5");
        bt = tsE5.Find("btn").GetComponent<Button>();
        bt.onClick.AddListener(this.OnE5Click);

        tsE6 = icp.GetCtrlComponent<Transform>("e6");
        bt = tsE6.Find("btn").GetComponent<Button>();
        bt.onClick.AddListener(this.OnE6Click);

        slotDic = new Dictionary<int, Transform>();
        slotDic.Add(1, this.tsE1);
        slotDic.Add(2, this.tsE2);
        slotDic.Add(3, this.tsE3);
        slotDic.Add(4, this.tsE4);
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    #endregion

    #region custom function

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="h"></param>
    public void SetData(Hero h, System.Action SetEquipEvent)
    {
        this.hero = h;
        this.OnSetEquipEvent = SetEquipEvent;

        ShowInfo();
    }

    /// <summary>
    /// Checks by item token, not slot number; the owner uses it to see whether a changed item is
    /// worn by this hero.
    /// </summary>
    public bool HasEquip(string etoken)
    {
        return hero.HasEquip(etoken);
    }

    void ShowInfo()
    {
        string eToken = string.Empty;
        foreach (var kv in this.slotDic)
        {
            if (hero.HasEquip(kv.Key) == true)
            {
                // The slot number is the key as a string, for example slot 3 reads key "3".
                eToken = hero.Equip.QueryString(kv.Key.ToString());
                this.SetEquipIcon(kv.Value, eToken);
            }
            else
            {
                SetEmpty(kv.Value, kv.Key);
            }
        }
    }

    void SetEquipIcon(Transform ts, string token)
    {
        var ctrl = ts.Find("equip").GetComponent<StuffItemCtrl>();
        // In a filled slot the button's "redpoint" child, if present, is hidden.
        var tsBtnRed = ts.Find("btn/redpoint");
        if (tsBtnRed == null) { }
        else { tsBtnRed.gameObject.SetActive(false); }

        ctrl.gameObject.SetActive(true);
        ctrl.SetData_Ins(token, null, false, true);
        ctrl.SetRaycastTarget(false);
    }

    void SetEmpty(Transform ts, int equipindex)
    {
        // An empty slot just hides its "equip" icon.
        ts.Find("equip").gameObject.SetActive(false);
    }

    //序号1
    void OnE1Click()
    {
        int index = 1;

        // The same pattern repeats for slots 1–4: a filled slot opens the info dialog with
        // actions, and an empty one opens selection.
        if (hero.HasEquip(index))
        {
            ShowEquipInfo(index, true);
        }
        else
        {
            this.SelectEquip(index);
        }
    }
    void OnE2Click()
    {
        int index = 2;

        if (hero.HasEquip(index))
        {
            ShowEquipInfo(index, true);
        }
        else
        {
            this.SelectEquip(index);
        }
    }
    void OnE3Click()
    {
        int index = 3;

        if (hero.HasEquip(index))
        {
            ShowEquipInfo(index, true);
        }
        else
        {
            this.SelectEquip(index);
        }
    }
    void OnE4Click()
    {
        int index = 4;

        if (hero.HasEquip(index))
        {
            ShowEquipInfo(index, true);
        }
        else
        {
            this.SelectEquip(index);
        }
    }

    void OnE5Click()
    {
        // Slots 5 and 6 have no equip logic; clicking them only shows this tip.
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("转世后开启传家宝栏位");
    }

    void OnE6Click()
    {
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("转世后开启传家宝栏位");
    }

    void ShowEquipInfo(int index, bool hasfunc)
    {
        var go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo", DlgGroup.Middle);
        DlgEquipInfo dlg = go.GetComponent<DlgEquipInfo>();
        if (dlg != null)
        {
            string eToken = hero.Equip.QueryString(index.ToString());
            dlg.SetData(eToken, index, true,hasfunc);
            if (hasfunc)
            {
                // Take off sends request 3105, and replace reopens selection for the same slot.
                dlg.OnTakeOffEvent = this.TakeOff;
                dlg.OnReplaceEvent = this.SelectEquip;
            }
        }
    }

    /// <summary>
    /// 卸下装备
    /// </summary>
    /// <param name="index"></param>
    void TakeOff(int index)
    {
        Swift.Lib.Dbase args = new Swift.Lib.Dbase();
        args.Add("token", hero.Token);
        args.Add("index", index);
        // Sends the hero token under "token" with the slot index; the equip request uses "htoken"
        // instead.
        GameSession.Instance.SendAsyn(3105, args, TakeOff_Callback, true, 4000, false);
    }

    /// <summary>
    /// 卸下装备回调
    /// </summary>
    /// <param name="args"></param>
    void TakeOff_Callback(Dbase args)
    {
        if (args.IsSuccessAll())
        {

            if (this.OnSetEquipEvent == null)
            {
                return;
            }

            // In DlgHeroInfo this is OnEquipChange, which redraws with stat deltas.
            this.OnSetEquipEvent();
        }
        else
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, args.Desc());
        }
    }

    /// <summary>
    /// 选择装备穿上
    /// </summary>
    /// <param name="index"></param>
    void SelectEquip(int index)
    {
        var go = DlgMgr.Instance.ShowDlg("Hero/DlgSelectEquip", DlgGroup.Middle);
        DlgSelectEquip dlg = go.GetComponent<DlgSelectEquip>();
        if (dlg != null)
        {
            string eToken = hero.Equip.QueryString(index.ToString());
            // Passes the slot's current item token so the selection dialog knows what is equipped;
            // the chosen item returns through SetEquip.
            dlg.SetData(eToken, index, SetEquip);
        }
    }

    void SetEquip(int index, string etoken)
    {
        // Slots above 4 are refused locally with a message, and no request is sent.
        if (index > 4)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, "装备栏未解锁！");
            return;
        }

        Swift.Lib.Dbase args = new Swift.Lib.Dbase();
        args.Add("htoken", hero.Token);
        args.Add("index", index);
        args.Add("etoken", etoken);
        // Request 3102 carries the hero token, the slot index and the chosen item token.
        GameSession.Instance.SendAsyn(3102, args, SetEquip_Callback, true, 4000, false);
    }

    /// <summary>
    /// 穿装备回调
    /// </summary>
    /// <param name="args"></param>
    void SetEquip_Callback(Dbase args)
    {
        if (args.IsSuccessAll())
        {

            if (this.OnSetEquipEvent == null)
            {
                return;
            }

            this.OnSetEquipEvent();
        }
        else
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, args.Desc());
        }
    }

    #endregion
}
