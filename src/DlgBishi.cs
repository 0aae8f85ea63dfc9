/*
 * Shows the panel for several progression lines: a main line, a tower and a trial, plus an income
 * button and an arena button. Awake binds named controls, wires the buttons and jump ids, and
 * subscribes to the player's "mstage", "tstage" and "trial" profile values. SetData must be called
 * after Awake; it sets the lock icons, fills the main-line income and hands off to SetLineActive.
 * SetLineActive decides which buttons are visible and fills each visible line's income and
 * next-stage tip. Otherwise it shows an unlock hint in a single shared tip box. When a listened
 * profile value changes, the matching part of the panel is refreshed.
 */
using UnityEngine;
using UnityEngine.UI;
using DraroTia;
using Game.Config;
using Swift;

public class DlgBishi : MonoBehaviour {


    private Button btnMainLine;
    private Button btnTower;
    private Button btnTrial;
    private Button btnArena;
    private Text txtMoney;
    private Text txtGold;
    private Text txtGongfaPoint;
    private Text txtCard;
    private Button btnGet;
    private GameObject goOpenTip;
    private Text txtOpentip_Msg;
    private Text txtOpentip_Name;


    /// <summary>
    /// Income formats. The float one is used for gold, card and trial points, with two decimals
    /// (1.5 gives "+1.50"). The plain one is used for money and prints the value as it is.
    /// </summary>
    private const string csIncomeFloat = "+{0:F2}/分";
    private const string csIncomeVal = "+{0}/分";

    #region unity
    // Use this for initialization
    void Awake()
    {
        UICtrlPair uip = GetComponent<UICtrlPair>();
        btnMainLine = uip.GetCtrlComponent<Button>("btnMainLine");
        btnTower = uip.GetCtrlComponent<Button>("btnTower");
        btnTrial = uip.GetCtrlComponent<Button>("btnTrial");
        btnArena = uip.GetCtrlComponent<Button>("btnArena");
        btnGet = uip.GetCtrlComponent<Button>("btnGet");
        btnMainLine.onClick.AddListener(OnBtnMainLine);
        btnTower.onClick.AddListener(OnBtnTower);
        btnTrial.onClick.AddListener(OnBtnTrial);
        btnArena.onClick.AddListener(OnBtnArena);
        btnGet.onClick.AddListener(OnBtnGet);

        txtMoney = uip.GetCtrlComponent<Text>("txtMoney");
        txtGold = uip.GetCtrlComponent<Text>("txtGold");
        txtGongfaPoint = uip.GetCtrlComponent<Text>("txtGongfaPoint");
        txtCard = uip.GetCtrlComponent<Text>("txtCard");

        goOpenTip = uip.GetCtrl("goOpentip");
        txtOpentip_Msg = uip.GetCtrlComponent<Text>("opentipmsg");
        txtOpentip_Name = uip.GetCtrlComponent<Text>("opentipname");
        // The red-point key "DlgBishi" is used again by SetData when it calls Perform.
        RedPointMgr.Instance.Register("DlgBishi", transform);
        // OnDestroy removes these three profile listeners, so the handlers stop running on a
        // destroyed panel.
        PlayerMgr.Instance.Player.Profile.AddListener("mstage", OnMainStageChange);
        PlayerMgr.Instance.Player.Profile.AddListener("tstage", OnTowerChange);
        PlayerMgr.Instance.Player.Profile.AddListener("trial", OnTrialChange);
        // Routes jump ids 401 to 404 to the same handlers the buttons use, so a jump behaves like
        // a click.
        JumpRegister();
    }

    void OnDestroy()
    {
        PlayerMgr.Instance.Player.Profile.RemoveListener("mstage", OnMainStageChange);
        PlayerMgr.Instance.Player.Profile.RemoveListener("tstage", OnTowerChange);
        PlayerMgr.Instance.Player.Profile.RemoveListener("trial", OnTrialChange);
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
    
    #region jump
    private void JumpRegister()
    {
        JumpMgr.Instance.Register(401, OnBtnMainLine);
        JumpMgr.Instance.Register(402, OnBtnTower);
        JumpMgr.Instance.Register(403, OnBtnTrial);
        JumpMgr.Instance.Register(404, OnBtnGet);
    }
    #endregion

    public void SetData()
    {
        // Ties the income button to the income game function through FuncActivateMgr.
        FuncActivateMgr.Instance.RegisterFunc(btnGet.gameObject, GameFunc.Income);
        int age = PlayerMgr.Instance.Player.Profile.Age;
        // SetLock hides the Lock child when its second argument is true. The main line stays
        // locked below age 10, the same check OnBtnMainLine makes. The arena always shows its
        // lock.
        SetLock(btnMainLine.transform, age >= 10);
        SetLock(btnTower.transform, true);
        SetLock(btnTrial.transform, true);        
        SetLock(btnArena.transform, false);
        SetMainInfo();
        SetLineActive();
        RedPointMgr.Instance.Perform("DlgBishi", null);
    }

    /// <summary>
    /// Visibility is set first and then read back through activeSelf, so each info method runs only
    /// for a shown button. The Coming methods run only for a hidden one. This depends only on
    /// MainStage and TowerStage.
    /// </summary>
    private void SetLineActive()
    {
        int mainstage = PlayerMgr.Instance.Player.Profile.MainStage;
        int towerstage = PlayerMgr.Instance.Player.Profile.TowerStage;

        // Tower appears once main stage 261 is reached; ShowTowerComing quotes the same constant.
        SetVisible(btnTower.gameObject, mainstage >= GlobalConst.ForceShowUnlock);
        // Hides the shared tip before either line can show it. ShowTrialComing returns early when
        // the tip is already active, so the tower hint takes priority and at most one hint
        // appears.
        goOpenTip.SetActive(false);
        if (btnTower.gameObject.activeSelf)
        {
            SetTowerInfo();
        }
        else
        {
            ShowTowerComing();
        }

        // The same 10020 is looked up in ShowTrialComing to name the stage that must be cleared.
        SetVisible(btnTrial.gameObject, towerstage >= 10020);
        if (btnTrial.gameObject.activeSelf)
        {
            SetTrialInfo();
        }
        else
        {
            ShowTrialComing();
        }

        SetVisible(btnArena.gameObject, mainstage >= 1085);

    }
    private void SetMainInfo()
    {
        PlayerData pdata = PlayerMgr.Instance.Player;
        int age = pdata.Profile.Age;

        StageInfo info;
        // A MainStage of 0 means no stage is stored yet, so income is read from the first stage
        // after 0 instead.
        if (pdata.Profile.MainStage == 0)
        {
            info = ConfigMgr.Instance.GetStageInfo(ConfigMgr.Instance.GetMainNextStage(0));
        }
        else
        {
            info = ConfigMgr.Instance.GetStageInfo(pdata.Profile.MainStage);
        }

        if (info != null)
        {
            txtMoney.text = string.Format(csIncomeVal, info.product_money);
            txtGold.text = string.Format(csIncomeFloat, info.product_glod);
            // The tip is only written from age 10 up; below that it keeps whatever text it already
            // had. It names the stage after the current one. If there is no next stage, the tip is
            // also left unchanged.
            if (age >= 10)
            {
                //下一关
                StageInfo next_info = ConfigMgr.Instance.GetStageInfo(ConfigMgr.Instance.GetMainNextStage(pdata.Profile.MainStage));
                if (next_info != null)
                {
                    btnMainLine.transform.Find("Title/Tip").GetComponent<Text>().text = string.Format("当前: {0}", next_info.process_desc);
                }
            }
        }
        else
        {
            btnMainLine.transform.Find("Title/Tip").GetComponent<Text>().text = string.Empty;
        }
    }
    private void SetTowerInfo()
    {
        // SetLineActive already checks this, but OnTowerChange calls this method before
        // SetLineActive, while the tower may still be hidden.
        if (!btnTower.gameObject.activeSelf) return;
        PlayerData pdata = PlayerMgr.Instance.Player;
        StageInfo info;
        // Same pattern as SetMainInfo: tower stage 0 reads card income from the first tower stage.
        if (pdata.Profile.TowerStage == 0)
        {
            info = ConfigMgr.Instance.GetStageInfo(ConfigMgr.Instance.GetTowerNextStage(0));
        }
        else
        {
            info = ConfigMgr.Instance.GetStageInfo(pdata.Profile.TowerStage);
        }
        if (info != null)
        {
            txtCard.text = string.Format(csIncomeFloat, info.product_card);
            //下一关
            StageInfo next_info = ConfigMgr.Instance.GetStageInfo(ConfigMgr.Instance.GetTowerNextStage(pdata.Profile.TowerStage));
            if (next_info != null)
            {
                btnTower.transform.Find("Title/Tip").GetComponent<Text>().text = string.Format("当前: {0}", next_info.process_desc);
            }
        }
        else
        {
            btnTower.transform.Find("Title/Tip").GetComponent<Text>().text = string.Empty;
        }
    }
    private void SetTrialInfo()
    {
        if (!btnTrial.gameObject.activeSelf) return;
        PlayerData pdata = PlayerMgr.Instance.Player;
        TrialInfo info;
        // Trial ids are treated as consecutive. With Trial 0, income comes from trial 1 and the
        // tip names trial 1. With Trial 3, income comes from trial 3 and the tip names trial 4.
        // After the last trial, the lookup of the next id returns null and the tip is left as it
        // was.
        if (pdata.Profile.Trial == 0)
        {
            info = ConfigMgr.Instance.GetTrialInfo(1);
        }
        else
        {
            info = ConfigMgr.Instance.GetTrialInfo(pdata.Profile.Trial);
        }
        if (info != null)
        {
            txtGongfaPoint.text = string.Format(csIncomeFloat, info.product_gongfapoint);
            //下一关
            TrialInfo next_info = ConfigMgr.Instance.GetTrialInfo(pdata.Profile.Trial + 1);
            if (next_info != null)
            {
                btnTrial.transform.Find("Title/Tip").GetComponent<Text>().text = string.Format("当前: {0}", next_info.name);
            }
        }
        else
        {
            btnTrial.transform.Find("Title/Tip").GetComponent<Text>().text = string.Empty;
        }
    }

    private void ShowTowerComing()
    {                
        // If the unlock stage has no config entry, the tip box stays hidden, since SetLineActive
        // has already turned it off.
        StageInfo info = ConfigMgr.Instance.GetStageInfo(GlobalConst.ForceShowUnlock);
        if (info == null)
        {
            return;
        }
        txtOpentip_Msg.text = string.Format("闯荡江湖通过<color=#FF696B>{0}</color>，可开启", info.process_desc);
        txtOpentip_Name.text = "『拜山爬塔』";
        goOpenTip.SetActive(true);
    }

    private void ShowTrialComing()
    {
        // The tower hint has priority; see SetLineActive.
        if (goOpenTip.activeSelf)
        { 
            return;
        }
        StageInfo info = ConfigMgr.Instance.GetStageInfo(10020);
        if (info == null)
        {
            return;
        }
        txtOpentip_Msg.text = string.Format("拜山爬塔通过<color=#FF696B>{0}</color>，可开启", info.process_desc);
        txtOpentip_Name.text = "『武动乾坤』";
        goOpenTip.SetActive(true);
    }

    private void SetLock(Transform tf, bool unlocked)
    {
        GameObject goLock = tf.Find("Title/Lock").gameObject;
        goLock.SetActive(!unlocked);
    }

    private void SetVisible(GameObject go, bool isactive)
    {
        go.SetActive(isactive);
    }

    #region
    private void OnBtnMainLine()
    {
        // Repeats the age 10 check because this handler is also reached through jump id 401, which
        // bypasses the lock icon.
        if (PlayerMgr.Instance.Player.Profile.Age < 10)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(string.Format("{0}岁开启", 10));
            return;
        }
        DlgMgr.Instance.ShowDlg("ChallengeDlg", DlgGroup.Middle, null);
        // The "EnterMainStage" flag makes guide 5 appear only on the first entry. It is set right
        // after the guide is shown.
        if (!RedPointHelper.Instance.CheckKnown("EnterMainStage"))
        {
            GameObject winguide = DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle, null);
            GuideDlg guide = winguide.GetComponent<GuideDlg>();
            guide.SetData(5);
            RedPointHelper.Instance.SetKnown("EnterMainStage");
        }
    }

    private void OnBtnTower()
    {
        DlgMgr.Instance.ShowDlg("TowerDlg", DlgGroup.Middle, null);
        if (!RedPointHelper.Instance.CheckKnown("TowerKnown"))
        {
            RedPointHelper.Instance.SetKnown("TowerKnown");
        }
        // Records the time for "TowerDaily" and refreshes red-point group 4 after the tower dialog
        // opens. OnBtnTrial refreshes the same group but records no time.
        RedPointHelper.Instance.SetTime("TowerDaily");
        RedPointMgr.Instance.Perform(4, null);
        // Guide 6 shows once, keyed by "EnterTower", the same way as guide 5 for the main line.
        if (!RedPointHelper.Instance.CheckKnown("EnterTower"))
        {
            GameObject winguide = DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle, null);
            GuideDlg guide = winguide.GetComponent<GuideDlg>();
            guide.SetData(6);
            RedPointHelper.Instance.SetKnown("EnterTower");
        }
    }

    private void OnBtnTrial()
    {
        DlgMgr.Instance.ShowDlg("TrialDlg", DlgGroup.Middle,null);
        if (!RedPointHelper.Instance.CheckKnown("TrialKnown"))
        {
            RedPointHelper.Instance.SetKnown("TrialKnown");
        }
        RedPointMgr.Instance.Perform(4, null);
        if (!RedPointHelper.Instance.CheckKnown("EnterTrial"))
        {
            GameObject winguide = DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle, null);
            GuideDlg guide = winguide.GetComponent<GuideDlg>();
            guide.SetData(7);
            RedPointHelper.Instance.SetKnown("EnterTrial");
        }
    }

    private void OnBtnArena()
    {
        // The arena opens nothing; it only shows a tip message.
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("敬请期待");
    }
    private void OnBtnGet()
    {
        DlgMgr.Instance.ShowDlg("AFKDlg", DlgGroup.Middle, null);
    }
    #endregion
    #region listener

    private void OnMainStageChange(object oldval, object newval)
    {
        // A main-stage change can alter both the income and which lines are visible, so both are
        // refreshed.
        SetMainInfo();
        SetLineActive();
    }

    private void OnTowerChange(object oldval, object newval)
    {
        SetTowerInfo();
        SetLineActive();
    }

    private void OnTrialChange(object oldval, object newval)
    {
        // Trial progress does not affect visibility in SetLineActive, so only the trial info is
        // refreshed.
        SetTrialInfo();
    }
    #endregion
}
