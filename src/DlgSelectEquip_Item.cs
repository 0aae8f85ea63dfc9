/*
 * Renders one candidate row in the equipment picker. SetData shows the item's rank-colored name,
 * sub type and icon, and switches between a wear button and a replace group that shows the hero
 * holding the item when it is in use. Both buttons hand the row's item to the callback given by
 * DlgSelectEquip. Tapping the icon opens the equipment info dialog for that item instead.
 */
using DG.Tweening;
using Game.Config;

using Google.Protobuf;
using Google.Protobuf.Collections;

using LitJson;

using DraroTia.Business;

using DraroTia;

using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择装备Item
/// </summary>
public class DlgSelectEquip_Item : MonoBehaviour
{
    private StuffItemCtrl icon;

    private Text txtName;
    private Text txtType;

    private GameObject goReplace;
    private HeroItemCtrl hero;
    private Button btnReplace;
    private Button btnWear;  

    /// <summary>
    /// The item this row shows, set in SetData and passed back when a button is pressed.
    /// </summary>
    private Stuff equip;

    private Action<Stuff> OnSelected;

    void Awake()
    {
        UICtrlPair pair = this.GetComponent<UICtrlPair>();
       

        txtName = pair.GetCtrlComponent<Text>("name");
        txtType = pair.GetCtrlComponent<Text>("type");
        icon = pair.GetCtrlComponent<StuffItemCtrl>("icon");
        goReplace = pair.GetCtrl("replace");
        hero = pair.GetCtrlComponent<HeroItemCtrl>("hero");
        //替换
        btnReplace = pair.GetCtrlComponent<Button>("btnreplace");
        // Replace and wear share one handler, so the callback gets the same item whichever button
        // is visible.
        btnReplace.onClick.AddListener(this.OnBtnClick);
        
        //穿戴
        btnWear = pair.GetCtrlComponent<Button>("btnwear");
        btnWear.onClick.AddListener(this.OnBtnClick);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(Stuff st, Action<Stuff> callback)
    {
        this.equip = st;
        this.OnSelected = callback;

        RankInfo rank = ConfigMgr.Instance.GetRankInfo(equip.stInfo.rank);
        txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, this.equip.stInfo.name);
        txtType.text = ItemSubTypeDefine.GetName(this.equip.stInfo.sub_type);


        icon.SetData_Ins(equip.Token, OnIconClick, false, true);

        
        
        
        // An item in use shows its owning hero, looked up by the item's htoken, and hides the wear
        // button; otherwise only the wear button shows.
        if (this.equip.Used)
        {
            this.goReplace.SetActive(true);
            this.hero.SetData_Ins(equip.htoken, null);

            this.btnWear.gameObject.SetActive(false);
        }
        else
        {
            this.goReplace.SetActive(false);
            this.btnWear.gameObject.SetActive(true);
        }
    }

    private void OnBtnClick()
    {
        if (this.OnSelected == null) return;

        this.OnSelected(equip);
    }

   


    //点击图标
    private void OnIconClick(StuffItemCtrl ctrl)
    {
        GameObject goDlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgEquipInfo", DlgGroup.Middle, null);

        DlgEquipInfo info = goDlg.GetComponent<DlgEquipInfo>();

        if (info != null)
        {
            // The token comes from the clicked icon control, which SetData filled with this row's
            // item token.
            info.SetData(ctrl.stuffToken, 0, false, false);
        }
    }
}
