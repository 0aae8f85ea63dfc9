/*
 * List of the player's expectations. SetData rebuilds the rows from GrowProfile.ExpectList,
 * keeping only entries whose state s is 1 or 2. It sorts them, creates one ExpectItem per entry
 * wired to OnReceive, and sets the final goal text from the first choice answer. Receiving sends
 * request 3920 with the expectation id. On success the list is rebuilt and ExpectTipDlg opens with
 * its done title, and on failure the server's message is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using System.Collections.Generic;
/// <summary>
/// 期待值
/// </summary>
public class ExpectDlg : MonoBehaviour {

    private Transform tfList;
    private GameObject goItem;
    private Button btnClose;

    private Text txtFinalExpect;

    /// <summary>
    /// Row scripts created by AddItem, kept in display order.
    /// </summary>
    private List<ExpectItem> lstItems;

    /// <summary>
    /// Remembers the id being claimed, because the reply callback gets only the response.
    /// </summary>
    private int curepid;
    void Awake() {

        lstItems = new List<ExpectItem>();
        UICtrlPair uipair = base.GetComponent<UICtrlPair>();
        tfList = uipair.GetCtrlComponent<Transform>("tfList");
        goItem = uipair.GetCtrl("goItem");
        this.txtFinalExpect = uipair.GetCtrlComponent<Text>("txtExpect");
        btnClose = uipair.GetCtrlComponent<Button>("btnClose");
        btnClose.onClick.AddListener(() => {
            this.gameObject.SetActive(false);
        });
    }
    void Start() {
    }
    void Update() {
    }

    public void SetData() {
        // Clearing both the children and the list lets SetData run again without duplicate rows.
        GameObjectUtil.ClearChildren(tfList);
        lstItems.Clear();

        Lib.Dbase db = PlayerMgr.Instance.Player.GrowProfile.ExpectList;

        List<KeyValuePair<ExpectInfo, int>> lst = new List<KeyValuePair<ExpectInfo, int>>();

        //此期待值是否已经达成
        int expectid = 0;
        int s = 0;
        Lib.Dbase vdb;
        foreach(var v in db) {
            vdb = (Lib.Dbase)v.Value;
            s = vdb.QueryInt("s");
            // Entries with any other state are left out of the list.
            if(s == 1 || s==2) {
                // ExpectList keys are numeric id strings that are parsed back to ints.
                expectid = int.Parse(v.Key);
                lst.Add(new KeyValuePair<ExpectInfo, int>(ConfigMgr.Instance.GetExpectInfo(expectid),s));
            }
        }
        lst.Sort(Sort);
        for(int i = 0; i < lst.Count; i++) {
            this.AddItem(lst[i].Key.id);
        }

        this.SetFinalExpect();
    }

    //比较规则
    //先按照是否已经可以领取，再按照sort，再按照id
    private int Sort(KeyValuePair<ExpectInfo, int> a, KeyValuePair<ExpectInfo, int> b) {
        // Comparing b to a sorts state in descending order, so claimable s=2 rows come before s=1.
        // Ties are then ordered by ascending sort and then id. For example, (s=1, sort 1) and
        // (s=2, sort 5) put the s=2 row first.
        int ret = b.Value.CompareTo(a.Value);

        if(ret == 0) {
            ret = a.Key.sort.CompareTo(b.Key.sort);
            if(ret == 0) {
                ret = a.Key.id.CompareTo(b.Key.id);
            }
        }
        return ret;
    }

    private void AddItem(int epid) {
        GameObject item = GameObjectUtil.CreateItem(goItem, this.tfList);
        if(item != null) {
            ExpectItem scpt = item.GetComponent<ExpectItem>();
            // Each row gets OnReceive, so its receive button routes back here.
            scpt.SetData(epid, this.OnReceive);
            lstItems.Add(scpt);
        }
    }

    private void SetFinalExpect() {
        
        // Answers 0 to 2 pick a fixed goal line, and any other value falls through to the default
        // text.
        switch (PlayerMgr.Instance.Player.GrowProfile.GetChoiceAnswer(0)) {
            case 0:
                txtFinalExpect.text = "成为号令天下的武林至尊";
                break;
            case 1:
                txtFinalExpect.text = "成为江湖传说的绝顶高手";
                break;
            case 2:
                txtFinalExpect.text = "成为普通低调的隐世大神";
                break;
            default:
                txtFinalExpect.text = "我把你说啥给忘了-_-!";
                break;
        }
    }
    private void OnReceive(ExpectItem item) {
        this.curepid = item.expectID;
        Lib.Dbase db = new Lib.Dbase();
        db.Add("id", this.curepid);
        GameSession.Instance.SendAsyn(3920, db, this.OnReceiveCallback);
    }

    private void OnReceiveCallback(Lib.Dbase db) {
        if(Server.RpcResponseUtil.IsSuccessAll(db)) {
            // The list is rebuilt from the profile, so the claimed entry's new state shows.
            this.SetData();
            //弹出提示
            GameObject go=DlgMgr.Instance.ShowDlg("ExpectTipDlg",DlgGroup.Middle);
            if(go!=null) {
                ExpectTipDlg dlg = go.GetComponent<ExpectTipDlg>();
                dlg.SetData(this.curepid,true);
            }
        }else {
            SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, Server.RpcResponseUtil.Desc(db));
        }
    }
}
