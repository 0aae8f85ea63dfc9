/*
 * Hub of buttons for upgrade, market, bar, skill and a research survey. SetData sets the three
 * stage-gated red points from the main stage and their known keys, sets the skill red point from
 * the skill list, and shows or hides the research button. RefreshData updates only the skill
 * point. The gated buttons follow the same order: check the unlock stage, open the dialog, then on
 * first use set the known key, hide the point and raise "RedPointRead". The research button opens
 * a web page and reports to the server.
 */
using UnityEngine;
using DraroTia;
using Swift.Lib;
using Game.Config;
using Swift.Server;
using UnityEngine.UI;

public class DlgMenpai : MonoBehaviour
{
    public Button btnUpgrade;
    public Button btnMarket;
    public Button btnBar;
    public Button btnHorse;
    public Button btnSkill;
    public Button btnJoinResearch;
    private GameObject goWineRedPoint;
    private GameObject goMarketRedPoint;
    private GameObject goSkillRedPoint;
    private GameObject goUpgradeRedPoint;

    void Awake()
    {
        btnUpgrade.onClick.AddListener(btnUpgrade_OnClick);
        btnMarket.onClick.AddListener(btnMarket_OnClick);
        btnBar.onClick.AddListener(btnBar_OnClick);
        btnHorse.onClick.AddListener(btnHorse_OnClick);
        btnSkill.onClick.AddListener(btnSkill_OnClick);
        btnJoinResearch.onClick.AddListener(btnJoinReseach_OnClick);

        goWineRedPoint = btnBar.transform.Find("redpoint").gameObject;
        goMarketRedPoint = btnMarket.transform.Find("redpoint").gameObject;
        goSkillRedPoint = btnSkill.transform.Find("redpoint").gameObject;
        goUpgradeRedPoint = btnUpgrade.transform.Find("redpoint").gameObject;
    }

    void OnDestroy()
    {
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData()
    {
        DealRedPoint(PlayerMgr.Instance.Player.Profile.MainStage);
        DealTempRedPoint();
        DealResearchEnable();
    }

    public void RefreshData()
    {
        DealTempRedPoint();
    }

    /// <summary>
    /// The skill point is not touched here; DealTempRedPoint sets it from the skill flags instead.
    /// </summary>
    private void DealRedPoint(int stageid)
    {
        goWineRedPoint.SetActive(false);
        goMarketRedPoint.SetActive(false);
        goUpgradeRedPoint.SetActive(false);
        if (!RedPointHelper.Instance.CheckKnown("wineKnown") &&
            stageid >= GlobalConst.WineShopUnlock)
        {
            goWineRedPoint.SetActive(true);
        }
        if (!RedPointHelper.Instance.CheckKnown("marketKnown") &&
            stageid >= GlobalConst.MarketUnlock)
        {
            goMarketRedPoint.SetActive(true);
        }
        if (!RedPointHelper.Instance.CheckKnown("upgradeKnown") &&
            stageid >= GlobalConst.UpgradeUnlock)
        {
            goUpgradeRedPoint.SetActive(true);
        }
        
    }

    /// <summary>
    /// The point shows if any skill has both priv and IsCheck false. The first such skill ends the
    /// scan, and it is hidden when none match.
    /// </summary>
    private void DealTempRedPoint()
    {
        foreach (Skill skill in PlayerMgr.Instance.Player.SkillMgr.Values)
        {
            if (skill.priv == false && skill.IsCheck == false)
            {
                goSkillRedPoint.gameObject.SetActive(true);
                return;
            }
        }
        goSkillRedPoint.gameObject.SetActive(false);
    }

    /// <summary>
    /// The research button is visible only from ResearchUnlock onward; DoneResearch reapplies this
    /// same stage check.
    /// </summary>
    private void DealResearchEnable()
    {
        if (PlayerMgr.Instance.Player.Profile.MainStage >= GlobalConst.ResearchUnlock)
        {
            btnJoinResearch.gameObject.SetActive(true);
        }
        else
        {
            btnJoinResearch.gameObject.SetActive(false);
        }
    }

    private void btnUpgrade_OnClick()
    {
        if (PlayerMgr.Instance.Player.Profile.MainStage < GlobalConst.UpgradeUnlock)
        {
            MsgBoxMgr.Instance.ShowTipMessage(string.Format("完成{0}可解锁【进阶】",
                ConfigHelper.GetLevelName(GlobalConst.UpgradeUnlock)));
            return;
        }
        DlgMgr.Instance.ShowDlg("HeroRankUpDlg", DlgGroup.Middle, null);
        if (RedPointHelper.Instance.CheckKnown("upgradeKnown"))
        {
            return;
        }
        RedPointHelper.Instance.SetKnown("upgradeKnown");
        goUpgradeRedPoint.SetActive(false);
        EventSystemManager.Instance.Execute("RedPointRead", null);
    }

    private void btnMarket_OnClick()
    {
        if (PlayerMgr.Instance.Player.Profile.MainStage < GlobalConst.MarketUnlock)
        {
            MsgBoxMgr.Instance.ShowTipMessage(string.Format("完成{0}可解锁【集市】",
                ConfigHelper.GetLevelName(GlobalConst.MarketUnlock)));
            return;
        }
        DlgMgr.Instance.ShowDlg("ShopDlg", DlgGroup.Middle, null);

        if (RedPointHelper.Instance.CheckKnown("marketKnown"))
        {
            return;
        }
        RedPointHelper.Instance.SetKnown("marketKnown");
        goMarketRedPoint.SetActive(false);
        EventSystemManager.Instance.Execute("RedPointRead", null);
    }

    private void btnBar_OnClick()
    {        
        if (PlayerMgr.Instance.Player.Profile.MainStage < GlobalConst.WineShopUnlock)
        {
            MsgBoxMgr.Instance.ShowTipMessage(string.Format("完成{0}可解锁【酒馆】",
                ConfigHelper.GetLevelName(GlobalConst.WineShopUnlock)));
            return;
        }
        DlgMgr.Instance.ShowDlg("LotteryDlg", DlgGroup.Middle, null);
        
        if (RedPointHelper.Instance.CheckKnown("wineKnown"))
        {
            return;
        }
        RedPointHelper.Instance.SetKnown("wineKnown");
        goWineRedPoint.SetActive(false);
        EventSystemManager.Instance.Execute("RedPointRead", null);
    }

    private void btnHorse_OnClick()
    {

    }
    /// <summary>
    /// The point is hidden at once without checking the skills; the next SetData or RefreshData
    /// recomputes it. SetData on the opened list runs only when it carries a SkillListDlg.
    /// </summary>
    private void btnSkill_OnClick()
    {        
        goSkillRedPoint.SetActive(false);
        GameObject go = DlgMgr.Instance.ShowDlg("SkillListDlg", DlgGroup.Middle,null);
        SkillListDlg dlg = go.GetComponent<SkillListDlg>();
        if (dlg != null)
        {
            dlg.SetData();
        }
    }

    /// <summary>
    /// The page is opened and request 9001 is sent right away, with no payload; the reply does not
    /// wait on anything done in the page.
    /// </summary>
    private void btnJoinReseach_OnClick()
    {
        Application.OpenURL("https://www.wjx.cn/jq/YOUR_SURVEY_ID.aspx");
        GameSession.Instance.SendAsyn(9001, null, DoneResearch);
    }

    /// <summary>
    /// Checks the reply with IsSuccess, and on failure shows the server's description as a tip.
    /// </summary>
    private void DoneResearch(Dbase args)
    {
        if (RpcResponseUtil.IsSuccess(args))
        {
            DealResearchEnable();
        }
        else
        {
            MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(args));
        }
    }
}
