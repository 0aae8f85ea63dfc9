/*
 * Shows a victory panel after a stage, with stage type 1 handled as main and type 2 as tower in
 * the code below. SetData shows the next button only when config reports a next stage, lists every
 * reward and opens a bonus dialog for hero rewards. For tower type at a high enough TowerStage,
 * SetData starts a countdown that advances on its own. OnNextBtnClick hides the dialog named
 * "SummaryDlg" and recomputes the next stage. It then opens the stage view for main type, and for
 * any other type it runs the battle through OnBattle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DraroTia;
using Swift.Lib;
using Swift.Server;
using Swift;
using Game.Config;
using DraroTia;
using DraroTia.Business;
using DG.Tweening;
using DraroTia.Battle;
using UnityEngine.EventSystems;

/// <summary>
/// 胜利面板
/// </summary>
public class WinPanel : MonoBehaviour
{
    private GameObject bonusPrefab;
    private Transform bonusContent;

    private Button nextBtn;
    private Text txtContinue;
    /// <summary>
    /// Seconds the auto-advance countdown starts from.
    /// </summary>
    private int gotime = 5;

    private void Awake()
    {
        UICtrlPair ctrlPair = base.GetComponent<UICtrlPair>();
        txtContinue = ctrlPair.GetCtrlComponent<Text>("txtcontinue");
        bonusContent = ctrlPair.GetCtrlComponent<Transform>("BonusLst");

        nextBtn = ctrlPair.GetCtrlComponent<Button>("NextBtn");
        nextBtn.onClick.AddListener(OnNextBtnClick);
        txtContinue.text = string.Format("点击屏幕继续");
        // A background click only hides "SummaryDlg"; it does not advance.
        EventTriggerListener.Get(ctrlPair.GetCtrl("BG")).onPointerClick.AddListener(e =>
        {
            DlgMgr.Instance.HideDlg("SummaryDlg");
        });

        // Loaded once and instantiated for each reward row.
        bonusPrefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");
    }

    private int stageType;

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="bonusLst"></param>
    public void SetData(int stageType, List<Dbase> bonusLst)
    {
        // Resets the text, since a previous countdown may have rewritten it.
        txtContinue.text = string.Format("点击屏幕继续");
        this.stageType = stageType;
        //下一关
        PlayerData player = PlayerMgr.Instance.Player;
        int nextStageId = 0;
        if (stageType == 1)
        {
            // The next stage comes from the profile's current progress; a result of 0 hides the
            // next button.
            nextStageId = ConfigMgr.Instance.GetMainNextStage(player.Profile.MainStage);
        }
        else if (stageType == 2)
        {
            nextStageId = ConfigMgr.Instance.GetTowerNextStage(player.Profile.TowerStage);
        }

        nextBtn.gameObject.SetActive(nextStageId != 0);

        List<Dbase> heroBonusLst = new List<Dbase>();

        //界面掉落
        // Old reward items are cleared first so a reused panel does not stack lists.
        GameObjectUtil.ClearChildren(bonusContent);
        if (bonusLst != null)
        {
            foreach (Dbase d in bonusLst)
            {
                int type = d.QueryInt("type");
                int num = d.QueryInt("num");
                int para = d.QueryInt("para");

                GameObject goItem = GameObjectUtil.CreateItem(bonusPrefab, bonusContent);
                BonusCtrl ctrl = goItem.GetComponent<BonusCtrl>();
                ctrl.SetData(type, num, para);

                // Hero rewards still get a row in the list, and are also collected for the
                // separate dialog.
                if (type == BonusType.Hero)
                {
                    heroBonusLst.Add(d);
                }
            }
        }
        if (heroBonusLst.Count > 0)
        {
            GameObject goBonusDlg = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
            BonusDlg dlg = goBonusDlg.GetComponent<BonusDlg>();
            dlg.SetData(heroBonusLst, string.Empty);
        }

        //通天塔
        if (stageType == 2
            && PlayerMgr.Instance.Player.Profile.TowerStage >= 10030)
        {
            StartCoroutine(GoToNext(gotime));
        }
    }

    private void Update()
    {

    }

    /// <summary>
    /// 下一关
    /// </summary>
    /// <param name="stageInfo"></param>
    private void OnBattle(StageInfo stageInfo)
    {
        PlayerData player = PlayerMgr.Instance.Player;
        if (player == null)
        {
            return;
        }

        List<string> heroTokens = new List<string>();
        // The battle uses a single hero token, and each npc id is converted to a string.
        heroTokens.Add(player.HeroMgr.GetHeroToken());

        List<string> npcIds = new List<string>();
        for (int i = 0; i < stageInfo.Npcs.Count; i++)
        {
            npcIds.Add(stageInfo.Npcs[i].ToString());
        }

        // The battle runs fully before BattleDlg opens; the report data gets the stage id and type
        // added and is logged first.
        Battle battle = BattleMgr.NewBattle(PlayerMgr.Instance.Player, heroTokens, npcIds, true, true);
        battle.RunBattle();

        Dbase data = battle.report.GetData();
        data.Add("stageId", stageInfo.id);
        data.Add("stageType", stageInfo.type);
        LogHelper.Log(data.ToString());

        GameObject battleDlg = DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle);
        BattleDlg bdlg = battleDlg.GetComponent<BattleDlg>();
        bdlg.SetData(data);
    }

    private void OnNextBtnClick()
    {
        DlgMgr.Instance.HideDlg("SummaryDlg");

        PlayerData pd = PlayerMgr.Instance.Player;
        if (pd != null)
        {
            int nextStageId = 0;
            if (stageType == 1)
            {
                nextStageId = ConfigMgr.Instance.GetMainNextStage(pd.Profile.MainStage);
            }
            else if (stageType == 2)
            {
                nextStageId = ConfigMgr.Instance.GetTowerNextStage(pd.Profile.TowerStage);
            }

            // If no stage info is returned, nothing opens, although "SummaryDlg" has already been
            // hidden.
            StageInfo stageInfo = ConfigMgr.Instance.GetStageInfo(nextStageId);
            if (stageInfo != null)
            {
                if (stageType == 1)
                {
                    GameObject stageViewDlg = DlgMgr.Instance.ShowDlg("StageViewDlg", DlgGroup.Middle);
                    StageViewDlg dlg = stageViewDlg.GetComponent<StageViewDlg>();
                    dlg.SetData(stageInfo);
                }
                else
                {
                    OnBattle(stageInfo);
                }
            }
        }
    }

    /// <summary>
    /// With time 5, the text shows 5, 4, 3, 2, 1 for one second each, then the code advances; with
    /// time 0 or less, it advances at once.
    /// </summary>
    private IEnumerator GoToNext(int time)
    {
        while (time > 0)
        {
            txtContinue.text = string.Format("点击屏幕继续\n（{0}秒后进入下一关）", time.ToString());

            yield return new WaitForSeconds(1);
            time--;
        }
        OnNextBtnClick();
    }
}
