/*
 * Renders one tower floor. SetData marks it passed, locked or current against the player's next
 * tower stage and lists the floor's NPCs only when it is current. It also rebuilds the bonus list
 * that the bonus button shows. The battle button runs a battle between the player's hero and the
 * floor's NPC ids, then opens the battle dialog with the report plus the stage id and type. Both
 * buttons do nothing until SetData supplies a stage.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Game.Config;
using DraroTia;
using DG.Tweening;
using DraroTia.Battle;
using Swift.Lib;

public class TowerItemCtrl : MonoBehaviour {

    private Transform trans;
    private GameObject passOb;
    private GameObject lockOb;
    private GameObject fightOb;
    private GameObject BattleBtnOb;
    private Text stageTxt;

    private GameObject npcPrefab;
    private Transform npcContent;


    private StageInfo stageInfo;

    /// <summary>
    /// Reused across SetData calls, so it is cleared before each rebuild from stageInfo.bonusDic.
    /// </summary>
    private List<Dbase> bonusLst = new List<Dbase>();

    void Awake()
    {
        trans = GetComponent<Transform>();

        UICtrlPair uiPair = GetComponent<UICtrlPair>();

        passOb  = uiPair.GetCtrl("Pass");
        lockOb  = uiPair.GetCtrl("Lock");
        fightOb = uiPair.GetCtrl("Fight");
        BattleBtnOb = uiPair.GetCtrl("BattleBtn");


        stageTxt = uiPair.GetCtrlComponent<Text>("StageTxt");
        

        npcContent = uiPair.GetCtrlComponent<Transform>("NpcLst");

        Button bonusBtn = uiPair.GetCtrlComponent<Button>("BonusBtn");
        bonusBtn.onClick.AddListener(() => { 
            if(stageInfo != null){
                GameObject go = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
                BonusDlg dlg = go.GetComponent<BonusDlg>();
                dlg.SetData(bonusLst, string.Empty);
            }

        });

        Button battleBtn = uiPair.GetCtrlComponent<Button>("BattleBtn");
        battleBtn.onClick.AddListener(OnBattle);


        npcPrefab = ABResMgr.LoadMainAsset<GameObject>("HeroItem");
    }

    public Transform Trans
    {
        get
        {
            return this.trans;
        }
    }

    public void SetData(StageInfo stageInfo)
    {
        this.stageInfo = stageInfo;

        if (stageInfo == null)
        {
            return;
        }

        PlayerData player = PlayerMgr.Instance.Player;
        int curStage = ConfigMgr.Instance.GetTowerNextStage(player.Profile.TowerStage);

        passOb.SetActive(stageInfo.id < curStage);
        lockOb.SetActive(stageInfo.id > curStage);
        fightOb.SetActive(stageInfo.id == curStage);


        // With TowerStage 0, the battle button gets its scale tween and a red point; any other
        // value turns both off.
        if (player.Profile.TowerStage == 0)
        {
            BattleBtnOb.GetComponent<TweenScale>().enabled = true;
            RedPointHelper.Instance.ShowRedPoint(BattleBtnOb.transform);
        }
        else { 
            BattleBtnOb.GetComponent<TweenScale>().enabled = false;
            RedPointHelper.Instance.HideRedPoint(BattleBtnOb.transform);
        }



        stageTxt.text = stageInfo.process_desc;

        GameObjectUtil.ClearChildren(npcContent);
        // NPC items are created only on the current floor; every other floor keeps an empty list
        // after the clear.
        if (stageInfo.id == curStage)
        {
            for (int i = 0; i < stageInfo.Npcs.Count; i++)
            {
                GameObject go = GameObjectUtil.CreateItem(npcPrefab, npcContent);
                HeroItemCtrl ctrl = go.GetComponent<HeroItemCtrl>();
                ctrl.SetNpc_Tmp(stageInfo.Npcs[i], null);
            }

        }

        bonusLst.Clear();
        // Each key is passed as BuildBonus's reward type, and each int[] supplies the count at
        // index 0 and the result id at index 1. Example: key 2 with entry [5, 100] yields
        // BuildBonus(2, 5, 100).
        foreach (KeyValuePair<int, List<int[]>> kp in stageInfo.bonusDic)
        { 
            for(int i = 0 ; i < kp.Value.Count ; i++){
                bonusLst.Add( BonusUtil.BuildBonus(kp.Key, kp.Value[i][0], kp.Value[i][1]));
            }
        }
        
       
    }

    private void OnBattle() {
        PlayerData player = PlayerMgr.Instance.Player;
        if (player == null || stageInfo == null)
        {
            return;
        }

        // Once statistic "103" reaches 50, the battle is refused and a tip is shown instead.
        if (PlayerMgr.Instance.Player.GrowProfile.GetStatisticData("103") >= 50)
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("差不多可以了，年轻人要讲武德！\n（每日最多通关50层，早上8点重置）");
            return;
        }

        List<string> leftHeroToken = new List<string>();
        leftHeroToken.Add(player.HeroMgr.GetHeroToken());


        List<string> rightHeroToken = new List<string>();

        for (int i = 0; i < stageInfo.Npcs.Count; i++)
        {
            // The NPC ids go in as strings, beside the left side's single hero token.
            rightHeroToken.Add(stageInfo.Npcs[i].ToString());
        }

        Battle battle = BattleMgr.NewBattle(PlayerMgr.Instance.Player, leftHeroToken, rightHeroToken, true, true);
        battle.RunBattle();

        Dbase report = battle.report.GetData();
        // Stage id and type are added so the battle dialog receives them together with the report.
        report.Add("stageId", stageInfo.id);
        report.Add("stageType", stageInfo.type);

        LogHelper.Log(report.ToString());


        GameObject go = DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle);
        BattleDlg dlg = go.GetComponent<BattleDlg>();
        dlg.SetData(report);
    }
}
