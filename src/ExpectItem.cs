/*
 * Row for one expectation. SetData reads the config and the player's ExpectList entry. State s=1
 * shows progress text and a countdown, and s=2 shows only the receive button. Receive passes the
 * row itself to the owner's callback. Tapping the row opens ExpectTipDlg without the done title.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using Swift;
public class ExpectItem : MonoBehaviour {

    private Text txtName;
    private Text txtDesc;

    private Button btnReceive;

    //倒计时
    private GameObject goTime;
    private Text txtTime;

    /// <summary>
    /// Public so the owning dialog can read which expectation was claimed.
    /// </summary>
    public int expectID;
    private System.Action<ExpectItem> OnReceiveEvent;
    void Awake() {
        UICtrlPair uipair = base.GetComponent<UICtrlPair>();
        txtName = uipair.GetCtrlComponent<Text>("txtName");
        txtDesc = uipair.GetCtrlComponent<Text>("txtDesc");
        btnReceive = uipair.GetCtrlComponent<Button>("btnReceive");
        goTime = uipair.GetCtrl("goTime");
        txtTime = uipair.GetCtrlComponent<Text>("txtTime");

        btnReceive.onClick.AddListener(this.OnBtnReceive);
        // The row's root object must carry a Button for the detail tap.
        base.gameObject.GetComponent<Button>().onClick.AddListener(this.OnClick);
    }
    void Start() {
    }
    void Update() {
    }
    public void SetData(int epid, System.Action<ExpectItem> OnReceive) {
        this.expectID = epid;
        this.OnReceiveEvent = OnReceive;
        ExpectInfo ev = ConfigMgr.Instance.GetExpectInfo(epid);
        txtName.text = ev.name;

        // db is dereferenced without a check, so the id must be present in ExpectList.
        Lib.Dbase db = PlayerMgr.Instance.Player.GrowProfile.ExpectList.QueryDbase(epid.ToString());
        
        int s = db.QueryInt("s");
        goTime.SetActive(s == 1);
        btnReceive.gameObject.SetActive(s == 2);
        txtDesc.gameObject.SetActive(s == 1);
        if(s == 1) {
            int ctype = ConfigHelper.GetConditionType(ev.conditionfinish);
            int progress = PlayerMgr.Instance.Player.GrowProfile.GetPropValue(ctype,ev.conditionfinish);
            // desc is a format string whose {0} becomes the current progress in red.
            txtDesc.text = string.Format(ev.desc,string.Format("<color=red>{0}</color>",progress));
            // A time of 0 means no limit.
            if(ev.time == 0) {
                txtTime.text = "∞";
            }else {
                // ev.time is scaled by 1000 and added to the stored start t, both in milliseconds.
                // For example, time 3600 gives an end 3,600,000 ms after t.
                long endtime = ev.time * 1000L + db.QueryLong("t");
                long lefttime = endtime - TimeUtil.GetTime();
                this.ShowTime(lefttime);
            }
        }
    }
    private void ShowTime(long lefttime) {
        // One day or more is rounded to the nearest whole day, so 1.6 days shows 2. From one
        // minute up to a day, seconds go to GetTimeDescHM. Less than a minute, including an
        // overdue negative value, shows the expiring text.
        if(lefttime >= ProjectS.Lib.TimeUtil.DAY_MILLISECONDS) {
            //天
            int t = (int)System.Math.Round((lefttime * 1.0) / ProjectS.Lib.TimeUtil.DAY_MILLISECONDS);
            txtTime.text = string.Format("{0}天", t);
        } else if(lefttime >= ProjectS.Lib.TimeUtil.MINUTE_MILLISECONDS) {
            //分钟
            txtTime.text = DlgHelper.GetTimeDescHM(lefttime/ProjectS.Lib.TimeUtil.SECOND_MILLISECONDS);
        } else {
            //显示即将过期
            txtTime.text = "即将过期";
        }
    }
    private void OnBtnReceive() {
        // Does nothing when no callback was given.
        if(this.OnReceiveEvent == null) return;
        this.OnReceiveEvent(this);
    }

    private void OnClick() {
        //期待值详情
        GameObject go = DlgMgr.Instance.ShowDlg("ExpectTipDlg",DlgGroup.Middle);
        if(go!=null) {
            ExpectTipDlg dlg = go.GetComponent<ExpectTipDlg>();
            dlg.SetData(this.expectID);
        }
    }
}
