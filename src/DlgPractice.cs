/*
 * Drives a practice screen built on Unity UI. Awake looks up controls by name through UICtrlPair,
 * wires button and pointer handlers, subscribes to player-profile change keys and registers jump
 * ids; SetData then fills the view from the current player and the phase config. The phase's mode
 * decides what the six stat rows show: with mode 0 they show aptitude values and per-cycle growth,
 * otherwise attributes whose growth is derived from aptitude, and mode 1 also animates a looping
 * progress slider in Update. Profile listeners keep rows, fatigue, age and phase text current, and
 * a phase change re-runs SetData. Buttons open sub-dialogs through DlgMgr and hide or re-evaluate
 * red-point markers.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;
using DraroTia;
using Swift;

public class DlgPractice : MonoBehaviour 
{
    /// <summary>
    /// Six stat rows, each with Tip, Now and cycle child texts filled by SetProp. In mode 0 they
    /// show aptitudes, in other modes the matching attributes despite the field names. Each row is
    /// also a button that opens a loot-type tip.
    /// </summary>
    Transform tfQiXueZiZhi;
    Transform tfGongJiZiZhi;
    Transform tfFangYuZiZhi;
    Transform tfBingQiZiZhi;
    Transform tfWaiGongZiZhi;
    Transform tfNeiGongZiZhi;

    /// <summary>
    /// Fatigue bar; SetFatigue sets its value to current over max fatigue as a fraction and writes
    /// a "cur / max" label on its progressTxt child.
    /// </summary>
    Slider sdFatigue;
    Image imgFatigueBg;
    /// <summary>
    /// Looping progress bar advanced by Update while running is true; SetPhase sets its starting
    /// value.
    /// </summary>
    Slider sdRunning;
    Text txtName;
    Text txtPhase;
    Text txtNextPhase;
    Image imgDrawing;

    Button btnGift;
    Button btnSign;
    Button btnNeiLi;
    Button btnZhaoShi;
    Button btnXinFa;
    Button btnJingMai;
    Button btnInfo;
    Button btnPlan;
    Button btnExpect;
    Button btnLearn;

    Text txtFuncTip;

    /// <summary>
    /// Seconds per slider tick, giving ten ticks per second. SetPhase's speed formula and its
    /// elapsed-time step both divide by 0.1 directly, so they assume this value.
    /// </summary>
    float interval = 0.1f;
    /// <summary>
    /// Slider units added per tick, set by SetPhase from the phase's cycle_time.
    /// </summary>
    float speed = 0;
    /// <summary>
    /// Seconds accumulated toward the next tick; SetPhase resets it to 0.
    /// </summary>
    float timer = 0;

    /// <summary>
    /// True only while the current phase has mode 1; Update does nothing otherwise.
    /// </summary>
    bool running = false;
    private void Awake()
    {
        // Every control below is fetched from this UICtrlPair by the name string passed in.
        UICtrlPair pair = GetComponent<UICtrlPair>();

        this.tfQiXueZiZhi = pair.GetCtrlComponent<Transform>("tfQiXueZiZhi");
        // The row's own Button routes to a click handler that shows a loot-type tip for that row.
        this.tfQiXueZiZhi.GetComponent<Button>().onClick.AddListener(OnQixueClick);

        this.tfGongJiZiZhi = pair.GetCtrlComponent<Transform>("tfGongJiZiZhi");
        this.tfGongJiZiZhi.GetComponent<Button>().onClick.AddListener(OnGongjiClick);

        this.tfFangYuZiZhi = pair.GetCtrlComponent<Transform>("tfFangYuZiZhi");
        this.tfFangYuZiZhi.GetComponent<Button>().onClick.AddListener(OnFangyuClick);

        this.tfBingQiZiZhi = pair.GetCtrlComponent<Transform>("tfBingQiZiZhi");
        this.tfBingQiZiZhi.GetComponent<Button>().onClick.AddListener(OnBingqiClick);

        this.tfWaiGongZiZhi = pair.GetCtrlComponent<Transform>("tfWaiGongZiZhi");
        this.tfWaiGongZiZhi.GetComponent<Button>().onClick.AddListener(OnWaigongClick);

        this.tfNeiGongZiZhi = pair.GetCtrlComponent<Transform>("tfNeiGongZiZhi");
        this.tfNeiGongZiZhi.GetComponent<Button>().onClick.AddListener(OnNeigongClick);


        this.sdFatigue = pair.GetCtrlComponent<Slider>("sdFatigue");
        this.imgFatigueBg = pair.GetCtrlComponent<Image>("imgFatigueBg");
        this.sdRunning = pair.GetCtrlComponent<Slider>("sdRunning");
        this.txtName = pair.GetCtrlComponent<Text>("txtName");
        this.txtPhase = pair.GetCtrlComponent<Text>("txtPhase");
        this.txtNextPhase = pair.GetCtrlComponent<Text>("txtNextPhase");

        this.imgDrawing = pair.GetCtrlComponent<Image>("imgDrawing");


        this.txtFuncTip = pair.GetCtrlComponent<Text>("txtFuncTip");
        this.btnSign = pair.GetCtrlComponent<Button>("btnSign");
        this.btnSign.onClick.AddListener(OnBtnSign);

        this.btnGift = pair.GetCtrlComponent<Button>("btnGift");
        this.btnGift.onClick.AddListener(OnBtnGift);


        this.btnNeiLi = pair.GetCtrlComponent<Button>("btnNeiLi");
        this.btnNeiLi.onClick.AddListener(OnBtnNeiLi);

        this.btnZhaoShi = pair.GetCtrlComponent<Button>("btnZhaoShi");
        this.btnZhaoShi.onClick.AddListener(OnBtnZhaoShi);

        this.btnXinFa = pair.GetCtrlComponent<Button>("btnXinFa");
        this.btnXinFa.onClick.AddListener(OnBtnXinFa);

        this.btnJingMai = pair.GetCtrlComponent<Button>("btnJingMai");
        this.btnJingMai.onClick.AddListener(OnBtnJingMai);

        this.btnInfo = pair.GetCtrlComponent<Button>("btnInfo");
        this.btnInfo.onClick.AddListener(OnBtnInfo);

        this.btnPlan = pair.GetCtrlComponent<Button>("btnPlan");
        this.btnPlan.onClick.AddListener(OnBtnPlan);

        this.btnExpect = pair.GetCtrlComponent<Button>("btnExpect");
        this.btnExpect.onClick.AddListener(OnBtnExpect);

        this.btnLearn = pair.GetCtrlComponent<Button>("btnLearn");
        this.btnLearn.onClick.AddListener(OnBtnLearn);

        // Clicking the fatigue background shows a tip. With fatigue above zero it adds the full
        // recovery time, cycle times fatigue (a cycle of 60 and fatigue 30 passes 1800 seconds to
        // GetTimeDescHM_CN); at zero or below only the per-cycle rate is shown.
        EventTriggerListener.Get(this.imgFatigueBg.gameObject).onPointerClick.AddListener((PointerEventData d) => 
            {
                string msg = string.Empty;
                PlayerData pd = PlayerMgr.Instance.Player;
                if (pd.Profile.Fatigue > 0)
                {
                    string timeText = DlgHelper.GetTimeDescHM_CN( GlobalConst.FatigueRecoveryCycle * pd.Profile.Fatigue);
                    msg = string.Format("每{0}秒降低一点疲劳度\n（{1}后可完全恢复）",  GlobalConst.FatigueRecoveryCycle, timeText);
                }
                else
                {
                    msg = string.Format("每{0}秒降低一点疲劳度",  GlobalConst.FatigueRecoveryCycle);
                }
                MsgBoxMgr.Instance.ShowTipMessage(msg);
            });

        // Clicking the next-phase text opens a tip describing that phase.
        EventTriggerListener.Get(this.txtNextPhase.gameObject).onPointerClick.AddListener(OnNextPhaseClick);

        // Both keys route to OnFatigueChanged, which recomputes the whole bar, so a change to
        // either redraws both the current value and the maximum.
        PlayerMgr.Instance.Player.Profile.AddListener("fatigue", OnFatigueChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("fglmta", OnFatigueChanged);
        // A phase change re-runs SetData because the phase decides the mode, slider speed, growth
        // rates and fatigue limit.
        PlayerMgr.Instance.Player.Profile.AddListener("phase", OnPhaseChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("age", OnAgeChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("agecyc", OnAgeCycleChanged);
        // Registers this transform under the "DlgPractice" key that SetData later passes to
        // Perform.
        RedPointMgr.Instance.Register("DlgPractice", transform);
        JumpRegister();
    }

    void Start() 
    {}

    void OnDestroy()
    {
        // Removes all seventeen profile listeners, including the twelve aptitude and attribute
        // keys that SetZiZhiList or SetPropList add rather than Awake.
        PlayerMgr.Instance.Player.Profile.RemoveListener("qxzz", OnqxzzChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("gjzz", OngjzzChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("fyzz", OnfyzzChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("bqzz", OnbqzzChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("wgzz", OnwgzzChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("ngzz", OnngzzChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("qx", OnqxChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("gj", OngjChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("fy", OnfyChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("bq", OnbqChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("wg", OnwgChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("ng", OnngChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("fatigue", OnFatigueChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("fglmta", OnFatigueChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("phase", OnPhaseChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("age", OnAgeChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("agecyc", OnAgeCycleChanged);
    }

    public void Update()
    {
        if (running)
        {
            timer += Time.deltaTime;
            // Subtracting interval instead of zeroing keeps the overshoot, so tick timing does not
            // drift; at most one tick runs per frame.
            if (timer >= interval)
            {
                timer -= interval;

                sdRunning.value += speed;

                // Reaching 100 wraps the bar to 0 rather than stopping it, so it loops once per
                // phase cycle.
                if (sdRunning.value >= 100f)
                {
                    sdRunning.value = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Fills the whole view from current player data. Awake only wires controls, so nothing shows
    /// real values until this runs; OnPhaseChanged also re-runs it.
    /// </summary>
    public void SetData()
    {
        SetFuncActive();
        txtName.text = ProjectS.Game.Player.Instance.NickName;
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        SetPhase();
        SetAge();
        // Mode 0 shows aptitude rows and any other mode shows attribute rows; each branch also
        // subscribes to its own six profile keys for later single-row updates.
        if (phaseInfo.mode == 0)
        {
            SetZiZhiList();
        }
        else
        {
            SetPropList();
        }
        SetFatigue();
        RedPointMgr.Instance.Perform("DlgPractice");
    }

    private void SetFuncActive()
    {
        // Ties each button's GameObject to a GameFunc through FuncActivateMgr. btnPlan and
        // btnExpect share GameFunc.Plan, btnGift and btnZhaoShi share GameFunc.Task, and btnInfo,
        // btnLearn and btnJingMai are not registered.
        FuncActivateMgr.Instance.RegisterFunc(this.btnPlan.gameObject, GameFunc.Plan);
        FuncActivateMgr.Instance.RegisterFunc(this.btnExpect.gameObject, GameFunc.Plan);

        FuncActivateMgr.Instance.RegisterFunc(this.btnNeiLi.gameObject, GameFunc.Neili);
        FuncActivateMgr.Instance.RegisterFunc(this.btnGift.gameObject, GameFunc.Task);
        FuncActivateMgr.Instance.RegisterFunc(this.btnZhaoShi.gameObject, GameFunc.Task);

        FuncActivateMgr.Instance.RegisterFunc(this.btnXinFa.gameObject, GameFunc.Recipe);

        FuncActivateMgr.Instance.RegisterFunc(this.btnSign.gameObject, GameFunc.SignIn);
    }

    private void SetPhase()
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 1)
        {
            this.timer = 0f;
            // Speed is per 0.1 s tick, so the bar covers 100 units in cycle_time seconds:
            // cycle_time 20 gives 100 / 20 / 10 = 0.5 per tick, 5 per second and 100 after 20 s.
            this.speed = 100f / phaseInfo.cycle_time / 10f;
            // The difference is divided by 1000, so both times are treated as milliseconds. The
            // bar starts where it would be after that many ticks: 7 s elapsed is 70 ticks, and 70
            // × 0.5 puts it at 35.
            float elapsedSeconds = (TimeUtil.GetTime() - PlayerMgr.Instance.Player.Profile.LastAgeRefreshTime) / 1000.0f;
            float step = (elapsedSeconds / 0.1f);
            this.sdRunning.value = step * this.speed;
            this.running = true;
        }
        else
        {
            // Any mode other than 1 freezes the bar at 0.
            this.sdRunning.value = 0f;
            this.running = false;
        }
    }

    private void SetAge()
    {
        // The title and drawing come from the age table by current age; the countdown compares the
        // next phase's start_age with that age.
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        Game.Config.AgeTitleInfo ageInfo = Game.Config.ConfigHelper.GetAgeInfo(PlayerMgr.Instance.Player.Profile.Age);

        this.txtPhase.text = ageInfo.title;
        this.imgDrawing.sprite = IconMgr.GetDrawing(ageInfo.drawing.ToString());

        Game.Config.PhaseInfo nextPhase = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase + 1);
        // GetPhaseInfo returns null past the last phase, and then the next-phase text is cleared.
        if (nextPhase != null)
        {
            int ageDiff = nextPhase.start_age - PlayerMgr.Instance.Player.Profile.Age;
            // More than one year left shows whole years. One year or less, including zero or
            // negative, shows cycles left in the current phase: cycles_per_year 12 and AgeCycle 4
            // show 8 followed by cycle_name.
            if (ageDiff > 1)
            {
                this.txtNextPhase.text = string.Format("距离下一阶段 <color=#FFF773FF>{0}</color> 剩余{1}{2}",
                    nextPhase.name, ageDiff, "年");
            }
            else
            {
                this.txtNextPhase.text = string.Format("距离下一阶段 <color=#FFF773FF>{0}</color> 剩余{1}{2}",
                    nextPhase.name, phaseInfo.cycles_per_year - PlayerMgr.Instance.Player.Profile.AgeCycle, phaseInfo.cycle_name);
            }
        }
        else
        {
            this.txtNextPhase.text = string.Empty;
        }

        // The function tip is keyed by age, so it is refreshed whenever the age text is.
        SetFunctionTip();
    }

    private void SetFatigue()
    {
        PlayerData pd = PlayerMgr.Instance.Player;
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(pd.Profile.Phase);
        // Max fatigue is the phase limit plus the profile bonus, e.g. 100 + 20 = 120. Fatigue 60
        // then sets the bar to 0.5, because the 1.0f factor forces float division.
        int maxFatigue = phaseInfo.fatigue_limit + pd.Profile.FatigueLimitAdd;
        this.sdFatigue.value = pd.Profile.Fatigue * 1.0f / maxFatigue;

        // The fill turns red at or above the maximum and back to white below it.
        if (pd.Profile.Fatigue >= maxFatigue)
        {
            this.sdFatigue.fillRect.GetComponent<Image>().color = Color.red;
        }
        else
        {
            this.sdFatigue.fillRect.GetComponent<Image>().color = Color.white;
        }
        this.sdFatigue.transform.Find("progressTxt").GetComponent<Text>().text = string.Format("{0} / {1}",
            pd.Profile.Fatigue, maxFatigue);
    }

    private void SetZiZhiList()
    {
        PlayerData pd = PlayerMgr.Instance.Player;
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(pd.Profile.Phase);
        // growthrates and convertrates are indexed 0 to 5 in the same row order in both list
        // methods, top to bottom from QiXue to NeiGong.
        SetProp(this.tfQiXueZiZhi, "气血资质", pd.Profile.QiXueZiZhi, phaseInfo.growthrates[0], phaseInfo.cycle_name);
        SetProp(this.tfGongJiZiZhi, "攻击资质", pd.Profile.GongJiZiZhi, phaseInfo.growthrates[1], phaseInfo.cycle_name);
        SetProp(this.tfFangYuZiZhi, "防御资质", pd.Profile.FangYuZiZhi, phaseInfo.growthrates[2], phaseInfo.cycle_name);
        SetProp(this.tfBingQiZiZhi, "兵器资质", pd.Profile.BingQiZiZhi, phaseInfo.growthrates[3], phaseInfo.cycle_name);
        SetProp(this.tfWaiGongZiZhi, "外功资质", pd.Profile.WaiGongZiZhi, phaseInfo.growthrates[4], phaseInfo.cycle_name);
        SetProp(this.tfNeiGongZiZhi, "内功资质", pd.Profile.NeiGongZiZhi, phaseInfo.growthrates[5], phaseInfo.cycle_name);
        // These listeners later redraw only the Now text of one row through the handlers below.
        PlayerMgr.Instance.Player.Profile.AddListener("qxzz", OnqxzzChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("gjzz", OngjzzChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("fyzz", OnfyzzChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("bqzz", OnbqzzChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("wgzz", OnwgzzChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("ngzz", OnngzzChanged);
    }
    private void SetPropList()
    {
        PlayerData pd = PlayerMgr.Instance.Player;
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(pd.Profile.Phase);
        // Attribute growth is the base rate plus aptitude times the convert rate, rounded: base 3,
        // aptitude 25 and rate 0.2 give 3 + 5 = 8, shown as "+8/" and cycle_name. Math.Round
        // rounds halves to even, so 12.5 becomes 12.
        SetProp(this.tfQiXueZiZhi, "气血", pd.Profile.QiXue, 
            phaseInfo.growthrates[0] + (int)Math.Round(pd.Profile.QiXueZiZhi * phaseInfo.convertrates[0]),
            phaseInfo.cycle_name);
        SetProp(this.tfGongJiZiZhi, "攻击", pd.Profile.GongJi, 
            phaseInfo.growthrates[1] + (int)Math.Round(pd.Profile.GongJiZiZhi * phaseInfo.convertrates[1]), 
            phaseInfo.cycle_name);
        SetProp(this.tfFangYuZiZhi, "防御", pd.Profile.FangYu, 
            phaseInfo.growthrates[2] + (int)Math.Round(pd.Profile.FangYuZiZhi * phaseInfo.convertrates[2]), 
            phaseInfo.cycle_name);
        SetProp(this.tfBingQiZiZhi, "兵器", pd.Profile.BingQi, 
            phaseInfo.growthrates[3] + (int)Math.Round(pd.Profile.BingQiZiZhi * phaseInfo.convertrates[3]),
            phaseInfo.cycle_name);
        SetProp(this.tfWaiGongZiZhi, "外功", pd.Profile.WaiGong, 
            phaseInfo.growthrates[4] + (int)Math.Round(pd.Profile.WaiGongZiZhi * phaseInfo.convertrates[4]),
            phaseInfo.cycle_name);
        SetProp(this.tfNeiGongZiZhi, "内功", pd.Profile.NeiGong, 
            phaseInfo.growthrates[5] + (int)Math.Round(pd.Profile.NeiGongZiZhi * phaseInfo.convertrates[5]),
            phaseInfo.cycle_name);
        PlayerMgr.Instance.Player.Profile.AddListener("qx", OnqxChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("gj", OngjChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("fy", OnfyChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("bq", OnbqChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("wg", OnwgChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("ng", OnngChanged);
    }

    /// <summary>
    /// A negative cur or grow leaves that text as it is; the change handlers pass -1 for grow to
    /// update only the Now value.
    /// </summary>
    private void SetProp(Transform ts, string tip, int cur, int grow, string cycle)
    {
        ts.Find("Tip").GetComponent<Text>().text = tip;
        if (cur >= 0)
        {
            ts.Find("Now").GetComponent<Text>().text = cur.ToString();
        }
        if (grow >= 0)
        {
            ts.Find("cycle").GetComponent<Text>().text = string.Format("+{0}/{1}", grow, cycle);
        }
    }

    private void SetFunctionTip()
    {
        // FuncActivateMgr picks the tip text from the player's current age.
        this.txtFuncTip.text = FuncActivateMgr.Instance.GetFuncTip(PlayerMgr.Instance.Player.Profile.Age);
    }

    private void JumpRegister()
    {
        // Registers the button handlers under numeric ids with JumpMgr, so a jump with one of
        // these ids runs the same code as clicking the button.
        JumpMgr.Instance.Register(301, OnBtnNeiLi);
        JumpMgr.Instance.Register(302, OnBtnZhaoShi);
        JumpMgr.Instance.Register(303, OnBtnXinFa);
        JumpMgr.Instance.Register(304, OnBtnSign);
        JumpMgr.Instance.Register(305, OnBtnGift);
        JumpMgr.Instance.Register(306, OnBtnExpect);
        JumpMgr.Instance.Register(307, OnBtnPlan);
    }

    /// <summary>
    /// Each button handler opens its dialog in DlgGroup.Middle, calls that dialog's SetData, then
    /// hides or re-evaluates the related red point.
    /// </summary>
    private void OnBtnNeiLi()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("NeiliDlg", DlgGroup.Middle);
        NeiliDlg dlg = go.GetComponent<NeiliDlg>();
        dlg.SetData();
        RedPointMgr.Instance.HideRedPoint((int) RedPointType.Practice_Neili);
    }

    private void OnBtnZhaoShi()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("SkillTree", DlgGroup.Middle);
        if (go != null)
        {
            SkillTreeDlg dlg = go.GetComponent<SkillTreeDlg>();
            dlg.SetData();
        }
    }

    private void OnBtnXinFa()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("GongfaListDlg", DlgGroup.Middle);
        if (go != null)
        {
            GongfaListDlg dlg = go.GetComponent<GongfaListDlg>();
            dlg.SetData();
        }
        RedPointMgr.Instance.HideRedPoint((int) RedPointType.Practice_Recipe);
    }

    private void OnBtnJingMai()
    {

    }

    private void OnBtnInfo()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
        RuleDlg dlg = go.GetComponent<RuleDlg>();
        dlg.SetData((int)RuleType.Practice);
    }

    private void OnBtnPlan()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("PlanDlg", DlgGroup.Middle);
        if (go != null)
        {
            PlanDlg dlg = go.GetComponent<PlanDlg>();
            dlg.SetData();
        }
        // Calls Perform for Practice_Plan rather than HideRedPoint, as the later handlers do for
        // PracticeExpectation.
        RedPointMgr.Instance.Perform((int) RedPointType.Practice_Plan);
    }

    private void OnBtnExpect()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("ExpectDlg", DlgGroup.Middle);
        if (go != null)
        {
            ExpectDlg dlg = go.GetComponent<ExpectDlg>();
            dlg.SetData();
        }
        // The known flag is set only the first time, then the expectation red point is
        // re-evaluated.
        if (!RedPointHelper.Instance.CheckKnown("expectKnown"))
        {
            RedPointHelper.Instance.SetKnown("expectKnown");
        }
        RedPointMgr.Instance.Perform((int) RedPointType.PracticeExpectation);
    }

    private void OnBtnLearn()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("CourseLearnDlg", DlgGroup.Middle);
        if (go != null)
        {
            CourseLearnDlg dlg = go.GetComponent<CourseLearnDlg>();
            dlg.SetData();
        }
        if (!RedPointHelper.Instance.CheckKnown("learnKnown"))
        {
            RedPointHelper.Instance.SetKnown("learnKnown");
        }
        // Sets its own learnKnown flag but re-evaluates the same PracticeExpectation point as
        // OnBtnExpect.
        RedPointMgr.Instance.Perform((int) RedPointType.PracticeExpectation);
    }

    private void ShowPhaseHint()
    {
    }

    private void OnBtnSign()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("SignDlg", DlgGroup.Middle);
        SignDlg dlg = go.GetComponent<SignDlg>();
        dlg.SetData();
        RedPointMgr.Instance.HideRedPoint((int) RedPointType.Practice_SignIn);
    }

    private void OnBtnGift()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("TaskDlg", DlgGroup.Middle);
        if (go != null)
        {
            TaskDlg dlg = go.GetComponent<TaskDlg>();
            dlg.SetData();
        }
        RedPointMgr.Instance.HideRedPoint((int) RedPointType.Practice_Task);
    }

    private void OnNextPhaseClick(UnityEngine.EventSystems.PointerEventData data)
    {
        // In the last phase there is no next phase and the click does nothing.
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase + 1);
        if (phaseInfo == null)
        {
            return;
        }
        GameObject go = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
        TipDlg dlg = go.GetComponent<TipDlg>();
        // The tip is anchored to the next-phase text and titled with the phase name.
        dlg.SetData(string.Format("{0}阶段", phaseInfo.name), phaseInfo.tip, txtNextPhase.transform);
    }

    private void OnqxzzChanged(object oldval, object newval)
    {
        // Each aptitude handler redraws only its row's Now text with the new value, passing -1 so
        // the growth text stays, and ignores the change unless the current phase has mode 0, since
        // other modes show an attribute there.
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 0)
        {
            SetProp(this.tfQiXueZiZhi, "气血资质", (int)newval, -1, phaseInfo.cycle_name);
        }
    }
    private void OngjzzChanged(object oldval, object newval)
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 0)
        {
            SetProp(this.tfGongJiZiZhi, "攻击资质", (int)newval, -1, phaseInfo.cycle_name);
        }
    }
    private void OnfyzzChanged(object oldval, object newval)
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 0)
        {
            SetProp(this.tfFangYuZiZhi, "防御资质", (int)newval, -1, phaseInfo.cycle_name);
        }
    }
    private void OnbqzzChanged(object oldval, object newval)
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 0)
        {
            SetProp(this.tfBingQiZiZhi, "兵器资质", (int)newval, -1, phaseInfo.cycle_name);
        }
    }
    private void OnwgzzChanged(object oldval, object newval)
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 0)
        {
            SetProp(this.tfWaiGongZiZhi, "外功资质", (int)newval, -1, phaseInfo.cycle_name);
        }
    }
    private void OnngzzChanged(object oldval, object newval)
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 0)
        {
            SetProp(this.tfNeiGongZiZhi, "内功资质", (int)newval, -1, phaseInfo.cycle_name);
        }
    }
    private void OnqxChanged(object oldval, object newval)
    {
        // Each attribute handler updates its row only when the current phase has mode 1; in other
        // modes the change is ignored.
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 1)
        {
            SetProp(this.tfQiXueZiZhi, "气血", (int)newval, -1, phaseInfo.cycle_name);
        }
    }
    private void OngjChanged(object oldval, object newval)
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 1)
        {
            SetProp(this.tfGongJiZiZhi, "攻击", (int)newval, -1, phaseInfo.cycle_name);
        }
    }
    private void OnfyChanged(object oldval, object newval)
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 1)
        {
            SetProp(this.tfFangYuZiZhi, "防御", (int)newval, -1, phaseInfo.cycle_name);
        }
    }
    private void OnbqChanged(object oldval, object newval)
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 1)
        {
            SetProp(this.tfBingQiZiZhi, "兵器", (int)newval, -1, phaseInfo.cycle_name);
        }
    }
    private void OnwgChanged(object oldval, object newval)
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 1)
        {
            SetProp(this.tfWaiGongZiZhi, "外功", (int)newval, -1, phaseInfo.cycle_name);
        }
    }
    private void OnngChanged(object oldval, object newval)
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        if (phaseInfo.mode == 1)
        {
            SetProp(this.tfNeiGongZiZhi, "内功", (int)newval, -1, phaseInfo.cycle_name);
        }
    }

    private void OnFatigueChanged(object oldval, object newval)
    {
        // SetFatigue recomputes the maximum too, so old and new values are not needed.
        SetFatigue();
    }

    private void OnPhaseChanged(object oldval, object newval)
    {
        // A new phase can change mode, slider and limits, so the whole view is rebuilt.
        SetData();
    }

    private void OnAgeChanged(object oldval, object newval)
    {
        SetAge();
    }

    private void OnAgeCycleChanged(object oldval, object newval)
    {
        // Cycle changes matter only for the countdown text, which exists only while a next phase
        // exists.
        Game.Config.PhaseInfo nextPhase = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase + 1);
        if (nextPhase != null)
        {
            SetAge();
        }
    }

    private void ShowPropTip(Transform ts, int loottype)
    {
        // Returns without showing anything when the loot-type id has no config entry.
        Game.Config.LootTypeInfo lootTypeInfo = Game.Config.ConfigMgr.Instance.GetLootTypeInfo(loottype);
        if (lootTypeInfo == null)
        {
            return;
        }
        GameObject go = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
        TipDlg dlg = go.GetComponent<TipDlg>();
        dlg.SetData(lootTypeInfo.name, lootTypeInfo.desc, ts);
    }

    private void OnQixueClick()
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        // Mode 0 picks 101, any other mode 111; the other rows follow the same pattern with
        // 102–106 and 112–116.
        int loottype = phaseInfo.mode == 0 ? 101 : 111;
        ShowPropTip(this.tfQiXueZiZhi, loottype);
    }

    private void OnGongjiClick()
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        int loottype = phaseInfo.mode == 0 ? 102 : 112;
        ShowPropTip(this.tfGongJiZiZhi, loottype);
    }

    private void OnFangyuClick()
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        int loottype = phaseInfo.mode == 0 ? 103 : 113;
        ShowPropTip(this.tfFangYuZiZhi, loottype);
    }

    private void OnBingqiClick()
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        int loottype = phaseInfo.mode == 0 ? 104 : 114;
        ShowPropTip(this.tfBingQiZiZhi, loottype);
    }

    private void OnWaigongClick()
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        int loottype = phaseInfo.mode == 0 ? 105 : 115;
        ShowPropTip(this.tfWaiGongZiZhi, loottype);
    }

    private void OnNeigongClick()
    {
        Game.Config.PhaseInfo phaseInfo = Game.Config.ConfigMgr.Instance.GetPhaseInfo(PlayerMgr.Instance.Player.Profile.Phase);
        int loottype = phaseInfo.mode == 0 ? 106 : 116;
        ShowPropTip(this.tfNeiGongZiZhi, loottype);
    }
}
