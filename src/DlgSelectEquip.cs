
/*
 * Shows a picker for one equipment slot. SetData fills the header with the item now worn in that
 * slot, or shows the unarmed hint when the token is empty. It then lists every other equipment
 * item the player owns whose sub type equals the slot number, strongest first. Each row is a
 * DlgSelectEquip_Item that calls back into OnSelected, which hides the dialog and passes the
 * stored slot index and the chosen token to the caller's delegate.
 */
using DG.Tweening;
using Game.Config;

using Google.Protobuf;
using Google.Protobuf.Collections;

using LitJson;

using DraroTia.Business;

using DraroTia;

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择装备
/// </summary>
public class DlgSelectEquip : MonoBehaviour
{

    private Text txtName;
    private Text txtType;
    private Text txtUnarm;
    private Text txtScore;

    private StuffItemCtrl icon;

    private Button btnClose;
    
    private GameObject goItem;
    private Transform tfContainer;
    /// <summary>
    /// Slot index from SetData, kept so OnSelected can report which slot the choice is for.
    /// </summary>
    private int eindex;


    /// <summary>
    /// Caller's handler, given the slot index and the chosen item token; when null, choosing a row
    /// just closes the dialog.
    /// </summary>
    private Action<int, string> OnSelectEvent;

    void Awake()
    {
        UICtrlPair pair = this.GetComponent<UICtrlPair>();


        txtName = pair.GetCtrlComponent<Text>("name");
        txtType = pair.GetCtrlComponent<Text>("type");
        txtUnarm = pair.GetCtrlComponent<Text>("unarm");
        icon = pair.GetCtrlComponent<StuffItemCtrl>("icon");

        btnClose = pair.GetCtrlComponent<Button>("btnclose");
        btnClose.onClick.AddListener(this.OnBtnClose);


        goItem = pair.GetCtrl("item");
        // The row template stays hidden; rows are clones of it made in AddListItem.
        goItem.SetActive(false);

        tfContainer = pair.GetCtrlComponent<Transform>("container");

        txtScore = pair.GetCtrlComponent<Text>("score");
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(string etoken,int equipindex, Action<int, string> selectedEvent)
    {
        eindex = equipindex;

        OnSelectEvent = selectedEvent;



        if (string.IsNullOrEmpty(etoken) == false)
        {
            Stuff equip = PlayerMgr.Instance.Player.StuffMgr.Query(etoken);

            txtName.gameObject.SetActive(true);
            icon.gameObject.SetActive(true);
            txtUnarm.gameObject.SetActive(false);

            txtScore.gameObject.SetActive(false);

            ItemInfo info = equip.stInfo;

            RankInfo rank = ConfigMgr.Instance.GetRankInfo(info.rank);
            txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, info.name);


            txtType.text = ItemSubTypeDefine.GetName(info.sub_type);


            txtScore.text = string.Format("战斗力：{0}", bnCommonHelper.ForceScoreCalc_Equip(equip.id));


            icon.SetData_Ins(etoken, null, false, true);
        }
        else
        {
            txtName.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);

            txtScore.gameObject.SetActive(false);

            txtUnarm.gameObject.SetActive(true);
        }

        // The slot index doubles as the equipment sub type to list, and the worn token is excluded
        // so the current item is not offered again.
        this.LoadEquipList(equipindex,etoken);
    }

    private void LoadEquipList(int subtype,string exceptoken)
    {
        // Old rows are removed first so repeated SetData calls do not stack lists.
        GameObjectUtil.ClearChildren(tfContainer);

        List<Stuff> lst = new List<Stuff>();

        foreach (Stuff st in PlayerMgr.Instance.Player.StuffMgr.Values)
        {
            if (st.Token.Equals(exceptoken)) continue;

            if (st.stInfo.type != ItemTypeDefine.Equip) continue;

            if (st.stInfo.sub_type == subtype)
            {
                lst.Add(st);
            }
        }

        // Descending by force score because b is compared to a, so an item scoring 500 sorts
        // before one scoring 300; scores are recomputed on every comparison.
        lst.Sort((a, b) =>
        {
            return bnCommonHelper.ForceScoreCalc_Equip(b.id).CompareTo(bnCommonHelper.ForceScoreCalc_Equip(a.id));
        });


        for (int i = 0; i < lst.Count; i++)
        {
            AddListItem(lst[i]);
        }

        // Resets the container's y to 0 so the rebuilt list is shown from the top.
        Vector2 pos = tfContainer.localPosition;
        pos.y = 0.0f;
        tfContainer.localPosition = pos;
    }


    private void AddListItem(Stuff st)
    {
        GameObject goItem = GameObjectUtil.CreateItem(this.goItem, this.tfContainer);

        DlgSelectEquip_Item script = goItem.GetComponent<DlgSelectEquip_Item>();

        if (script != null)
        {
            script.SetData(st, this.OnSelected);
        }
    }


    private void OnSelected(Stuff st)
    {
        // The dialog is hidden before the callback runs, so the handler sees it closed.
        this.gameObject.SetActive(false);

        if (this.OnSelectEvent == null) return;

        this.OnSelectEvent(eindex, st.Token);
    }

    private void OnBtnClose()
    {
        this.gameObject.SetActive(false);
    }
}
