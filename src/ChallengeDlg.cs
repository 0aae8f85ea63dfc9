/*
 * Runs the main-stage challenge screen. Awake builds five stage items once and fills allStageDic,
 * mapping each stage's pre_id to its own ID. On each enable, and on every PlayerProfile sync, it
 * recomputes which stages to show, positions them, restarts the idle box timer and refreshes red
 * points. Buttons open the AFK, task, rule and stage-view dialogs or start auto battle. The sync
 * routine is keyed by the instance ID, so OnDisable removes exactly this registration.
 */
using DraroTia;
using Game.Config;
using Swift;
using Swift.Lib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeDlg : MonoBehaviour
{
    private GameObject stageItemOb;
    private Transform stageContent;
    private Button boxBtn;
    private TweenScale boxTs;
    private GameObject autoRedP;
    private GameObject batRedP;
    private CountDownCtrl cdCtrl;
    private Button btnGift;
    private Button btnRank;
    private Button btnInfo;

    private StageItemCtrl[] stageCtrls;
    /// <summary>
    /// diffX is the horizontal step per x_pos unit. diffY is the vertical step between consecutive
    /// shown slots.
    /// </summary>
    private int diffX = 125;
    private int diffY = 215;
    /// <summary>
    /// stageShowCnt sizes both arrays in Awake and the window built by GetFiveStages. With 5, half
    /// is 2.
    /// </summary>
    private int stageShowCnt = 5;
    private Dictionary<int, int> allStageDic = new Dictionary<int, int>();
    private int[] showStages;


    private void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        stageItemOb = pair.GetCtrl("StageItem");
        stageContent = pair.GetCtrlComponent<Transform>("StageLst");
        autoRedP = pair.GetCtrl("AutoRedP");
        batRedP = pair.GetCtrl("BatRedP");

        boxBtn = pair.GetCtrlComponent<Button>("BoxBtn");
        boxBtn.onClick.AddListener(() => {
            DlgMgr.Instance.ShowDlg("AFKDlg", DlgGroup.Middle);
        });

        btnGift = pair.GetCtrlComponent<Button>("btnGift");
        btnGift.onClick.AddListener(OnBtnGift);
        btnRank = pair.GetCtrlComponent<Button>("btnRank");
        btnRank.onClick.AddListener(() => 
        {
            SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("暂未开放");
        });
        btnInfo = pair.GetCtrlComponent<Button>("InfoBtn");
        btnInfo.onClick.AddListener(OnBtnInfo);

        pair.GetCtrlComponent<Button>("BattleBtn").onClick.AddListener(() =>
        {
            var playerData = PlayerMgr.Instance.Player;
            // Battle opens the stage after the player's MainStage. A null StageInfo means there is
            // none, so a tip is shown instead.
            var nextStageId = ConfigMgr.Instance.GetMainNextStage(playerData.Profile.MainStage);
            var stageInfo = ConfigMgr.Instance.GetStageInfo(nextStageId);
            if (stageInfo == null)
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("敬请期待后续章节");
            }
            else
            {
                var go = DlgMgr.Instance.ShowDlg("StageViewDlg", DlgGroup.Middle);
                StageViewDlg viewDlg = go.GetComponent<StageViewDlg>();
                viewDlg.SetData(stageInfo);
            }

            // Whichever branch ran, the first-time flag and the daily timestamp are recorded and
            // the button's red point is hidden.
            if (!RedPointHelper.Instance.CheckKnown("ChallengeKnown"))
            {
                RedPointHelper.Instance.SetKnown("ChallengeKnown");
            }
            RedPointHelper.Instance.SetTime("ChallengeDaily");
            RedPointHelper.Instance.HideRedPoint(pair.GetCtrlComponent<Transform>("BattleBtn"));
            RedPointMgr.Instance.Perform(4);
        });

        pair.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });

        pair.GetCtrlComponent<Button>("AutoBatBtn").onClick.AddListener(()=> {
            // The AutoBat flag is set only at or past AutoBatStage, the same condition
            // ShowRedPoint uses for autoRedP. Auto battle starts either way.
            if (PlayerMgr.Instance.Player.Profile.MainStage >= GlobalConst.AutoBatStage && 
                !RedPointHelper.Instance.CheckKnown("AutoBat"))
            {
                RedPointHelper.Instance.SetKnown("AutoBat");
            }
            BattleAutoMgr.Instance.Begin();
        });

        showStages = new int[stageShowCnt];
        stageCtrls = new StageItemCtrl[stageShowCnt];
        for (int i = 0; i < stageShowCnt; i++)
        {
            var goItem = GameObjectUtil.CreateItem(stageItemOb, stageContent);
            stageCtrls[i] = goItem.GetComponent<StageItemCtrl>();
        }

        // When two stages share a pre_id, the last one enumerated wins.
        var stageInfos = ConfigMgr.Instance.GetStageInfos();
        foreach (var item in stageInfos)
        {
            var info = item.Value;
            allStageDic[info.pre_id] = item.Key;
        }

        BuildBoxEffect();
        cdCtrl = gameObject.AddComponent<CountDownCtrl>();
        RedPointMgr.Instance.Register("ChallengeDlg", this.transform);
    }

    private void OnEnable()
    {
        IDirtyObject.RegisterSyncRoutine((int)ECComType.ST_ALL, GetInstanceID().ToString(), OnSyncPlayerData);
        ShowInfos();
    }

    private void OnDisable()
    {
        IDirtyObject.UnregisterSyncRoutine((int)ECComType.ST_ALL, GetInstanceID().ToString());
    }

    private void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        if (d is PlayerProfile)
        {
            ShowInfos();
        }
    }

    private void ShowInfos()
    {
        var half = stageShowCnt/ 2;
        var stageInfos = GetFiveStages();
        for (int i = 0; i < stageCtrls.Length; i++)
        {
            // stageInfos is indexed by slot, so it needs at least stageCtrls.Length entries.
            var info = stageInfos[i];
            stageCtrls[i].SetData(info);

            // x comes from the stage's own x_pos centred on 2; y is spaced by the item's index
            // around the middle one, using diffY.
            Vector3 iniPos = new Vector3((info.x_pos - 2) * diffX, (i - half) * diffY);
            // For example, x_pos 3 in slot 0 gives (125, -430, 0).
            stageCtrls[i].Trans.localPosition = iniPos;
        }

        RefreshBox();
        ShowRedPoint();
        RedPointMgr.Instance.Perform("ChallengeDlg");
    }

    private void ShowRedPoint()
    {
        var mainStage = PlayerMgr.Instance.Player.Profile.MainStage;
        autoRedP.SetActive(mainStage >= GlobalConst.AutoBatStage && !ConfigHelper.IsLastStage(mainStage) &&
                                  !RedPointHelper.Instance.CheckKnown("AutoBat"));
        batRedP.SetActive(false);
    }

    /// <summary>
    /// 构造领取动效
    /// </summary>
    private void BuildBoxEffect()
    {
        // The tween grows from 1 to 1.3 over 0.5 seconds in ping-pong style. It is added once in
        // Awake, before cdCtrl exists.
        boxTs = boxBtn.gameObject.AddComponent<TweenScale>();
        boxTs.from = Vector3.one;
        boxTs.to = new Vector3(1.3f, 1.3f, 1.3f);
        boxTs.duration = 0.5f;
        boxTs.style = UITweener.Style.PingPong;
    }


    /// <summary>
    /// 更新挂机
    /// </summary>
    private void RefreshBox()
    {
        // Stops the running countdown and rests the box at normal scale with its pulse off, before
        // a fresh one-minute countdown starts.
        cdCtrl.Stop();
        boxTs.ResetToBeginning();
        boxTs.transform.localScale = Vector3.one;
        boxTs.enabled = false;
        var playerData = PlayerMgr.Instance.Player;
        // The first callback computes idle seconds since AFKLastGetTime, capped at AfkMaxTime, and
        // enables the pulse once more than 60 have built up. The second callback restarts the
        // cycle by calling RefreshBox.
        cdCtrl.SetData(TimeUtil.GetTime() + ProjectS.Lib.TimeUtil.MINUTE_MILLISECONDS, (t) =>
        {
            long secs = (TimeUtil.GetTime() - playerData.Profile.AFKLastGetTime) / ProjectS.Lib.TimeUtil.SECOND_MILLISECONDS;
            if (secs > GlobalConst.AfkMaxTime)
            {
                secs = GlobalConst.AfkMaxTime;
            }

            if (secs > 60)
            {
                boxTs.enabled = true;
            }
        }, () =>
        {
            RefreshBox();
        });
    }


    private List<StageInfo> GetFiveStages()
    {
        List<StageInfo> retLst = new List<StageInfo>();
        int half = stageShowCnt / 2;
        int curStage = PlayerMgr.Instance.Player.Profile.MainStage;//玩家所在最新的关卡

        int idx = 0;
        int preId = curStage;
        // Walks back through pre_id up to half steps. preId ends two links behind the current
        // stage, or earlier on the first ID with no StageInfo.
        while (idx < half)
        {
            var info = ConfigMgr.Instance.GetStageInfo(preId);
            if (info == null)
            {
                break;
            }
            idx++;
            preId = info.pre_id;
        }

        int leftCnt = 0;
        int leftStage = curStage;
        // Counts the next stages that follow, stopping at half + 1. leftStage ends on the last one
        // found.
        while (leftCnt <= half)
        {
            var nextId = ConfigMgr.Instance.GetMainNextStage(leftStage);
            if (nextId == 0)
            {
                break;
            }

            leftCnt++;
            leftStage = nextId;
        }

        // With half or fewer stages ahead, the window is anchored at the end. It collects back
        // from leftStage via pre_id, then reverses. For example, with one stage after MainStage,
        // the result is three stages before MainStage, MainStage itself and that next stage.
        if (leftCnt <= half)
        {
            leftCnt = 0;
            while (leftCnt < stageShowCnt)
            {
                leftCnt++;
                var info = ConfigMgr.Instance.GetStageInfo(leftStage);
                if (info != null)
                {
                    retLst.Add(info);
                    leftStage = info.pre_id;
                }
            }
            retLst.Reverse();
        }
        else
        {
            // Otherwise the window starts at preId and walks forward through stageShowCnt
            // attempts, skipping null lookups. A preId of 0 is first replaced with
            // GetMainNextStage(0).
            idx = 0;
            if (preId == 0)
            {
                preId = ConfigMgr.Instance.GetMainNextStage(preId);
            }
            while (idx < stageShowCnt)
            {
                idx++;
                var info = ConfigMgr.Instance.GetStageInfo(preId);
                if (info != null)
                {
                    retLst.Add(info);
                }
                preId = ConfigMgr.Instance.GetMainNextStage(preId);
            }
        }
        return retLst;
    }
 
    private void OnBtnGift()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("TaskDlg", DlgGroup.Middle);
        if (go != null)
        {
            TaskDlg taskDlg = go.GetComponent<TaskDlg>();
            taskDlg.SetData();
        }
    }

    private void OnBtnInfo()
    {
        GameObject go = DlgMgr.Instance.ShowDlg("RuleDlg", DlgGroup.Middle);
        RuleDlg dlgRule = go.GetComponent<RuleDlg>();
        dlgRule.SetData(11);
    }
}
