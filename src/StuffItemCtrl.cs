/*
 * Shows one item cell from either a player-owned item found by token or an item config id with a
 * count. Both paths set the icon and rank frame, toggle the count and enhance-level badges, and
 * remember the id. The token path also follows the show-count and show-level flags. Selection and
 * red-point overlays are optional controls that start hidden, and a click passes this cell to a
 * single stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using DraroTia;
using Game.Config;
using Swift.Lib;

//物品Item
public class StuffItemCtrl : MonoBehaviour {

    Image imgHead;
    Button btnFrame;
    GameObject goCount;
    GameObject goStars;
    GameObject goItemLight;
    GameObject goItemDark;
    Text txtCount;
    GameObject goEnhance;
    Text txtLevel;
    Image imgSelected;
    Image imgRedPoint;

    int id;
    string token;

    /// <summary>
    /// Stored so RefreshData can redraw the owned item with the same choices SetData_Ins received.
    /// </summary>
    bool canShowCount;
    bool canShowStars;


    public Action<StuffItemCtrl> OnClickEvent;
    
    #region 属性

    public int stuffID{
        get{
            return this.id;
        }
    }

    public string stuffToken {
        get {
            return this.token;
        }
    }

    public bool IsSelected { 
        get { 
            if (imgSelected==null)
            {
                return false;
            }

            // Selection exists only as whether the optional select image is active. Without that
            // image, the cell never reports itself as selected.
            return imgSelected.gameObject.activeSelf;
        }
    }

    #endregion

    
    private void Awake() {
        UICtrlPair uipair = GetComponent<UICtrlPair>();
        this.imgHead = uipair.GetCtrlComponent<Image>("head");
        this.btnFrame = uipair.GetCtrlComponent<Button>("frame");
        this.btnFrame.onClick.AddListener(OnBtnFrameClick);
        goCount = uipair.GetCtrl("count");
        // The count text is found as a child named Text under the count control.
        txtCount = goCount.transform.Find("Text").GetComponent<Text>();

        goStars = uipair.GetCtrl("stars");
        goItemLight = uipair.GetCtrl("itemlight");
        goItemDark = uipair.GetCtrl("itemdark");

        imgSelected = uipair.GetCtrlComponent<Image>("select");
        if (imgSelected != null) { 
            imgSelected.gameObject.SetActive(false);
        }

        imgRedPoint = uipair.GetCtrlComponent<Image>("red");
        if (imgRedPoint != null)
        {
            imgRedPoint.gameObject.SetActive(false);
        }

        goEnhance            = uipair.GetCtrl("enhance");
        txtLevel             = uipair.GetCtrlComponent<Text>("level");
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}


    public void SetRaycastTarget(bool enable)
    {
        this.btnFrame.image.raycastTarget = enable;
    }

    public void SetData_Ins(String ins_token, Action<StuffItemCtrl> clickevent, bool showCount, bool showStars)
    {
        token = ins_token;
        OnClickEvent = clickevent;

        canShowCount = showCount;
        canShowStars = showStars;

        ShowInfo_Ins();
    }

    //刷新物品数据
    public void RefreshData() {
        // Looks the owned item up again by the stored token and redraws it with the stored flags.
        // It throws if the item can no longer be found.
        ShowInfo_Ins();
    }

    public void SetSelect(bool val)
    {
        if (imgSelected != null)
        {
            imgSelected.gameObject.SetActive(val);
        }
    }

    public void SetRedPoint(bool val)
    {
        if (imgRedPoint != null)
        {
            imgRedPoint.gameObject.SetActive(val);
        }
    }

    private void ShowInfo_Ins() { 
    
        Stuff stuff = PlayerMgr.Instance.Player.StuffMgr.Query(token);
        if (stuff == null)
        {
            throw new Exception(string.Format("找不到该物品{0}", token));
        }

        // The id is taken from the owned item, so stuffID is set after either SetData path.
        this.id = stuff.id;
        this.imgHead.sprite = IconMgr.GetItem(stuff.stInfo.icon.ToString());
        this.btnFrame.image.sprite = IconMgr.GetComFrame(stuff.stInfo.rank.ToString());

        //数量
        if (canShowCount)
        {
            goCount.SetActive(true);
            this.txtCount.text = stuff.Count.ToString();
        }
        else
        {
            goCount.SetActive(false);
        }

        // The level badge appears only when stars are allowed and the item's level is above 0.
        if (canShowStars && stuff.Level > 0)
        {
            goEnhance.SetActive(true);
            this.txtLevel.text = stuff.Level.ToString();
        }
        else {
            goEnhance.SetActive(false);
        }
    }

    public void SetData_Tmp(int tmp_id, int count, Action<StuffItemCtrl> clickevent) {
        // After a config-based SetData, stuffToken no longer names an owned item.
        token = string.Empty;
        id = tmp_id;
        OnClickEvent = clickevent;

        ShowInfo_Tmp(count);
    }

    private void ShowInfo_Tmp(int count) {

        
        ItemInfo itemInfo = ConfigMgr.Instance.GetItemInfo(id);
        if (itemInfo == null) {
            throw new Exception(string.Format("找不到物品配置信息{0}", id));
        }


        this.imgHead.sprite = IconMgr.GetItem(itemInfo.icon.ToString());
        this.btnFrame.image.sprite = IconMgr.GetComFrame(itemInfo.rank.ToString());

        //数量
        if (count > 0)
        {
            this.txtCount.text = count.ToString();
            goCount.SetActive(true);
        }
        else { 
            goCount.SetActive(false);
        }
        
        goEnhance.SetActive(false);
    }

    /// <summary>
    /// Clicks before either SetData, or with a null callback, do nothing.
    /// </summary>
    private void OnBtnFrameClick() { 
        if(OnClickEvent != null) {
            OnClickEvent(this);
        }
    }    
}
