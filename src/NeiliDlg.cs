/*
 * Shows and drives the player's Neili progression panel. Awake binds every control once. SetData
 * redraws the level, experience bar, drug list, breathing counters and cycle slider from the
 * player profile and the NeiliInfo config row for the current NeiliID. Update animates two things
 * from fields that other methods set: the cycle slider, whose speed and start value come from
 * SetCountDown, and the hold-to-breathe ring, started by BeginTiaoxi on pointer down and reversed
 * by EndTiaoxi on pointer up. Drug use, breathing, quick breathing and breakthrough are server
 * requests; each success callback calls SetData to redraw the panel, and each failure shows the
 * server's message.
 */
using Game.Config;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game;
using DraroTia;
using Swift.Server;
using Swift;
using Swift.Lib;
using TimeUtil = Swift.TimeUtil;

// 武学
public class NeiliDlg : MonoBehaviour
{	
	#region 原始
	/// <summary>
	/// Controls are looked up by name through UICtrlPair in Awake. The lookup names differ from the
	/// field names for txtPro ("needTxt"), txtBreatheCount ("txtBreatheCnt") and btnBreatheQuick
	/// ("btnBreathQuick").
	/// </summary>
	Text txtLevel;
	Text txtSubLevel;
	Slider sdExp;
	Text txtExp;
	Text txtPro;
	Text txtEffciency;
	Text txtNextTime;

	/// <summary>
	/// Cycle slider on a 0-100 scale, advanced by Update while running is true.
	/// </summary>
	Slider sdRunning;

	Button btnInfo;
	Button btnUpLevel;
	Button btnUpSubLevel;
	Button btnDrug;
	Button btnBreathe;
	Button btnChuanGong;
	Button btnBack;
    Button btnBreatheQuick;

    /// <summary>
    /// imgBreathe is the idle icon and imgTiaoxi is the ring that grows while the breathe button is
    /// held. BeginTiaoxi and the end of the shrink in Update swap which of the two is active.
    /// </summary>
    Image imgBreathe;
    Image imgTiaoxi;
    Text txtTiaoxiPro;

    Text txtCount;
    Text txtBreatheCount;
    Text txtBreatheTime;
    Transform tfDrugList;
    GameObject goDrugItem;
    Text txtNoDrug;    

  	void Awake()
	{
        UICtrlPair uiCtrlDlg = GetComponent<UICtrlPair>();
        txtLevel = uiCtrlDlg.GetCtrlComponent<Text>("txtLevel");
        txtSubLevel = uiCtrlDlg.GetCtrlComponent<Text>("txtSubLevel");
        sdExp = uiCtrlDlg.GetCtrlComponent<Slider>("sdExp");
        txtExp = uiCtrlDlg.GetCtrlComponent<Text>("txtExp");
        txtPro = uiCtrlDlg.GetCtrlComponent<Text>("needTxt");
        txtEffciency = uiCtrlDlg.GetCtrlComponent<Text>("txtEffciency");
        txtNextTime = uiCtrlDlg.GetCtrlComponent<Text>("txtNextTime");
        sdRunning = uiCtrlDlg.GetCtrlComponent<Slider>("sdRunning");

        btnInfo = uiCtrlDlg.GetCtrlComponent<Button>("btnInfo");
        btnInfo.onClick.AddListener(OnBtnInfo);
		btnUpLevel = uiCtrlDlg.GetCtrlComponent<Button>("btnUpLevel");
		btnUpLevel.onClick.AddListener(OnBtnUpLevel);
        btnUpSubLevel = uiCtrlDlg.GetCtrlComponent<Button>("btnUpSubLevel");
        btnUpSubLevel.onClick.AddListener(OnBtnUpSubLevel);

        // btnBreathe gets no onClick listener. Its press and release are handled below through
        // pointer down and up, so a plain click never sends the breathe request.
        btnBreathe = uiCtrlDlg.GetCtrlComponent<Button>("btnBreathe");

        btnChuanGong = uiCtrlDlg.GetCtrlComponent<Button>("btnChuanGong");
        btnChuanGong.onClick.AddListener(OnBtnChuanGong);
        btnBack = uiCtrlDlg.GetCtrlComponent<Button>("btnBack");
        btnBack.onClick.AddListener(OnBtnBack);

        txtCount = uiCtrlDlg.GetCtrlComponent<Text>("txtCount");
        EventTriggerListener.Get(txtCount.gameObject).onPointerClick.AddListener(d=> {
            MsgBoxMgr.Instance.ShowTipMessage("每天早上8点或内力升阶重置服药次数");
        });

        tfDrugList = uiCtrlDlg.GetCtrlComponent<Transform>("tfDrugList");
        goDrugItem = uiCtrlDlg.GetCtrl("goDrugItem");

        txtBreatheCount = uiCtrlDlg.GetCtrlComponent<Text>("txtBreatheCnt");
        txtBreatheTime = uiCtrlDlg.GetCtrlComponent<Text>("txtBreatheTime");

        imgBreathe = uiCtrlDlg.GetCtrlComponent<Image>("imgBreathe");
        imgTiaoxi = uiCtrlDlg.GetCtrlComponent<Image>("imgTiaoxi");
        txtTiaoxiPro = uiCtrlDlg.GetCtrlComponent<Text>("txtTiaoxiPro");

        EventTriggerListener.Get(txtBreatheCount.gameObject).onPointerClick.AddListener(d => {
            MsgBoxMgr.Instance.ShowTipMessage("每天早上8点或内力升阶重置调息次数");
        });

        txtNoDrug = uiCtrlDlg.GetCtrlComponent<Text>("txtNoDrug");

        btnBreatheQuick = uiCtrlDlg.GetCtrlComponent<Button>("btnBreathQuick");
        btnBreatheQuick.onClick.AddListener(OnBtnBreatheQuick);

        // Progress text and breakthrough buttons refresh whenever "nlexp" changes, even when
        // SetData is not called; OnDestroy removes the listener.
        PlayerMgr.Instance.Player.Profile.AddListener("nlexp",OnExpChanged);

        // Holding the button starts the charge and releasing it ends it. EndTiaoxi sends the
        // request only if the ring reached full size before release.
        EventTriggerListener.Get(btnBreathe.gameObject).onPointerDown.AddListener(d => {
            BeginTiaoxi();
        });

        EventTriggerListener.Get(btnBreathe.gameObject).onPointerUp.AddListener(d => {
            EndTiaoxi();
        });

        // Registers this transform under the key "NeiliDlg"; SetData later calls Perform with the
        // same key.
        RedPointMgr.Instance.Register("NeiliDlg", transform);
    }
    #endregion
    // Use this for initialization

    int Pressing = 0;
    /// <summary>
    /// Hold animation state. Pressing is 0 when idle, 1 while the button is held and 2 while the
    /// ring shrinks back after release. tiaoxiTimer carries leftover time between 0.05 s steps, and
    /// Txprogress is the 0-100 percent shown in txtTiaoxiPro.
    /// </summary>
    float tiaoxiTimer = 0.0f;    
    float Txprogress;
    Color CurColor;
    void Start()
    {        
    }

    /// <summary>
    /// The main top bar is shown for as long as this panel is active; OnDisable hides it again.
    /// </summary>
    void OnEnable()
    {
        EventSystemManager.Instance.Execute("ShowMainTopBar");        
    }

    void OnDisable()
    {
        EventSystemManager.Instance.Execute("HideMainTopBar");
    }

    /// <summary>
    /// Removes the profile listener added in Awake so the profile stops calling OnExpChanged on a
    /// destroyed dialog.
    /// </summary>
    void OnDestroy()
    {
        PlayerMgr.Instance.Player.Profile.RemoveListener("nlexp", OnExpChanged);
    }

    /// <summary>
    /// running, timer, speed and interval drive the cycle slider. speed is the slider amount added
    /// per interval. SetCountDown replaces it, so 3.333 applies only before the first SetData.
    /// </summary>
    bool running = false;
    float timer = 0.0f;
    float speed = 3.333f;
    float interval = 0.1f;

    /// <summary>
    /// The ring color fades from BeginColor at 0 % to EndColor at 100 %.
    /// </summary>
    Color BeginColor = new Color(206f/255,251f/255,222f/255,1);
    Color EndColor = new Color(1,105f / 255,107f / 255,1);
    float tiaoxiInterval = 0.05f;
    /// <summary>
    /// Each 0.05 s step changes the ring by 2 units per side and the percent by 3.3333333. Thirty
    /// steps take the ring from 60 to 120 and the percent from 0 to 99.999999, which
    /// Convert.ToInt32 rounds to 100.
    /// </summary>
    float SizeDelta = 2.0f;
    float ProgressDelta = 3.3333333f;
    // Update is called once per frame
    void Update()
    {
        if (running)
        {
            // Subtracting interval instead of zeroing keeps the leftover fraction. Only one step
            // is taken per frame, so a frame longer than 0.1 s makes the slider fall behind real
            // time.
            timer += Time.deltaTime;
            if (timer >= interval)
            {
                timer -= interval;
                sdRunning.value += speed;
                // A full cycle wraps the slider to 0. It stops only once NeiliExp has reached exp
                // × 100 for the current row, the same test that SetCountDown and ShowInfo use.
                if (sdRunning.value >= 100)
                {
                    sdRunning.value = 0;
                    NeiliInfo curNeili = ConfigMgr.Instance.GetNeiliInfo(PlayerMgr.Instance.Player.Profile.NeiliID);
                    if (PlayerMgr.Instance.Player.Profile.NeiliExp >= curNeili.exp * 100)
                    {
                        running = false;
                    }
                }
            }
        }      

        if(Pressing == 1)
        {
            tiaoxiTimer += Time.deltaTime;
            if (tiaoxiTimer >= tiaoxiInterval)
            {
                tiaoxiTimer -= tiaoxiInterval;

                Vector2 sizeDelta = imgTiaoxi.rectTransform.sizeDelta;
                // At 120 the ring is fully charged. Growth stops and the method returns, so the
                // ring stays at full size until release.
                if(sizeDelta.x >= 120)
                { 
                    return;
                }
                sizeDelta.x += SizeDelta;
                sizeDelta.y += SizeDelta;
                imgTiaoxi.rectTransform.sizeDelta = sizeDelta;

                Txprogress += ProgressDelta;
                // Color.Lerp clamps its factor to 0-1, so the color is in range even before
                // Txprogress is clamped below.
                imgTiaoxi.color = Color.Lerp(BeginColor, EndColor,Txprogress/100);

                if (Txprogress > 100)
                {
                    Txprogress = 100;
                }

                txtTiaoxiPro.text = string.Format("{0}%",Convert.ToInt32(Txprogress));
            }
        }
        else if(Pressing == 2)
        {
            tiaoxiTimer += Time.deltaTime;
            if (tiaoxiTimer >= tiaoxiInterval)
            {
                tiaoxiTimer -= tiaoxiInterval;

                Vector2 sizeDelta = imgTiaoxi.rectTransform.sizeDelta;
                // Once the ring is back at 60 the idle icon returns and Pressing goes to 0, which
                // ends the animation. A release before full charge shrinks the ring from whatever
                // size it had reached.
                if(sizeDelta.x <= 60)
                {
                    imgBreathe.gameObject.SetActive(true);
                    imgTiaoxi.gameObject.SetActive(false);
                    Pressing = 0;
                    return;
                }

                sizeDelta.x -= SizeDelta;
                sizeDelta.y -= SizeDelta;
                imgTiaoxi.rectTransform.sizeDelta = sizeDelta;

                Txprogress -= ProgressDelta;
                imgTiaoxi.color = Color.Lerp(BeginColor, EndColor, Txprogress/100);

                if (Txprogress < 0)
                {
                    Txprogress = 0;
                }

                txtTiaoxiPro.text = string.Format("{0}%", Convert.ToInt32(Txprogress));
            }
        }
    }
    
    /// <summary>
    /// Full redraw, used after every successful request. ShowInfo, ShowNeiliExp, ShowFuncInfo and
    /// SetCountDown each re-read the profile and config row on their own.
    /// </summary>
    public void SetData()
    {
        ShowInfo();
        ShowNeiliExp();
        ShowFuncInfo();
        SetCountDown();
        RedPointMgr.Instance.Perform("NeiliDlg", null);
    }

    void SetCountDown()
    {
        // At the exp × 100 cap the slider is parked at 0 and stopped. Otherwise it resumes from
        // the time already spent in the current cycle.
        NeiliInfo curneili = ConfigMgr.Instance.GetNeiliInfo(PlayerMgr.Instance.Player.Profile.NeiliID);
        if (PlayerMgr.Instance.Player.Profile.NeiliExp >= curneili.exp * 100)
        {
            sdRunning.value = 0;
            running = false;
        }
        else
        { 
            timer = 0;            
            // speed is the slider gain per 0.1 s tick, chosen so that 100 is reached after
            // NeiLiCycle seconds. With a 30 s cycle, speed = 100 / 30 / 10 ≈ 0.333, and 300 ticks
            // fill the slider.
            speed = 100.0f / GlobalConst.NeiLiCycle / 10.0f;            
            // Profile times are in milliseconds. Elapsed seconds divided by interval give ticks.
            // Example: 12 s since LastNeiliTime with a 30 s cycle gives 120 ticks × 0.333 = 40 on
            // the slider.
            float ticks = (TimeUtil.GetTime() - PlayerMgr.Instance.Player.Profile.LastNeiliTime) / 1000.0f / interval;
            sdRunning.value = ticks * speed;
            running = true;
        }        
    }
       
    void ShowInfo()
    {
        int neiliId = PlayerMgr.Instance.Player.Profile.NeiliID;
        NeiliInfo curNeili = ConfigMgr.Instance.GetNeiliInfo(neiliId);
        // A sub_level_name or sub_level_progress_name of "0" marks that part as absent in the
        // config row.
        if(curNeili.sub_level_name.Equals("0"))
        {
            txtLevel.text = curNeili.level_name;
        }        
        else
        {
            txtLevel.text = curNeili.level_name + curNeili.sub_level_name;
        }
        if (curNeili.sub_level_progress_name.Equals("0"))
        {
            txtSubLevel.text = string.Empty;
        }
        else
        {
            // Progress is shown as the current name against the highest progress name that
            // ConfigHelper finds for this NeiliID.
            txtSubLevel.text = string.Format("{0}/{1}", curNeili.sub_level_progress_name, ConfigHelper.GetHighestProgressName(neiliId));
        }
        // At the exp × 100 cap the speed is shown as 0 in red. Below the cap it shows the row's
        // exp_cycle plus the profile's NeiliSpeedAdd bonus.
        if (PlayerMgr.Instance.Player.Profile.NeiliExp >= curNeili.exp * 100)
        {
            txtEffciency.text = string.Format("修炼速度：{0}/周天", 0);
            txtEffciency.color = Color.red;
        }
        else
        {
            txtEffciency.text = string.Format("修炼速度：{0}/周天", curNeili.exp_cycle + PlayerMgr.Instance.Player.Profile.NeiliSpeedAdd);
            txtEffciency.color = Color.white;
        }
    }

    void ShowNeiliExp()
    {
        int neiliId = PlayerMgr.Instance.Player.Profile.NeiliID;
        NeiliInfo curNeili = ConfigMgr.Instance.GetNeiliInfo(neiliId);
        // The ratio drives sdExp and is shown with one decimal. Example: 450 of 600 gives 0.75 and
        // "进度：75.0%".
        float percent = PlayerMgr.Instance.Player.Profile.NeiliExp * 1f / curNeili.exp;
        sdExp.value = percent;
        percent *= 100;
        txtExp.text = string.Format("进度：{0:F1}%",percent);
        txtPro.text = string.Format("{0} / {1}", PlayerMgr.Instance.Player.Profile.NeiliExp, curNeili.exp);

        // 阶段按钮
        btnUpLevel.gameObject.SetActive(false);
        btnUpSubLevel.gameObject.SetActive(false);
        // Both breakthrough buttons start hidden. At a full bar exactly one is shown: the
        // sub-level button if the next row shares level_id, otherwise the level button. Without a
        // next row neither shows. Both buttons lead to OnBtnUpLevel.
        if (sdExp.value >= 1)
        {
            NeiliInfo nextNeili = ConfigHelper.GetNextNeili(neiliId);
            if (nextNeili != null)
            {
                btnUpLevel.gameObject.SetActive(nextNeili.level_id != curNeili.level_id);
                btnUpSubLevel.gameObject.SetActive(nextNeili.level_id == curNeili.level_id);
            }
        }

        CountDownCtrl cdCtrl = txtNextTime.GetComponent<CountDownCtrl>();

        if (sdExp.value < 1)
        {
            // Integer division rounds down to whole cycles. 250 missing exp at 100 per cycle gives
            // 2 cycles, so the estimate can be up to one cycle early. The speed includes the bonus
            // that ShowInfo shows.
            long cycle = (curNeili.exp - PlayerMgr.Instance.Player.Profile.NeiliExp) / (curNeili.exp_cycle + PlayerMgr.Instance.Player.Profile.NeiliSpeedAdd);
            // The target is an absolute millisecond time. The CountDownCtrl is added on first use,
            // and any countdown already running is stopped before the new target is set.
            long target = TimeUtil.GetTime() + cycle * GlobalConst.NeiLiCycle * 1000;
            if (cdCtrl == null)
            {
                cdCtrl = txtNextTime.gameObject.AddComponent<CountDownCtrl>();
            }
            cdCtrl.Stop();
            cdCtrl.SetData(target, t =>
            {
                txtNextTime.text = string.Format("下次突破预计 {0}", DlgHelper.GetTimeDesc(t));
            },
            () => {
                cdCtrl.Stop();
            });
        }
        else
        {
            // With a full bar there is no estimate, so the text is cleared and any countdown is
            // stopped.
            txtNextTime.text = string.Empty;
            if (cdCtrl != null)
            {
                cdCtrl.Stop();
            }
        }
    }

	void ShowFuncInfo()
	{
		int neiliId = PlayerMgr.Instance.Player.Profile.NeiliID;
        NeiliInfo curNeili = ConfigMgr.Instance.GetNeiliInfo(neiliId);
        var p = PlayerMgr.Instance.Player.Profile;
        // Each limit adds the profile bonus to the row limit; the breathing count below follows
        // the same pattern.
        txtCount.text = string.Format("今日服用次数：{0}/{1}", p.DrugTimes, p.DrugTimesAdd + curNeili.drug_limit);

        var pd = PlayerMgr.Instance.Player;
        List<Stuff> ls = new List<Stuff>();
        // Only Drug items whose level_id does not exceed the current level are listed.
        foreach (Stuff st in pd.StuffMgr.Values)
        {
            if (st.stInfo.type == ItemTypeDefine.Drug && st.stInfo.level_id <= curNeili.level_id)
            {
                ls.Add(st);
            }
        }

        // The list is rebuilt from scratch on each call. Rows are clones of goDrugItem, and each
        // passes its own Stuff to OnDrugClick.
        GameObjectUtil.ClearChildren(tfDrugList);
        if (ls.Count > 0)
        {
            txtNoDrug.gameObject.SetActive(false);
            ls.Sort(DrugListSort);
            for (int i = 0; i < ls.Count; ++i)
            {
                GameObject go = GameObjectUtil.CreateItem(goDrugItem, tfDrugList);
                if (go != null)
                {
                    DrugItemDlg drugItem = go.GetComponent<DrugItemDlg>();
                    drugItem.SetData(ls[i], OnDrugClick);
                }
            }
        }
        else
        {
            txtNoDrug.gameObject.SetActive(true);
        }

        txtBreatheCount.text = string.Format("({0}/{1})", p.TiaoxiTimes, p.TiaoxiTimesAdd + curNeili.breath_limit);


        // The button label appears only while TiaoxiTimes is above 0. At 0, txtBreatheTime takes
        // its place with a countdown to the next 08:00.
        GameObject goText = btnBreathe.transform.Find("Text").gameObject;
        goText.SetActive(p.TiaoxiTimes > 0);
        txtBreatheTime.gameObject.SetActive(p.TiaoxiTimes == 0);
        if(p.TiaoxiTimes == 0)
        {
            long time = TimeUtil.GetTime();
            long target = time;
            // 28800000 ms is 8 hours after the day's zero time. At 10:00 the target is tomorrow
            // 08:00; at 06:00 it is today 08:00.
            if(TimeUtil.GetHourOfDay(time) >= 8)
            {
                target = TimeUtil.GetZeroTime(TimeUtil.GetTime()) + ProjectS.Lib.TimeUtil.DAY_MILLISECONDS + 28800000L;
            }
            else
            {
                target = TimeUtil.GetZeroTime(TimeUtil.GetTime()) + 28800000L;
            }

            CountDownCtrl cdCtrl = txtBreatheTime.GetComponent<CountDownCtrl>();
            if (cdCtrl == null)
            {
                cdCtrl = txtBreatheTime.gameObject.AddComponent<CountDownCtrl>();
            }
            cdCtrl.SetData(target, t => {
                txtBreatheTime.text = string.Format(DlgHelper.GetTimeDesc(t));
            },
            () => {
                cdCtrl.Stop();
            });
        }

        // The quick button replaces the hold button when TiaoxiTimes is above 0 and the player
        // owns at least one of item 99999. btnBreathe is shown exactly when the quick button is
        // not.
        btnBreatheQuick.gameObject.SetActive(p.TiaoxiTimes > 0 && PlayerMgr.Instance.Player.StuffMgr.GetStuffTotalCount(99999) > 0);
        btnBreathe.gameObject.SetActive(!btnBreatheQuick.gameObject.activeSelf);
    }
    /// <summary>
    /// Sort comparer: higher level_id first, then higher rank. The arguments are swapped in
    /// CompareTo to get descending order, so a level-3 drug sorts before a level-1 drug, and equal
    /// levels fall back to rank.
    /// </summary>
    int DrugListSort(Stuff a, Stuff b)
    {
        int ret = b.stInfo.level_id.CompareTo(a.stInfo.level_id);
        if(ret == 0)
        {
            ret = b.stInfo.rank.CompareTo(a.stInfo.rank);
        }
        return ret;
    }
    /// <summary>
    /// Listener for "nlexp". It redraws only the bar, texts, breakthrough buttons and estimate, not
    /// the drug list or counters.
    /// </summary>
    void OnExpChanged(object oldval, object newval)
    {
        ShowNeiliExp();
    }

    void OnDrugClick(Stuff st)
    {
        
        // A missing or empty stack sends nothing. Otherwise request 3811 carries the stack's
        // token.
        if(st == null || st.Count <= 0)
        {
            return;
        }
        Dbase data = new Dbase();
        data.Add("token", st.Token);
        GameSession.Instance.SendAsyn(3811, data, OnDrugCallback);
    }

    void OnDrugCallback(Dbase db)
    {
        // Same pattern as the breathe callbacks: show the gained exp if it is positive, then
        // redraw through SetData. On failure the server's description is shown in an OK box.
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            int exp = db.QueryInt("exp");            
            if(exp > 0)
            {
                MsgBoxMgr.Instance.ShowTipMessage( string.Format("内力+{0}",exp));
            }
            SetData();
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

    void RefreshDrug()
    {

    }


	void OnBtnInfo() {
		GameObject go = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
		RuleDlg ruleDlg = go.GetComponent<RuleDlg>();
		ruleDlg.SetData(13);
	}

	void OnBtnUpLevel()
	{
        // The next row's id is taken as the current NeiliID + 1. When that row needs an item, the
        // confirm dialog checks stock and then calls BreakOut; otherwise the request is sent at
        // once.
        int nextNeili = PlayerMgr.Instance.Player.Profile.NeiliID + 1;
        NeiliInfo next = ConfigMgr.Instance.GetNeiliInfo(nextNeili);
        if (next.item_id > 0 && next.item_num > 0)
        {
            GameObject go = DlgMgr.Instance.ShowDlg("NeiliLevelUpConfirmDlg", DlgGroup.Middle);
            if (go != null)
            {
                NeiliLevelUpConfirmDlg confirm = go.GetComponent<NeiliLevelUpConfirmDlg>();
                confirm.SetData(PlayerMgr.Instance.Player.Profile.NeiliID, BreakOut);
            }
        }
        else
        {
            BreakOut();
        }
	}
    void OnBtnUpSubLevel()
    {
        OnBtnUpLevel();
    }
    void BreakOut()
    {
        GameSession.Instance.SendAsyn(3810, null, OnAfterBreakOut);
    }

    /// <summary>
    /// On success the confirm dialog is hidden and the panel is redrawn. NeiliLevelUpTip is then
    /// opened with the NeiliID the profile holds after the redraw.
    /// </summary>
    void OnAfterBreakOut(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            DlgMgr.Instance.HideDlg("NeiliLevelUpConfirmDlg");
            SetData();

            GameObject go = DlgMgr.Instance.ShowDlg("NeiliLevelUpTip", DlgGroup.Middle);
            go.GetComponent<NeiliLevelUpTip>().SetData(PlayerMgr.Instance.Player.Profile.NeiliID);
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

    /// <summary>
    /// Reached only from EndTiaoxi after a full charge, since btnBreathe has no click listener.
    /// </summary>
    void OnBtnBreathe()
    {
        GameSession.Instance.SendAsyn(3812, null, OnBreatheCallback);
    }

    void OnBreatheCallback(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            int exp = db.QueryInt("exp");
            if (exp > 0)
            {
                MsgBoxMgr.Instance.ShowTipMessage(string.Format("内力+{0}", exp));
            }
            SetData();
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

    /// <summary>
    /// Quick breathing needs no hold. Request 3813 carries no data, and its callback handles
    /// success and failure the same way OnBreatheCallback does.
    /// </summary>
    void OnBtnBreatheQuick()
    {
        GameSession.Instance.SendAsyn(3813, null, OnBreatheQuickCallBack);
    }

    void OnBreatheQuickCallBack(Dbase db)
    {
        if (RpcResponseUtil.IsSuccessAll(db))
        {
            int exp = db.QueryInt("exp");
            if (exp > 0)
            {
                MsgBoxMgr.Instance.ShowTipMessage(string.Format("内力+{0}", exp));
            }
            SetData();
        }
        else
        {
            MsgBoxMgr.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(db));
        }
    }

    void OnBtnChuanGong()
	{
        MsgBoxMgr.Instance.ShowTipMessage("敬请期待");
    }

    /// <summary>
    /// Deactivating triggers OnDisable, which hides the main top bar.
    /// </summary>
    void OnBtnBack()
    {
        gameObject.SetActive(false);        
    }

    void OnBtnClosePlane()
    {
       
    }

    /// <summary>
    /// Resets the ring to 60 × 60, 0 % and a fresh step timer. Each press therefore starts a new
    /// charge, even if the previous shrink had not finished.
    /// </summary>
    void BeginTiaoxi()
    {
        Pressing = 1;

        imgBreathe.gameObject.SetActive(false);
        imgTiaoxi.gameObject.SetActive(true);
        txtTiaoxiPro.text = string.Format("{0}%",0);

        Txprogress = 0.0f;

        imgTiaoxi.rectTransform.sizeDelta = new Vector2(60, 60);

        tiaoxiTimer = 0.0f;
    }

    void EndTiaoxi()
    {
        Pressing = 2;

        // The request is sent only if the ring reached 120, which takes at least 30 steps of 0.05
        // s (about 1.5 s) of holding. The shrink animation runs either way.
        if (imgTiaoxi.rectTransform.sizeDelta.x >= 120)
        {
            OnBtnBreathe();        
        }

        CurColor = imgTiaoxi.color;

        tiaoxiTimer = 0.0f;
    }
}
