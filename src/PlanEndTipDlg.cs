/*
 * Summarises a finished training plan. SetData totals the rewards of every course by reward type,
 * adds the summed fatigue, and shows one line for each nonzero total, then lists any skills that
 * leveled up. The first time a level-up is shown, a guide dialog opens and "UpgradeSkill" is
 * marked known, so it appears only once. Clicking the background hides the dialog; the again
 * button hides it and reopens PlanDlg with freshly loaded data.
 */
using System.Collections.Generic;
using UnityEngine;
using Swift;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.Config;
using DraroTia.Business;
using DraroTia;

public class PlanEndTipDlg : MonoBehaviour
{
	Transform tfPropList;
	GameObject goPropItem;
	Image imgBg;
	Button btnAgain;

	GameObject goUpLevel;
	Transform tfSkillList;
	GameObject goSkillItem;

	void Awake()
	{
		UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
		tfPropList = ctrlPair.GetCtrlComponent<Transform>("tfPropList");
		goPropItem = ctrlPair.GetCtrl("goPropItem");
		imgBg = ctrlPair.GetCtrlComponent<Image>("imgBg");
		btnAgain = ctrlPair.GetCtrlComponent<Button>("btnAgain");
		btnAgain.onClick.AddListener(OnBtnAgainClick);
		EventTriggerListener.Get(imgBg.gameObject).onPointerClick.AddListener((d)=>{
			gameObject.SetActive(false);
		});

		goUpLevel = ctrlPair.GetCtrl("goUpLevel");
		tfSkillList = ctrlPair.GetCtrlComponent<Transform>("tfSkillList");
		goSkillItem = ctrlPair.GetCtrl("goSkillItem");
	}

	public void SetData(List<int> CidList, List<int> lstUpLevel)
	{
		//10岁以上才显示再来一次按钮
        btnAgain.gameObject.SetActive(PlayerMgr.Instance.Player.Profile.Age > 10);

		//根据课程计算奖励
		Dictionary<int, int> dic = new Dictionary<int, int>();

		CourseInfo cInfo;
		List<RewardInfo> lstReward;

		int rewardType;
		int rewardNum;

		int addFatigue = 0;

		int rewardId;
		for(int i = 0; i < CidList.Count; ++i)
		{
			cInfo = ConfigMgr.Instance.GetCourseInfo(CidList[i]);
			addFatigue += cInfo.add_fatigue;
			rewardId = bnCommonHelper.GetCourseReward(PlayerMgr.Instance.Player, cInfo);
			lstReward = ConfigHelper.GetRewardList(rewardId);
			for(int j = 0; j < lstReward.Count; ++j)
			{
				rewardType = lstReward[j].reward_type;
				rewardNum = lstReward[j].reward_count;
				// The skill exp bonus is added once per reward entry, so two courses giving 50 and
				// 30 skill exp with a bonus of 5 total 90.
				if(rewardType == BonusType.SkillExp)
				{
					rewardNum += PlayerMgr.Instance.Player.Profile.SkillExpAdd;
				}
				if(dic.ContainsKey(rewardType))
				{
					dic[rewardType] += rewardNum;
				}
				else
				{
					dic.Add(rewardType, rewardNum);
				}
			}
		}
		// Fatigue goes in once, as the sum of every course's add_fatigue; a total of 0 is then
		// dropped by AddItem.
		dic.Add(BonusType.Fatigue, addFatigue);  //疲劳度加入到总奖励列表当中

        GameObjectUtil.ClearChildren(tfPropList);
		foreach(var kv in dic)
		{
			AddItem(kv.Key, kv.Value);
		}

		// A null or empty level-up list hides the whole level-up section.
		if(lstUpLevel == null || lstUpLevel.Count == 0)
		{
			goUpLevel.SetActive(false);
		}
		else
		{
			goUpLevel.SetActive(true);
			GameObjectUtil.ClearChildren(tfSkillList);
			for(int i = 0; i < lstUpLevel.Count; ++i)
			{
				AddSkillItem(lstUpLevel[i]);
			}

			if(!RedPointHelper.Instance.CheckKnown("UpgradeSkill"))
			{
				GameObject goGuide = DlgMgr.Instance.ShowDlg("GuideDlg", DlgGroup.Middle);
				GuideDlg guideDlg = goGuide.GetComponent<GuideDlg>();
				guideDlg.SetData(3);
				RedPointHelper.Instance.SetKnown("UpgradeSkill");
			}
		}
	}

	void AddItem(int rewardType, int num)
	{
        // Zero totals get no line at all; fatigue is drawn in red and every other type in green.
        if (num == 0) return;
		GameObject goInstance = GameObjectUtil.CreateItem(goPropItem, tfPropList);
		if(goInstance != null)
		{
            string txt = string.Empty;
            if (rewardType == BonusType.Fatigue)
            {
                txt = "{0} <color=red>+{1}</color>";
            }
            else
            {
                txt = "{0} <color=#cefbde>+{1}</color>";
            }
			goInstance.GetComponent<Text>().text = string.Format(txt, BonusType.GetBonusName(rewardType), num);
		}
	}

	void AddSkillItem(int skillID)
	{
		GameObject goItem = GameObjectUtil.CreateItem(goSkillItem, tfSkillList);
		if(goItem != null)
		{
			SkillInfo info = ConfigMgr.Instance.GetSkillInfo(skillID);
			if(info != null)
			{
				RankInfo rInfo = ConfigMgr.Instance.GetRankInfo(info.rank);
				goItem.transform.Find("Name").GetComponent<Text>().text = string.Format("<color=#{0}>{1}</color>", rInfo.color, info.name);
				// The Small value is one below the skill's grade and the Big value is the grade
				// itself, so grade 4 shows 3 and 4.
				goItem.transform.Find("Small/val").GetComponent<Text>().text = (info.grade - 1).ToString();
				goItem.transform.Find("Big/val").GetComponent<Text>().text = info.grade.ToString();
				goItem.transform.Find("Reward/Desc").GetComponent<Text>().text = info.reward_desc;
			}
			else
			{
				// A missing skill config still fills every field, with placeholder text and zeros.
				goItem.transform.Find("Name").GetComponent<Text>().text = "找不到技能";
				goItem.transform.Find("Small/val").GetComponent<Text>().text = "0";
				goItem.transform.Find("Big/val").GetComponent<Text>().text = "0";
				goItem.transform.Find("Reward/Desc").GetComponent<Text>().text = string.Empty;
			}
		}
	}

	void OnBtnAgainClick()
	{
		// Hides itself before opening PlanDlg, whose SetData reloads the courses and restores the
		// saved pick.
		gameObject.SetActive(false);
		GameObject goInstance = DlgMgr.Instance.ShowDlg("PlanDlg", DlgGroup.Middle);
		if(goInstance != null)
		{
			goInstance.GetComponent<PlanDlg>().SetData();
		}
	}
}
