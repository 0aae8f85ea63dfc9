/*
 * Trial challenge screen. It shows the stage after Profile.Trial together with its rewards and
 * requirements, and it submits the skills picked in a TrialSkillPanel. Awake wires the controls
 * and listeners, and OnEnable calls ShowInfo. ShowInfo rebuilds the reward and category rows and
 * then calls RefreshState, which checks the picked skills against the stage, ticks each
 * requirement that is met, and enables the confirm button only on a pass. Each skill change runs
 * RefreshState again. Confirming sends request 3503 and, on success, shows any bonuses, calls
 * skillPanel.SetData() and reloads the stage. Daily attempts come from statistic "31", capped at
 * 5.
 */
using DraroTia;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TrialDlg : MonoBehaviour
{
    Text titleTxt;
    Text descTxt;

    GameObject bonusPrefab;
    private Transform bonusContent;

    private TrialSkillPanel skillPanel;

    Text qualityTxt;
    Image quality;

    GameObject probOb2;
    GameObject probOb3;
    Text probTxt2;
    Text probTxt3;

    Image qualityCheck;
    Image probCheck2;
    Image probCheck3;

    GameObject categoryPrefab;
    private Transform categoryContent;

    Button confirmBtn;
    GameObject completeOb;

    private Button btnGift;
    private Button btnInfo;
    Text txtTimes;//副本挑战剩余次数

    /// <summary>
    /// Config of the stage being shown. It is null once no config exists for the next stage, which
    /// is also when the completion object appears.
    /// </summary>
    private Game.Config.TrialInfo info;
    /// <summary>
    /// Maps a category row's index to its check image. It is rebuilt with the rows in ShowInfo and
    /// read in the same order as info.Categories in RefreshState.
    /// </summary>
    private Dictionary<int, Image> catCheckDic = new Dictionary<int, Image>();
    void Awake()
    {
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        titleTxt = ctrlPair.GetCtrlComponent<Text>("TitleTxt");
        descTxt = ctrlPair.GetCtrlComponent<Text>("descTxt");
        bonusContent = ctrlPair.GetCtrlComponent<Transform>("BonusLst");
        // The reward item prefab comes from an asset bundle, while the category item template is a
        // control inside this dialog.
        bonusPrefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");
        skillPanel = ctrlPair.GetCtrlComponent<TrialSkillPanel>("Skill");
        quality = ctrlPair.GetCtrlComponent<Image>("Quality");
        qualityTxt = ctrlPair.GetCtrlComponent<Text>("QualityTxt");
        qualityCheck = ctrlPair.GetCtrlComponent<Image>("QualityCheck");
        probCheck2 = ctrlPair.GetCtrlComponent<Image>("ProbCheck2");
        probCheck3 = ctrlPair.GetCtrlComponent<Image>("ProbCheck3");


        probOb2 = ctrlPair.GetCtrl("Prob2");
        probOb3 = ctrlPair.GetCtrl("Prob3");

        probTxt2 = ctrlPair.GetCtrlComponent<Text>("ProbTxt2");
        probTxt3 = ctrlPair.GetCtrlComponent<Text>("ProbTxt3");

        categoryPrefab = ctrlPair.GetCtrl("CategoryItem");
        categoryContent = ctrlPair.GetCtrlComponent<Transform>("CategoryLst");

        completeOb = ctrlPair.GetCtrl("Complete");
        txtTimes = ctrlPair.GetCtrlComponent<Text>("txtTimes");

        btnInfo = ctrlPair.GetCtrlComponent<Button>("InfoBtn");
        btnInfo.onClick.AddListener(OnBtnInfo);

        // RefreshState runs again on every skill change, which keeps the ticks and the confirm
        // button in step with the panel.
        skillPanel.onSkillChanged = RefreshState;
        confirmBtn = ctrlPair.GetCtrlComponent<Button>("ConfirmBtn");
        confirmBtn.onClick.AddListener(() =>
        {
            // Once statistic "31" reaches 5, a tip is shown and no request is sent.
            if (PlayerMgr.Instance.Player.GrowProfile.GetStatisticData("31") >= 5)
            {
                MsgBoxMgr.Instance.ShowTipMessage("每日过关不能超过5次，上午8点刷新！");
                return;
            }

            Dbase ext = new Dbase();
            ext.Add("skills", skillPanel.Skills);
            GameSession.Instance.SendAsyn(3503, ext, (res) =>
            {
                if (!RpcResponseUtil.IsSuccessAll(res))
                {
                    MsgBoxMgr.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                    return;
                }
                // Rewards are shown only when the list is not empty, but the panel reset and stage
                // reload below happen on every successful response.
                List<Dbase> bonusLst = res.QueryList<Dbase>("bonusLst");
                if (bonusLst.Count > 0)
                {
                    GameObject obj = DlgMgr.Instance.ShowDlg("BonusDlg");
                    BonusDlg bonusDlg = obj.GetComponent<BonusDlg>();
                    bonusDlg.SetData(bonusLst, string.Empty);
                }
                // The same SetData() call the clear button makes runs before ShowInfo, so the next
                // stage is checked against the panel after that call.
                skillPanel.SetData();
                ShowInfo();
                ShowPassTip();
            }, true, 4000L, false);
        });
        ctrlPair.GetCtrlComponent<Button>("ClearBtn").onClick.AddListener(() =>
        {
            skillPanel.SetData();
            ShowInfo();
        });

        ctrlPair.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(() =>
        {
            // Back only deactivates the object, and OnDisable then calls skillPanel.SetData().
            this.gameObject.SetActive(false);
        });

        btnGift = ctrlPair.GetCtrlComponent<Button>("btnGift");
        btnGift.onClick.AddListener(OnBtnGift);
        ctrlPair.GetCtrlComponent<Button>("btnRank").onClick.AddListener(() =>
        {
            MsgBoxMgr.Instance.ShowTipMessage("暂未开放");
        });

        RedPointMgr.Instance.Register("TrialDlg", this.transform);

        //监听挑战次数变化
        PlayerMgr.Instance.Player.GrowProfile.AddListener("stt", OnTimesChanged);
    }

    private void OnDestroy()
    {
        //移除监听
        PlayerMgr.Instance.Player.GrowProfile.RemoveListener("stt", OnTimesChanged);
    }

    private void OnEnable()
    {
        ShowInfo();
    }

    private void OnDisable()
    {
        skillPanel.SetData();
    }

    private void ShowInfo()
    {
        var player = PlayerMgr.Instance.Player;
        // The stage shown is Profile.Trial + 1; ShowPassTip treats Profile.Trial itself as the
        // stage just passed. For example, Trial 0 shows stage 1.
        int infoID = player.Profile.Trial + 1;
        info = Game.Config.ConfigMgr.Instance.GetTrialInfo(infoID);
        // When the config is missing, only the completion object changes and the rest of the
        // display keeps its previous contents.
        completeOb.SetActive(null == info);
        if (null == info)
        {
            return;
        }
        titleTxt.text = info.name;

        //奖励
        GameObjectUtil.ClearChildren(bonusContent);
        var rewardLst = Game.Config.ConfigHelper.GetRewardList(info.reward_id);
        for (var i = 0; i < rewardLst.Count; ++i)
        {
            var reward = rewardLst[i];
            var go = GameObjectUtil.CreateItem(bonusPrefab, bonusContent);
            if (null != go)
            {
                var bonusCtrl = go.GetComponent<BonusCtrl>();
                Dbase bonus = BonusUtil.BuildBonus(reward.reward_type, reward.reward_count, reward.reward_result_id);
                bonusCtrl.SetData(bonus);
            }
        }

        // A probability row is shown only when the stage requires a value above zero.
        probOb2.SetActive(info.require_probability_2 > 0);
        probOb3.SetActive(info.require_probability_3 > 0);

        // The stored value is divided by 100 and shown with two decimals and a percent sign, so
        // 1250 renders as "12.50%".
        probTxt2.text = $"{(info.require_probability_2 / 100f):F2}%";
        probTxt3.text = $"{(info.require_probability_3 / 100f):F2}%";

        quality.sprite = IconMgr.GetRankIcon(info.require_rank.ToString());

        // The dictionary and the rows are cleared together, so no index from the previous stage
        // points at a removed image.
        catCheckDic.Clear();
        GameObjectUtil.ClearChildren(categoryContent);
        for (var i = 0; i < info.Categories.Count; ++i)
        {
            var go = GameObjectUtil.CreateItem(categoryPrefab, categoryContent);
            go.GetComponent<Image>().sprite = IconMgr.GetTrial(info.Categories[i].ToString());
            var image = go.GetComponent<UICtrlPair>().GetCtrlComponent<Image>("Check");
            catCheckDic[i] = image;
        }

        // RefreshState needs info and catCheckDic filled, so it runs after both lists are rebuilt.
        RefreshState();

        RedPointMgr.Instance.Perform("TrialDlg", null);

        ShowChallengeTimes();
    }

    /// <summary>
    /// 显示挑战次数
    /// </summary>
    private void ShowChallengeTimes()
    {
        int count = PlayerMgr.Instance.Player.GrowProfile.GetStatisticData("31");
        // Any remaining count of zero or below is shown in red. For example, 5 used gives "0/5" in
        // red.
        count = 5 - count;
        if (count > 0)
        {
            txtTimes.text = string.Format("今日剩余过关次数{0}/5", count);
        }
        else
        {
            txtTimes.text = string.Format("今日剩余过关次数<color=red>{0}</color>/5", count);
        }
    }

    private void RefreshState()
    {
        if (null == info)
        {
            return;
        }

        int rankNum;
        int prob2;
        int prob3;
        List<int> categories;
        // Along with the pass flag, CheckTrial returns the rank count, both probabilities and the
        // categories covered by the picked skills.
        var pass = bnCommonHelper.CheckTrial(info, skillPanel.Skills, out rankNum, out prob2, out prob3, out categories);

        //第一次挑战，incentive_1., incentive_2, incentive_3根据技能填写情况显示hint状态
        if (PlayerMgr.Instance.Player.Profile.Trial < 1)
        {
            // These hints apply only before the first stage is cleared. Each red point shows while
            // its skill slot holds 0, so Skills needs at least three entries.
            RedPointMgr.Instance.SetComp(Game.Config.ConfigMgr.Instance.GetRedPointInfo((int)RedPointType.Incentive_Zhenfa1), skillPanel.Skills[0] == 0);
            RedPointMgr.Instance.SetComp(Game.Config.ConfigMgr.Instance.GetRedPointInfo((int)RedPointType.Incentive_Zhenfa2), skillPanel.Skills[1] == 0);
            RedPointMgr.Instance.SetComp(Game.Config.ConfigMgr.Instance.GetRedPointInfo((int)RedPointType.Incentive_Zhenfa3), skillPanel.Skills[2] == 0);
        }

        qualityCheck.gameObject.SetActive(rankNum >= info.require_rank_num);
        probCheck2.gameObject.SetActive(prob2 >= info.require_probability_2);
        probCheck3.gameObject.SetActive(prob3 >= info.require_probability_3);

        qualityTxt.text = $"{rankNum}/{info.require_rank_num}";
        for (var i = 0; i < info.Categories.Count; ++i)
        {
            // Each matched category is removed from the returned list. A category that appears
            // twice in the stage therefore needs two matching entries to tick both rows.
            if (categories.Contains(info.Categories[i]))
            {
                catCheckDic[i].gameObject.SetActive(true);
                categories.Remove(info.Categories[i]);
            }
            else
            {
                catCheckDic[i].gameObject.SetActive(false);
            }
        }

        // On a failed check the button stays visible but is grayed, and its raycast target is
        // turned off so it takes no clicks.
        confirmBtn.image.raycastTarget = pass;
        confirmBtn.image.color = pass ? Color.white : Color.gray;

        var ts = confirmBtn.GetComponent<TweenScale>();
        // The scale is reset to the tween's start value so that stopping the tween does not leave
        // the button at an in-between scale.
        confirmBtn.transform.localScale = ts.from;
        ts.enabled = pass;
    }

    private void ShowPassTip()
    {
        int curId = PlayerMgr.Instance.Player.Profile.Trial;
        int preId = curId - 1;
        Game.Config.TrialInfo curInfo = Game.Config.ConfigMgr.Instance.GetTrialInfo(curId);
        Game.Config.TrialInfo preInfo = Game.Config.ConfigMgr.Instance.GetTrialInfo(preId);
        // The tip is skipped when either config is missing, so nothing shows if no config exists
        // for Profile.Trial - 1.
        if (curInfo == null || preInfo == null)
        {
            return;
        }
        // The tip only appears when product_gongfapoint went up from the previous stage to the one
        // just passed.
        if (preInfo.product_gongfapoint < curInfo.product_gongfapoint)
        {
            MsgBoxMgr.Instance.ShowTipMessage(string.Format("心法点收益提升 {0}/分→{1}/分", preInfo.product_gongfapoint, curInfo.product_gongfapoint));
        }
    }

    private void OnBtnGift()
    {
        GameObject obj = DlgMgr.Instance.ShowDlg("TaskDlg");
        if (null != obj)
        {
            TaskDlg dlg = obj.GetComponent<TaskDlg>();
            dlg.SetData();
        }
    }

    private void OnBtnInfo()
    {
        GameObject obj = DlgMgr.Instance.ShowDlg("RuleDlg");
        RuleDlg dlg = obj.GetComponent<RuleDlg>();
        dlg.SetData(12, new int[0]);
    }

    /// <summary>
    /// 挑战次数变化
    /// </summary>
    /// <param name="oldval"></param>
    /// <param name="newval"></param>
    private void OnTimesChanged(object oldval, object newval)
    {
        // Runs on any change to "stt" and only re-reads statistic "31" to redraw the count.
        ShowChallengeTimes();
    }
}
