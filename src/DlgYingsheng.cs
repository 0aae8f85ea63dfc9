/*
 * Hub screen with four feature buttons gated by the player's age. SetData shows or hides each
 * button's lock and tip children by comparing age with its constant. JY, ZF and SS only show a
 * placeholder tip when clicked. JS checks the age again on click and opens ShopDlg. The Info
 * button has no action.
 */
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Game.Config;
/// <summary>
/// 英雄总界面
/// </summary>
public class DlgYingsheng : MonoBehaviour {
    private Button btnJY;
    private Button btnZF;
    private Button btnSS;
    private Button btnJS;

    private Button btnInfo;

    /// <summary>
    /// 年龄开放常数
    /// </summary>
    //剑意
    private const int csAge_JY = 9999;
    //招式
    private const int csAge_ZF = 9999;
    //神髓
    private const int csAge_SS = 9999;
    //绝诀
    private const int csAge_JS = 10;

    /// <summary>
    /// Listeners are added once in Awake. SetData only changes lock visuals.
    /// </summary>
    void Awake() {
        UICtrlPair uipair = base.GetComponent<UICtrlPair>();
        btnJY = uipair.GetCtrlComponent<Button>("btnJY");
        btnZF = uipair.GetCtrlComponent<Button>("btnZF");
        btnSS = uipair.GetCtrlComponent<Button>("btnSS");
        btnJS = uipair.GetCtrlComponent<Button>("btnJS");
        btnInfo = uipair.GetCtrlComponent<Button>("btnInfo");

        btnJY.onClick.AddListener(this.OnBtnJY);
        btnZF.onClick.AddListener(this.OnBtnZF);
        btnSS.onClick.AddListener(this.OnBtnSS);
        btnJS.onClick.AddListener(this.OnBtnJS);
        btnInfo.onClick.AddListener(this.OnBtnInfo);
    }
    void Start() {
    }
    void Update() {
    }
    /// <summary>
    /// Must be called to refresh locks, since Awake does not set them. For example, age 10 unlocks
    /// only JS, and the others stay locked until age 9999.
    /// </summary>
    public void SetData() {
        int age = PlayerMgr.Instance.Player.Profile.Age;

        this.SetLock(btnJY.transform, age >= DlgYingsheng.csAge_JY);
        this.SetLock(btnZF.transform, age >= DlgYingsheng.csAge_ZF);
        this.SetLock(btnSS.transform, age >= DlgYingsheng.csAge_SS);
        this.SetLock(btnJS.transform, age >= DlgYingsheng.csAge_JS);
    }

    /// <summary>
    /// unlocked true hides both the "lock" and "Tip" children, which every button must have.
    /// </summary>
    private void SetLock(Transform tf,bool unlocked) {
        // Find returns null when a child is missing, and the .gameObject access would then throw.
        GameObject go = tf.Find("lock").gameObject;
        go.SetActive(!unlocked);
        GameObject tip = tf.Find("Tip").gameObject;
        tip.SetActive(!unlocked);
    }

    private void OnBtnJY() {
        //剑意
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("敬请期待");
    }

    private void OnBtnZF() {
        //招式
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("敬请期待");
    }

    private void OnBtnSS() {
        //神髓
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("敬请期待");
    }

    /// <summary>
    /// The age is checked again on click, so JS cannot open below the threshold even if SetData was
    /// never called. The tip text shows csAge_JS.
    /// </summary>
    private void OnBtnJS() {
        //绝诀
        if(PlayerMgr.Instance.Player.Profile.Age < DlgYingsheng.csAge_JS) {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(string.Format("{0}岁开启",csAge_JS));
            return;
        }
        DlgMgr.Instance.ShowDlg("ShopDlg", DlgGroup.Middle);
    }
    private void OnBtnInfo() {
    }

}
