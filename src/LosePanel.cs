/*
 * Shows the defeat notice after a lost stage and offers three ways out. Three buttons jump to
 * other screens through JumpMgr. A background click closes the summary dialog. The retry button
 * closes the summary dialog and starts a new battle. Call SetData with the stage kind before retry
 * is used, because the retry reads stageType to pick which progress track to continue. OnBattle
 * runs the whole battle locally and passes the finished report to the battle dialog.
 */
using Game.Config;
using DraroTia;
using DraroTia.Battle;
using Swift;
using Swift.Lib;
using Swift.Server;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// 兵败通知界面
public class LosePanel : MonoBehaviour
{
    GameObject redP;

    /// <summary>
    /// Set by SetData: 1 selects the main track and 2 the tower track. Any other value leaves
    /// stageid at 0, and the retry starts nothing if no stage config matches that id.
    /// </summary>
    private int stageType;
    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();

        redP = pair.GetCtrl("RedP");
        redP.SetActive(false);


        pair.GetCtrlComponent<Button>("btnjumpneili").onClick.AddListener(() =>
        {
            JumpMgr.Instance.JumpTo("0&3&301");
        });

        pair.GetCtrlComponent<Button>("btnjumpxinfa").onClick.AddListener(() =>
        {
            JumpMgr.Instance.JumpTo("0&3&303");
        });

        pair.GetCtrlComponent<Button>("btnjumphero").onClick.AddListener(() =>
        {
            JumpMgr.Instance.JumpTo("0&1");
        });

        pair.GetCtrlComponent<Button>("AgainBtn").onClick.AddListener(() =>
        {
            DlgMgr.Instance.HideDlg("SummaryDlg");

            PlayerData player = PlayerMgr.Instance.Player;
            if (player != null)
            {
                int stageid = 0;
                if (stageType == 1)
                {
                    // The retry target comes from stored progress, so it is the stage that
                    // GetMainNextStage returns for Profile.MainStage, not a stage id passed in by
                    // the caller.
                    stageid = ConfigMgr.Instance.GetMainNextStage(player.Profile.MainStage);
                }
                else if(stageType == 2)
                {
                    stageid = ConfigMgr.Instance.GetTowerNextStage(player.Profile.TowerStage);
                }
                
                StageInfo stageInfo = ConfigMgr.Instance.GetStageInfo(stageid);
                if (stageInfo != null)
                {
                    OnBattle(stageInfo);
                }
            }
        });


        EventTriggerListener.Get(pair.GetCtrl("BG")).onPointerClick.AddListener((e) =>
        {
            DlgMgr.Instance.HideDlg("SummaryDlg");
        });
    }

    public void SetData(int stageType)
    {
        this.stageType = stageType;
    }

    /// <summary>
    /// 战斗
    /// </summary>
    /// <param name="stageInfo"></param>
    private void OnBattle(StageInfo stageInfo)
    {
        PlayerData player = PlayerMgr.Instance.Player;
        if (player == null)
            return;

        // The attacking side has one entry, the token from GetHeroToken. Each NPC id of the stage
        // becomes one defender string, in config order.
        List<string> atkers = new List<string>();
        atkers.Add(player.HeroMgr.GetHeroToken());

        List<string> defers = new List<string>();
        for (int i = 0; i < stageInfo.Npcs.Count; i++)
        {
            defers.Add(stageInfo.Npcs[i].ToString());
        }

        Battle battle = BattleMgr.NewBattle(PlayerMgr.Instance.Player, atkers, defers, true, true);
        battle.RunBattle();

        // The stage id and type are added to the report data so that BattleDlg receives them
        // together with the result.
        Dbase battleRet = battle.report.GetData();
        battleRet.Add("stageId", stageInfo.id);
        battleRet.Add("stageType", stageInfo.type);

        LogHelper.Log(battleRet.ToString());

        //生成战斗界面
        GameObject battleObj = DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle);
        BattleDlg battleDlg = battleObj.GetComponent<BattleDlg>();
        battleDlg.SetData(battleRet);
    }
}
