/*
 * Item detail popup. One of the three SetData_ methods stores the item id, tag, shown count and
 * which callbacks are present. ShowInfo then fills the texts from the item config and the player's
 * inventory, and shows Buy, Use and BatchUse only for callbacks that are set. ShowBtnGet shows the
 * Get button only when the config has a route group. Button clicks pass id and tag back to the
 * stored callback. Get opens HowToGetDlg, and the close button or a tap on the background hides
 * the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using Swift;
using UnityEngine.EventSystems;

public class DlgItemInfo : MonoBehaviour {

    private Button btnClose;

    /// <summary>
    /// Icon widget; ShowInfo passes it the id and the stored num.
    /// </summary>
    private StuffItemCtrl itemCtrl;
    //物品数量
    private Text txtNum;
    //物品名
    private Text txtName;

    private Text txtType;

    private Text txtGuide;

    private Button btnBuy;
    private Button btnUse;
    private Button btnBatchUse;
    private Button btnGet;

    private Text txtRank;

    /// <summary>
    /// id keys config and inventory lookups, itag keys StuffMgr queries and refresh filtering, and
    /// num is only passed to the icon.
    /// </summary>
    private int id;
    private int num;
    private string itag;

    public System.Action<int, string> OnBuyEvent;
    public System.Action<int, string> OnUseEvent;
    public System.Action<int, string> OnBatchUseEvent;

    /// <summary>
    /// Controls are found by name through UICtrlPair. Listeners are added once here, so the popup
    /// can be reused across SetData calls without stacking handlers.
    /// </summary>
    void Awake() {
        UICtrlPair uipair = base.GetComponent<UICtrlPair>();
        btnClose = uipair.GetCtrlComponent<Button>("btnclose");
        itemCtrl = uipair.GetCtrlComponent<StuffItemCtrl>("icon");
        txtName = uipair.GetCtrlComponent<Text>("txtname");
        txtNum = uipair.GetCtrlComponent<Text>("txtnum");
        txtType = uipair.GetCtrlComponent<Text>("txttype");
        txtRank = uipair.GetCtrlComponent<Text>("txtrank");
        txtGuide = uipair.GetCtrlComponent<Text>("txtguide");

        btnBuy = uipair.GetCtrlComponent<Button>("btnbuy");
        btnUse = uipair.GetCtrlComponent<Button>("btnuse");
        btnBatchUse = uipair.GetCtrlComponent<Button>("btnbatchuse");
        btnGet = uipair.GetCtrlComponent<Button>("btnget");

        btnClose.onClick.AddListener(OnBtnClose);
        btnBuy.onClick.AddListener(OnBtnBuy);
        btnUse.onClick.AddListener(OnBtnUse);
        btnBatchUse.onClick.AddListener(OnBtnBatchUse);
        btnGet.onClick.AddListener(OnBtnGet);

        //点击关闭窗体
        GameObject bg = uipair.GetCtrl("bg");
        // A tap on the background hides the popup just like the close button.
        EventTriggerListener.Get(bg).onPointerClick.AddListener((PointerEventData d) => {
            this.gameObject.SetActive(false);
        });
    }
    void Start() {
    }
    void Update() {
    }

    /// <summary>
    /// The other two callbacks are cleared so buttons left from an earlier Use or Info call
    /// disappear. ShowInfo runs after the assignments because it reads them to set button
    /// visibility.
    /// </summary>
    public void SetData_Buy(int itemid,string itemtag,int count, System.Action<int, string> OnBuy_Callback) {
        this.id = itemid;
        this.num = count;
        this.itag = itemtag;
        this.OnBuyEvent = OnBuy_Callback;
        this.OnUseEvent = null;
        this.OnBatchUseEvent = null;
        this.ShowInfo();
        this.ShowBtnGet();
    }

    /// <summary>
    /// num is 0 here, so the icon shows no purchase count.
    /// </summary>
    public void SetData_Use(int itemid, string itemtag, System.Action<int, string> OnUse_Callback,System.Action<int,string> OnBatchUse_Callback) {
        this.id = itemid;
        this.num = 0;
        this.itag = itemtag;
		this.OnBuyEvent = null;
        this.OnUseEvent = OnUse_Callback;
        this.OnBatchUseEvent = OnBatchUse_Callback;
        this.ShowInfo();
        this.ShowBtnGet();
        // stuff is dereferenced without a check, so itemtag must exist in the player's StuffMgr.
        DraroTia.Stuff stuff = PlayerMgr.Instance.Player.StuffMgr.Query(itemtag);
        bool showbtn = stuff.stInfo.usable == 1;
        // This overrides the callback-based visibility set in ShowInfo with the usable flag alone.
        // A shown button whose callback is null does nothing, because of the guards in its
        // handler.
        btnUse.gameObject.SetActive(showbtn);
        btnBatchUse.gameObject.SetActive(showbtn);
    }

    public void SetData_Info(int itemid, string itemtag) {
        this.id = itemid;
        this.num = 0;
        this.itag = itemtag;
		this.OnBuyEvent = null;
		this.OnUseEvent = null;
        this.OnBatchUseEvent = null;
        this.ShowInfo();
        this.ShowBtnGet();
    }

    /// <summary>
    /// Tokens for other items are ignored. Unlike SetData_Use, a Use button here needs both the
    /// usable flag and a callback.
    /// </summary>
    public void RefreshData_Ins(string token) {
        if(token != this.itag) {
            return;
        }
        ShowInfo();
        DraroTia.Stuff stuff = PlayerMgr.Instance.Player.StuffMgr.Query(itag);
        bool showbtn = stuff.stInfo.usable == 1;
        btnUse.gameObject.SetActive(showbtn && OnUseEvent != null);
        btnBatchUse.gameObject.SetActive(showbtn && OnBatchUseEvent != null);
    }

    /// <summary>
    /// Runs on every SetData and refresh. It resets all three action buttons from the current
    /// callbacks.
    /// </summary>
    private void ShowInfo() {
        // itemInfo is used without a null check, so id must exist in the config.
        Game.Config.ItemInfo itemInfo = Game.Config.ConfigMgr.Instance.GetItemInfo(id);
        //icon
        itemCtrl.SetData_Tmp(id, num, null);
        //数量
        int total = PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(id);
        // Usable items show owned over the amount used at once, with the required number in red
        // when short. For example, total 3 and once 5 give "3 / <color=red>5</color>", and total 5
        // gives "5 / 5".
        if(itemInfo.usable==1) {
            if(total<itemInfo.once) {
                txtNum.text = string.Format("{0} / <color=red>{1}</color>", total, itemInfo.once);
            }else {
                txtNum.text = string.Format("{0} / {1}", total, itemInfo.once);
            }
        }else {
            txtNum.text = total.ToString();
        }
        //类型
        txtType.text = Game.Config.ItemTypeDefine.GetName(itemInfo.type);
        //名字
        txtName.text = itemInfo.name;
        //品阶
        Game.Config.RankInfo ri = Game.Config.ConfigMgr.Instance.GetRankInfo(itemInfo.rank);
        // Without a rank entry in the config, the raw rank number is shown uncoloured.
        if(ri != null) {
            txtRank.text = string.Format("<color=#{0}>{1}</color>", ri.color, ri.name);
        }else {
            txtRank.text = itemInfo.rank.ToString();
        }
        

        //描述
        txtGuide.text = itemInfo.desc.Replace("\\n", "\n");
        //显示按钮
        btnBuy.gameObject.SetActive(OnBuyEvent != null);
        // The guide text above swaps literal backslash-n pairs from the config for real line
        // breaks.
        btnUse.gameObject.SetActive(OnUseEvent != null);
        btnBatchUse.gameObject.SetActive(OnBatchUseEvent != null);
    }
    /// <summary>
    /// Passing false always hides the button. The default true still hides it when the config entry
    /// is missing or route_group is 0. Every caller here uses the default.
    /// </summary>
    private void ShowBtnGet(bool show=true) {
        if(show) {
            Game.Config.ItemInfo itemInfo = Game.Config.ConfigMgr.Instance.GetItemInfo(this.id);
            if(itemInfo == null || itemInfo.route_group==0) {
                show = false;
            }
        }
        btnGet.gameObject.SetActive(show);
    }

    /// <summary>
    /// Each action handler does nothing when its callback is null, and otherwise passes the stored
    /// id and tag.
    /// </summary>
    private void OnBtnBuy() {
        if (this.OnBuyEvent == null) return;
        this.OnBuyEvent(this.id, this.itag);
    }
    private void OnBtnUse() {
        if(this.OnUseEvent == null) return;
        this.OnUseEvent(this.id, this.itag);
    }

    private void OnBtnBatchUse() {
        if(this.OnBatchUseEvent == null) return;
        this.OnBatchUseEvent(this.id, this.itag);
    }

    private void OnBtnGet() {
        // ShowDlg can return null, and then nothing more happens.
        GameObject go = DlgMgr.Instance.ShowDlg("HowToGetDlg", DlgGroup.Middle);
        if(go != null) {
            HowToGetDlg dlg = go.GetComponent<HowToGetDlg>();
            dlg.SetData(this.id);
        }
    }

    private void OnBtnClose() {
        this.gameObject.SetActive(false);
    }
}
