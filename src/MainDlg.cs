/*
 * Runs the main screen: a top bar of player stats and a row of tab buttons, each of which opens
 * one dialog in the bottom group. Awake looks up the controls and wires the buttons and jump
 * targets. It also subscribes to profile field changes, a player-data sync routine and two top-bar
 * events. OnDestroy removes the profile, sync and top-bar subscriptions using the same keys and
 * stored delegates. Start then registers function gating, fills the stats and opens the practice
 * tab as the default. It also asks the server for growth tips and shows any first-time guide.
 * After that, the stat texts stay current through the change callbacks instead of polling.
 */
using Game;
using DraroTia;
using Newtonsoft.Json;
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 主界面
/// </summary>
public class MainDlg : MonoBehaviour
{
    private Text txtAge;
    private Text txtLevel;
    private Text txtMoney;
    private Text txtGem;
    private Text txtScore;
    private Text txtQQ;
    private Button btnHero;
    private Button btnHome;
    private Button btnPractice; // 闭关
    private Button btnFight; // 比试
    private Button btnBag;
    private Button btnChat;
    private GameObject goTopBar;
    /// <summary>
    /// Kept so that OnDestroy can hand RemoveListener the exact delegate instances that were added
    /// in Awake.
    /// </summary>
    private EventSystemManager.EventListener onShowTopBar;
    private EventSystemManager.EventListener onHideTopBar;

    private void Awake()
    {
        // Every control is fetched by name from the UICtrlPair on this same GameObject.
        var comTemp = GetComponent<UICtrlPair>();
        txtAge = comTemp.GetCtrlComponent<Text>("txtAge");
        txtLevel = comTemp.GetCtrlComponent<Text>("txtLevel");
        txtMoney = comTemp.GetCtrlComponent<Text>("txtMoney");
        txtGem = comTemp.GetCtrlComponent<Text>("txtGem");
        txtScore = comTemp.GetCtrlComponent<Text>("txtScore");
        txtQQ = comTemp.GetCtrlComponent<Text>("txtQQ");
        goTopBar = comTemp.GetCtrl("topbar");
        btnHero = comTemp.GetCtrlComponent<Button>("btnHero");
        btnHome = comTemp.GetCtrlComponent<Button>("btnHome");
        btnPractice = comTemp.GetCtrlComponent<Button>("btnPractice");
        btnFight = comTemp.GetCtrlComponent<Button>("btnFight");
        btnBag = comTemp.GetCtrlComponent<Button>("btnBag");
        btnChat = comTemp.GetCtrlComponent<Button>("btnChat");
        btnHero.onClick.AddListener(OnHeroBtn);
        btnHome.onClick.AddListener(OnHomeBtn);
        btnPractice.onClick.AddListener(OnPracticeBtn);
        btnFight.onClick.AddListener(OnFightBtn);
        btnBag.onClick.AddListener(OnBagBtn);
        btnChat.onClick.AddListener(OnChatBtn);
        // Lets JumpMgr open the hero, shop, practice, PK and pack tabs through the same handlers
        // the buttons use, so a jump also moves the tab highlight.
        JumpRegister();

        // Each profile field name is paired with a handler that refreshes only the text it
        // affects. OnDestroy removes the same name and handler pairs.
        PlayerMgr.Instance.Player.Profile.AddListener("gem", OnGemChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("money", OnMoneyChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("age", OnAgeChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("nlexp", OnExpChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("task", OnTaskChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("mstage", OnMainStageChanged);
        PlayerMgr.Instance.Player.Profile.AddListener("score", OnForceScoreChanged);

        EventTriggerListener.Get(txtQQ.gameObject).onPointerClick.AddListener(OnQQBtn);
        EventTriggerListener.Get(txtAge.gameObject).onPointerClick.AddListener(OnAgeClick);

        // The instance id string is the key both here and in UnregisterSyncRoutine, so each
        // MainDlg instance keeps its own registration.
        IDirtyObject.RegisterSyncRoutine((int)ECComType.ST_ALL, GetInstanceID().ToString(), OnSyncPlayerData);

        EventSystemManager.Instance.AddListener("ShowMainTopBar", onShowTopBar = (Dbase d) =>
        {
            // A separate Canvas with overrideSorting and order 11 lifts the top bar above UI at
            // lower sorting orders. The GraphicRaycaster lets the nested canvas still take clicks.
            // Both are added only when missing, so repeated show events do not stack components.
            Canvas canvas = goTopBar.GetComponent<Canvas>();
            if (canvas == null)
                canvas = goTopBar.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 11;

            GraphicRaycaster gc = goTopBar.GetComponent<GraphicRaycaster>();
            if (gc == null)
                gc = goTopBar.AddComponent<GraphicRaycaster>();
        });
        EventSystemManager.Instance.AddListener("HideMainTopBar", onHideTopBar = (Dbase d) =>
        {
            // Undoes the show handler. The raycaster is removed before the canvas because
            // GraphicRaycaster requires a Canvas on the same object.
            GraphicRaycaster gc = goTopBar.GetComponent<GraphicRaycaster>();
            if (gc != null)
                DestroyObject(gc);
            Canvas canvas = goTopBar.GetComponent<Canvas>();
            if (canvas != null)
                DestroyObject(canvas);
        });

        // The key "MainDlg" is the one Start later passes to Perform.
        RedPointMgr.Instance.Register("MainDlg", transform);
    }

    private void OnDestroy()
    {
        PlayerMgr.Instance.Player.Profile.RemoveListener("gem", OnGemChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("money", OnMoneyChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("age", OnAgeChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("nlexp", OnExpChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("task", OnTaskChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("mstage", OnMainStageChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("score", OnForceScoreChanged);

        IDirtyObject.UnregisterSyncRoutine((int)ECComType.ST_ALL, GetInstanceID().ToString());
        EventSystemManager.Instance.RemoveListener("ShowMainTopBar", onShowTopBar);
        EventSystemManager.Instance.RemoveListener("HideMainTopBar", onHideTopBar);
    }

    void Start()
    {
        SetFuncActive();

        ShowInfo();
        // Opens practice as the first tab, which also sets the button highlight through
        // UpdateState.
        OnPracticeBtn();

        OnTaskChanged(0, 0);
        DealRedPoint_Hero();
        DealRedPoint_JS();

        ChatMgr.Instance.GetOldMsg();

        RedPointMgr.Instance.Perform("MainDlg");

        // Only sends a request; any tip dialog appears later, when the reply arrives.
        ShowGrowTip();

        ActivateGuide();
    }




    private void ShowInfo()
    {
        txtGem.text = PlayerMgr.Instance.Player.Profile.Gem.ToString();
        txtMoney.text = PlayerMgr.Instance.Player.Profile.Money.ToString();
        txtScore.text = PlayerMgr.Instance.Player.Profile.ForceScore.ToString();
        int age = PlayerMgr.Instance.Player.Profile.Age;
        // For age 20 the text is the configured title for 20, a space, then "20岁". OnAgeChanged
        // builds the same format.
        txtAge.text = string.Format("{0} {1}岁", Game.Config.ConfigHelper.GetTitleOfAge(age), age);
        ShowNeili();
    }

    private void SetFuncActive()
    {
        // Each tab button's GameObject is handed to FuncActivateMgr with its function id. The
        // practice button is the only tab not registered.
        FuncActivateMgr.Instance.RegisterFunc(btnFight.gameObject, (int)FuncActivateMgr.Func.Sports);
        FuncActivateMgr.Instance.RegisterFunc(btnBag.gameObject, (int)FuncActivateMgr.Func.Backpack);
        FuncActivateMgr.Instance.RegisterFunc(btnHome.gameObject, (int)FuncActivateMgr.Func.Market);
        FuncActivateMgr.Instance.RegisterFunc(btnHero.gameObject, (int)FuncActivateMgr.Func.Hero);
        FuncActivateMgr.Instance.RegisterFunc(btnChat.gameObject, (int)FuncActivateMgr.Func.Chat);
    }

    private void JumpRegister()
    {
        JumpMgr.Instance.Register(eJumpTab.Hero, OnHeroBtn);
        JumpMgr.Instance.Register(eJumpTab.Shop, OnHomeBtn);
        JumpMgr.Instance.Register(eJumpTab.Train, OnPracticeBtn);
        JumpMgr.Instance.Register(eJumpTab.PK, OnFightBtn);
        JumpMgr.Instance.Register(eJumpTab.Pack, OnBagBtn);
    }

    private void ShowNeili()
    {
        int cur_id = PlayerMgr.Instance.Player.Profile.NeiliID;

        // Neili ids below 2 hide the whole level row (the text's parent) and skip the config
        // lookup. From 2 upward the row is shown and filled.
        if (cur_id < 2)
        {
            txtLevel.transform.parent.gameObject.SetActive(false);
            return;
        }
        else
        {
            txtLevel.transform.parent.gameObject.SetActive(true);
        }

        var neili_info = Game.Config.ConfigMgr.Instance.GetNeiliInfo(cur_id);
        float exp_progress = Game.Config.ConfigHelper.GetNeiliExpProgress(cur_id, PlayerMgr.Instance.Player.Profile.NeiliExp);
        // Scaled to a percentage printed with one decimal, so a progress of 0.456 shows as 45.6%.
        exp_progress = exp_progress * 100;
        // A sub-level name of "0" means the level name alone precedes the percentage. Any other
        // sub-level name is placed between them.
        if (neili_info.sub_level_name.Equals("0"))
            txtLevel.text = string.Format("{0}{1:F1}%", neili_info.level_name, exp_progress);
        else
            txtLevel.text = string.Format("{0}{1}{2:F1}%", neili_info.level_name, neili_info.sub_level_name, exp_progress);
    }

    private void OnHeroBtn()
    {
        // Every tab handler calls UpdateState first, so the highlight follows the tab even when
        // the dialog component lookup finds nothing.
        UpdateState(btnHero);
        GameObject dlgObj = DlgMgr.Instance.ShowDlg("Hero/DlgHeroInfo", DlgGroup.Bottom);
        var dlg = dlgObj.GetComponent<DlgHeroInfo>();
        if (dlg != null)
        {
            dlg.SetData(PlayerMgr.Instance.Player.HeroMgr.GetHeroToken(), true, true);
        }

        //红点 调到按钮点击事件里
        RedPointHelper.Instance.SetKnown("HeroKnown");
        RedPointMgr.Instance.Perform(eRedPoint.Jump_Hero);
    }

    private void OnHomeBtn()
    {
        UpdateState(btnHome);
        DlgMgr.Instance.ShowDlg("ShopDlg", DlgGroup.Bottom);

        // The shop red-point bookkeeping runs only while the shop button itself is active. A jump
        // to the shop while that button is hidden opens the dialog but leaves those marks
        // untouched.
        if (btnHome.gameObject.activeSelf)
        {
            //红点  调到按钮点击事件里
            RedPointHelper.Instance.SetKnown("marketKnown");
            RedPointHelper.Instance.SetTime("marketdaily");
            RedPointMgr.Instance.Perform(eRedPoint.Jump_Shop);
            RedPointMgr.Instance.Perform("ShopDlg");
        }
    }

    private void OnPracticeBtn()
    {
        UpdateState(btnPractice);
        GameObject dlgObj = DlgMgr.Instance.ShowDlg("DlgPractice", DlgGroup.Bottom);
        var dlg = dlgObj.GetComponent<DlgPractice>();
        if (dlg != null)
        {
            dlg.SetData();
        }
    }

    private void OnFightBtn()
    {
        UpdateState(btnFight);
        GameObject dlgObj = DlgMgr.Instance.ShowDlg("DlgBishi", DlgGroup.Bottom);
        var dlg = dlgObj.GetComponent<DlgBishi>();
        if (dlg != null)
        {
            dlg.SetData();
        }
    }


    private void OnBagBtn()
    {
        UpdateState(btnBag);
        GameObject dlgObj = DlgMgr.Instance.ShowDlg("PackDlg", DlgGroup.Bottom);
        var dlg = dlgObj.GetComponent<PackDlg>();
        if (dlg != null)
        {
            dlg.SetData();
        }
        // The bag's red point is cleared directly on the button whenever the bag opens.
        RedPointHelper.Instance.HideRedPoint(btnBag.transform);
    }

    private void OnChatBtn()
    {
        UpdateState(btnChat);
        GameObject dlgObj = DlgMgr.Instance.ShowDlg("ChatDlg", DlgGroup.Bottom);
        var dlg = dlgObj.GetComponent<ChatBigDlg>();
        if (dlg != null)
        {
            dlg.ShowData();
        }
    }

    void HideAll()
    {
    }

    /// <summary>
    /// Exactly one of the six tab buttons ends up selected and the other five unselected. A button
    /// outside the six leaves all of them unselected.
    /// </summary>
    private void UpdateState(Button btn)
    {
        HideAll();
        SetBtnSelected(btnHero, btn == btnHero);
        SetBtnSelected(btnHome, btn == btnHome);
        SetBtnSelected(btnPractice, btn == btnPractice);
        SetBtnSelected(btnFight, btn == btnFight);
        SetBtnSelected(btnBag, btn == btnBag);
        SetBtnSelected(btnChat, btn == btnChat);
    }

    private void SetBtnSelected(Button btn, bool selected)
    {
        // Each tab button needs children named Selected and NotSelected; exactly one of that pair
        // is left active.
        GameObject sel = btn.transform.Find("Selected").gameObject;
        GameObject not_sel = btn.transform.Find("NotSelected").gameObject;
        sel.SetActive(selected);
        not_sel.SetActive(!selected);
    }

    private void OnCdKeyBtn()
    {
        // Prompts for a key and sends it as "key" in a CdKey request. Any failure shows the
        // server's description as a tip. The reward dialog opens only for a non-empty bonusLst.
        SingleInstance<MsgBoxMgr>.Instance.ShowInputMessage("密令", (string key) =>
        {
            var param = new Swift.Lib.Dbase();
            param.Add("key", key);
            GameSession.Instance.SendAsyn((ushort)CMD.CdKey, param, (Dbase res) =>
            {
                if (!RpcResponseUtil.IsSuccessAll(res))
                {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                    return;
                }
                var bonusLst = res.QueryList<Dbase>("bonusLst");
                if (bonusLst != null && bonusLst.Count > 0)
                {
                    GameObject dlgObj = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
                    var dlg = dlgObj.GetComponent<BonusDlg>();
                    dlg.SetData(bonusLst, string.Empty);
                }
            });
        });
    }

    private void OnPawnshopBtn()
    {
    }

    private void OnTaskBtn()
    {
    }

    private void OnProductBtn()
    {
        DlgMgr.Instance.ShowDlg("AFKDlg", DlgGroup.Middle);
    }

    private void OnPlusBtn()
    {
        GameSession.Instance.SendAsyn((ushort)CMD.GetPlus);
    }

    private void OnQQBtn(PointerEventData data)
    {
        string url = "https://jq.qq.com/?_wv=1027&k=GROUP_KEY";
        Application.OpenURL(url);
    }

    private void OnTestBtn()
    {
        var ruleObj = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
        var rule = ruleObj.GetComponent<RuleDlg>();
        rule.SetData(9);
    }

    private void OnSignBtn()
    {
        var dialog = DlgMgr.Instance.ShowDlg("SignDlg", DlgGroup.Middle);
        var sign = dialog.GetComponent<SignDlg>();
        sign.SetData();
    }

    private void OnMailBtn()
    {

    }

    private void OnFriendBtn()
    {
    }



    private void OnAgeClick(PointerEventData data)
    {
        //疲劳度上限
        int age = PlayerMgr.Instance.Player.Profile.Age;
        // The title follows the current age, but the body text below is the same for every age.
        var title = Game.Config.ConfigHelper.GetTitleOfAge(age);
        // The columns are aligned by hand with spaces, so any edit must keep the spacing to stay
        // lined up in the tip.
        string tip = "  年龄阶段      疲劳度上限\n  婴儿→孩提           50\n  垂髫→黄口          100\n  总角→舞象          150\n       弱冠               200\n       而立               250\n       不惑               300\n      知天命             250\n       花甲               200\n       古稀               200\n       耄耋               150\n       鲐背               150\n       期颐               150\n       人瑞               150\n       宗祖               150";

        var dlgObj = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
        var dlg = dlgObj.GetComponent<TipDlg>();
        dlg.SetData(title, tip, txtAge.transform);
    }

    private void ShowGrowTip()
    {
        // Sends GrowQuery with no parameters. A null or empty reply returns quietly, a failed
        // reply shows its description, and only a successful one opens the tip dialog with the
        // whole reply.
        GameSession.Instance.SendAsyn((ushort)CMD.GrowQuery, null, (Dbase res) =>
        {
            if (res == null || res.Count == 0)
            {
                return;
            }

            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }

            var dlgObj = DlgMgr.Instance.ShowDlg("GrowTipDlg", DlgGroup.Middle);
            var component = dlgObj.GetComponent<GrowTipDlg>();
            component.SetData(res);
        });
    }

    private void ActivateGuide()
    {
        // Guide 1 is for age 0 and guide 2 for age 10. Each one is marked known right after it
        // opens, so it shows once, and at most one guide opens per call.
        if (PlayerMgr.Instance.Player.Profile.Age == 0 && !RedPointHelper.Instance.CheckKnown("guide1"))
        {
            GameObject dlgObj = DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle);
            var dlg = dlgObj.GetComponent<GuideDlg>();
            dlg.SetData(1);
            RedPointHelper.Instance.SetKnown("guide1");
            return;
        }

        if (PlayerMgr.Instance.Player.Profile.Age == 10 && !RedPointHelper.Instance.CheckKnown("guide2"))
        {
            GameObject dlgObj = DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle);
            var dlg = dlgObj.GetComponent<GuideDlg>();
            dlg.SetData(2);
            RedPointHelper.Instance.SetKnown("guide2");
            return;
        }
    }

    private void DealRedPoint_Hero()
    {
    }

    private void DealRedPoint_JS()
    {

    }
    private void DealRedPoint(int stageid)
    {

    }



    private void OnGemChanged(object oldval, object newval)
    {
        // The new value is unboxed straight to int, so these profile fields have to arrive as
        // boxed ints or the cast throws.
        txtGem.text = ((int)newval).ToString();
    }
    private void OnMoneyChanged(object oldval, object newval)
    {
        txtMoney.text = ((int)newval).ToString();
    }
    private void OnAgeChanged(object oldval, object newval)
    {
        int age = (int)newval;
        txtAge.text = string.Format("{0} {1}岁", Game.Config.ConfigHelper.GetTitleOfAge(age), age);
        // Rechecks the guides so that reaching age 10 during play opens the second one.
        ActivateGuide();
    }
    private void OnExpChanged(object oldval, object newval)
    {
        // Redraws the whole neili line from the profile instead of using newval.
        ShowNeili();
    }
    private void OnTaskChanged(object oldval, object newval)
    {

    }
    private void OnMainStageChanged(object oldval, object newval)
    {
        DealRedPoint((int)newval);
    }

    private void OnForceScoreChanged(object oldval, object newval)
    {
        // Reads ForceScore from the profile rather than casting newval.
        txtScore.text = PlayerMgr.Instance.Player.Profile.ForceScore.ToString();
    }
    // 玩家的数据发生变化
    private void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        // activeSelf looks only at this object, so updates still run when just a parent is
        // inactive.
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (d == null)
            return;

        try
        {
            //物品的计数发生变化
            if (d is Stuff)
            {
                // Item changes are ignored while the pack dialog exists and is active.
                GameObject dlgBag = DlgMgr.Instance.FindDlg("PackDlg");
                if (dlgBag != null && dlgBag.activeSelf)
                    return;
                // The current Stuff is fetched again by its index. Only equipment items go on to
                // the hero red-point step.
                Stuff stuff = PlayerMgr.Instance.Player.StuffMgr.Query(((DataObject)d).Index);
                if (stuff == null)
                    return;
                if (stuff.stInfo.type == Game.Config.ItemTypeDefine.Equip)
                {
                    DealRedPoint_Hero();
                }
            }
            else if (d is Skill && dirtyFields.ContainsKey("token"))
            {
                // Skill updates count only when the token field changed and the skill is not priv.
                // IsCheck is cleared before the hero red-point step.
                Skill skill = (Skill)d;
                if (skill.priv)
                    return;
                skill.IsCheck = false;
                DealRedPoint_Hero();
            }
        }
        catch (Exception ex)
        {
            // Any exception is caught here and logged with its message only, without the stack
            // trace.
            LogHelper.LogError(ex.Message);
        }
    }
}
