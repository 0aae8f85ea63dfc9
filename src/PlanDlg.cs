/*
 * Lets the player build a list of exactly six training courses from the courses unlocked in the
 * profile and send that list to the server. SetData rebuilds the dialog in this order: it clears
 * the selection, loads the course list filtered by age and group and then sorted, re-picks the ids
 * saved in PlayerPrefs under "course", and finally shows either the course info panel or, when no
 * course is available, the panel of jump buttons. Picking a course appends its id to lstCourseIds.
 * The selected slots, the count label and the execute button are all refreshed from that list.
 * Execute checks the count and the fatigue, saves the pick for players aged 10 or more, and sends
 * the ids; a successful reply hides this dialog and opens PlanExecuteDlg.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Swift;
using Swift.Lib;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.Config;
using DraroTia.Business;
using DraroTia;

public class PlanDlg : MonoBehaviour
{
	Transform tfPool;
	GameObject goItem;

	UnityEngine.UI.Toggle tgBase;
	UnityEngine.UI.Toggle tgSkill;

	GameObject goInfo;

	Image imgIcon;
	Text txtName;
	Text txtType;
	Transform tfPropList;
	GameObject goPropItem;

	GameObject goGetPanel;
	Button btnJumpMain;
	Button btnJumpTower;
	Button btnJumpCardShop;
	Button btnJumpSkill;

	Transform tfSelected;
	Button btnClear;
	Button btnExecute;
	Text txtCount;
	Button btnClose;
	
	/// <summary>
	/// Holds one entry per course shown in the pool, in the sorted order built by LoadCourseList;
	/// FirstGuide relies on index 0 being the first sorted course.
	/// </summary>
	private List<PlanItemDlg> lstItems;
	/// <summary>
	/// The fixed slot views found under tfSelected in Awake; slot i shows lstCourseIds[i], or is
	/// blank when i is past the count.
	/// </summary>
	private List<PlanItemDlg> lstSelected;
    /// <summary>
    /// Picked course ids in pick order, capped at six by PickCourse; the same id may appear more
    /// than once.
    /// </summary>
    private List<int> lstCourseIds;
    /// <summary>
    /// Set while a request is in flight, so a second Execute click does not send again;
    /// OnExecuteReturn and SetData clear it.
    /// </summary>
    private bool Executing = false;

	void Awake()
	{
		lstItems = new List<PlanItemDlg>();
		lstSelected = new List<PlanItemDlg>();
		lstCourseIds = new List<int>();

        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        tfPool = ctrlPair.GetCtrlComponent<Transform>("tfPool");
		goItem = ctrlPair.GetCtrl("goItem");

		tgBase = ctrlPair.GetCtrlComponent<Toggle>("BaseTg");
		// Both toggles call SetFilter only when they switch on, so turning one off does nothing.
		tgBase.onValueChanged.AddListener((ison)=>{
			if(ison) SetFilter(0);
		});

		tgSkill = ctrlPair.GetCtrlComponent<Toggle>("SkillTg");
		tgSkill.onValueChanged.AddListener((ison)=>{
			if(ison) SetFilter(1);
		});

		goInfo = ctrlPair.GetCtrl("goInfo");
		imgIcon = ctrlPair.GetCtrlComponent<Image>("imgIcon");
		txtName = ctrlPair.GetCtrlComponent<Text>("txtName");
		txtType = ctrlPair.GetCtrlComponent<Text>("txtType");
		tfPropList = ctrlPair.GetCtrlComponent<Transform>("tfPropList");
		goPropItem = ctrlPair.GetCtrl("goPropItem");

		tfSelected = ctrlPair.GetCtrlComponent<Transform>("tfSelected");
        txtCount = ctrlPair.GetCtrlComponent<Text>("txtCount");
		btnClear = ctrlPair.GetCtrlComponent<Button>("btnClear");
        btnExecute = ctrlPair.GetCtrlComponent<Button>("btnExecute");
		btnClose = ctrlPair.GetCtrlComponent<Button>("btnClose");
		
        btnClear.onClick.AddListener(OnBtnClear);
        btnExecute.onClick.AddListener(OnBtnExecute);
		btnClose.onClick.AddListener(OnBtnClose);

		goGetPanel = ctrlPair.GetCtrl("getPanel");
		btnJumpMain = ctrlPair.GetCtrlComponent<Button>("btnJumpMain");
		btnJumpMain.onClick.AddListener(OnBtnJumpMain);
		btnJumpTower = ctrlPair.GetCtrlComponent<Button>("btnJumpTower");
		btnJumpTower.onClick.AddListener(OnBtnJumpTower);
		btnJumpCardShop = ctrlPair.GetCtrlComponent<Button>("btnJumpCardShop");
		btnJumpCardShop.onClick.AddListener(OnBtnJumpCardShop);
		btnJumpSkill = ctrlPair.GetCtrlComponent<Button>("btnJumpSkill");
		btnJumpSkill.onClick.AddListener(OnBtnJumpSkill);

		// Each slot already under tfSelected gets OnItemCancel as its click handler, and hierarchy
		// order becomes the slot order used by RefreshSelectedItems.
		PlanItemDlg selectItem;
		for (int i = 0; i < tfSelected.childCount; i++)
        {
			selectItem = tfSelected.GetChild(i).GetComponent<PlanItemDlg>();
            selectItem.OnItemSelected = new System.Action<PlanItemDlg>(OnItemCancel);
			lstSelected.Add(selectItem);
		}
	}

	public void SetData()
	{
        // Resets the in-flight flag and the selection before reloading, so a reopened dialog
        // starts from an empty pick plus whatever AutoPick restores.
        Executing = false;
        OnBtnClear();

		LoadCourseList();

		// Must run after LoadCourseList, because it matches the saved ids against lstItems.
		AutoPick();

		FirstGuide();
		
		ShowMode(lstItems.Count > 0);
	}

	void LoadCourseList()
	{
		lstItems.Clear();
		GameObjectUtil.ClearChildren(tfPool);

		// The profile course list maps a course id, stored as a string, to a value; a value of 0
		// leaves that course out.
		Dbase db = PlayerMgr.Instance.Player.Profile.CourseList;

		int cId = 0;
		CourseInfo info = null;

		int age = PlayerMgr.Instance.Player.Profile.Age;
		List<CourseInfo> lst = new List<CourseInfo>();
		foreach(var kv in db)
		{
			if((int)kv.Value == 0)
				continue;

			cId = int.Parse(kv.Key);
			info = ConfigMgr.Instance.GetCourseInfo(cId);
			// A course shows only while age is in the half-open range from age_appear to
			// age_disappear; with 8 and 12, ages 8 to 11 show it.
			if(info.age_appear <= age && age < info.age_disappear)
			{
				lst.Add(info);
			}
		}

		CourseGroupFilter(lst);

		lst.Sort(Sort);

		for(int i = 0; i < lst.Count; ++i)
		{
			AddItem(lst[i].id);
		}
	}

	/// <summary>
	/// 每组只保留id最大的课程
	/// </summary>
	public void CourseGroupFilter(List<CourseInfo> lst)
	{
		// A null or empty list is left as it is.
		if(lst == null || lst.Count == 0) return;

		Dictionary<int, CourseInfo> dic = new Dictionary<int, CourseInfo>();
		CourseInfo info = null;
		for(int i = 0; i < lst.Count; ++i)
		{
			info = lst[i];
			if(!dic.ContainsKey(info.group))
			{
				dic.Add(info.group, info);
			}
			else
			{
				if(info.id > dic[info.group].id)
				{
					dic[info.group] = info;
				}
			}
		}

		// Refills the caller's list in place with one course per group; dictionary order is not
		// relied on, which is why LoadCourseList sorts afterwards.
		lst.Clear();
		foreach (CourseInfo item in dic.Values)
		{
			lst.Add(item);
		}
	}

	/// <summary>
	/// Comparison for List.Sort, ascending by sort. When two skill courses tie, the higher skill
	/// level goes first, then the larger share of exp toward the next level, then the lower id. For
	/// example, with levels 3 and 5 and equal sort, the level 5 skill goes first.
	/// </summary>
	int Sort(CourseInfo a, CourseInfo b)
	{
		int compare = 0;
		// Only two skill courses compare by their skills; of equal sort, other courses come before
		// skill courses.
		if(a.category == (int)CourseType.ProToSkill && b.category == (int)CourseType.ProToSkill)   //是技能
		{
			compare = a.sort.CompareTo(b.sort);
			if(compare == 0)  //如果sort相同
			{
				Skill skillA = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(a.para);
				Skill skillB = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(b.para);
				compare = skillB.level.CompareTo(skillA.level);  
				if(compare == 0)
				{
					// Progress is Exp divided by the level's exp requirement, as a float; 30/100 =
					// 0.3 comes before 20/100 = 0.2.
					compare = (skillB.Exp*1f/skillB.Info.exp).CompareTo(skillA.Exp*1f/skillA.Info.exp);
					if(compare == 0)
					{
						compare = a.id.CompareTo(b.id);
					}
				}
			}
		}
		else
		{
			compare = a.sort.CompareTo(b.sort);
			if(compare == 0)  //如果sort相同
			{
				compare = (a.category == (int)CourseType.ProToSkill).CompareTo(b.category == (int)CourseType.ProToSkill);
				if(compare == 0)
				{
					compare = a.id.CompareTo(b.id);
				}
			}
		}
		return compare;
		
	}

	void ShowMode(bool hasCourse)
	{
		if(hasCourse)
		{
			goInfo.SetActive(true);
			goGetPanel.SetActive(false);
		}
		else
		{
			goInfo.SetActive(false);
			goGetPanel.SetActive(true);
			// With no course available, each jump button shows only if its age or main stage
			// threshold is met; btnJumpSkill keeps whatever state it already has.
			btnJumpMain.gameObject.SetActive(PlayerMgr.Instance.Player.Profile.Age >= 10);
			btnJumpTower.gameObject.SetActive(PlayerMgr.Instance.Player.Profile.MainStage >= GlobalConst.ForceShowUnlock);
			btnJumpCardShop.gameObject.SetActive(PlayerMgr.Instance.Player.Profile.Age >= 15);
		}
	}
	
	void AddItem(int cid)
	{
		GameObject goInstance = GameObjectUtil.CreateItem(goItem, tfPool);
		if(goInstance != null)
		{
			PlanItemDlg itemDlg = goInstance.GetComponent<PlanItemDlg>();
			// Pool items get OnItemPick as their click handler and false as the second SetData
			// argument, while the selected slots are given true.
			itemDlg.OnItemSelected = new System.Action<PlanItemDlg>(OnItemPick);
			itemDlg.SetData(cid, false);
			lstItems.Add(itemDlg);
		}
	}

	void AutoPick()
	{
		// Restores the comma-separated ids written by SavePick; ids not in the current list are
		// skipped. Each matching item is picked silently, so the info panel is left unchanged.
		string lstId = PlayerPrefs.GetString("course");
		if (string.IsNullOrEmpty(lstId))
				return;

		List<int> lstCid = ConfigHelper.SplitToIntList(lstId, ',');

		for (int i = 0; i < lstCid.Count; i++)
		{
			for (int j = 0; j < lstItems.Count; j++)
			{
				if (lstItems[j].Cid == lstCid[i])
				{
					PickCourse(lstItems[j], true);
				}
			}
		}
	}

	void SavePick()
	{
		// Joins the ids with commas in pick order, so [3,7,7] gives "3,7,7"; an empty list saves
		// an empty string, which AutoPick treats as nothing saved.
		string lstId = string.Empty;
		for (int i = 0; i < lstCourseIds.Count; i++)
		{
			if (i == 0)
			{
				lstId = lstCourseIds[i].ToString();
			}
			else
			{
				lstId = lstId + "," + lstCourseIds[i].ToString();
			}
		}

		PlayerPrefs.SetString("course", lstId);
	}

	void SetFilter(int filter)
	{
	}

	void OnItemPick(PlanItemDlg item)
	{
        PickCourse(item);
    }

	void PickCourse(PlanItemDlg item, bool silence = false)
	{
		// At six picks the id is not added and a tip is shown instead. Silent picks skip the info
		// panel and the highlight, but still update the guide red point.
		if(lstCourseIds.Count >= 6)
		{
			SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("已经添加了6个练功安排！");
		}
		else
		{
			lstCourseIds.Add(item.Cid);
			RefreshSelectedItems();
		}
        if (!silence)
        {
            ShowCourseInfo(item.Cid);
            SetSelectState(item.Cid);
        }
		FirstGuide();
    }

	void ShowCourseInfo(int cid)
	{
        CourseInfo info = ConfigMgr.Instance.GetCourseInfo(cid);
        int rewardId = 0;
        // For skill courses, the text shows the current level, the highest level in the skill
        // group and the exp still needed, and the reward is looked up by the skill's current
        // level; other courses use level 1.
        if(info.category == (int)CourseType.ProToSkill)     
        {
            Skill skill = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(info.para);
            if(skill != null)
            {
                int maxLvl = ConfigHelper.GetHighestLvlInSkillGroup(skill.gid);
                txtType.text = string.Format("{0}级 / {1}级\n（升级还需经验<color=red>{2}</color>）", skill.level, maxLvl, skill.Info.exp - skill.Exp);
                rewardId = ConfigHelper.GetCourseReward(info.id, skill.level);
                RankInfo rInfo = ConfigMgr.Instance.GetRankInfo(skill.Info.rank);
                txtName.text = string.Format("<color=#{0}>{1}</color>", rInfo.color, info.name);
            }
            else
            {
                txtType.text = "找不到技能信息";
            }      
        }
        else
        {
            txtType.text = CourseCataDefine.GetName(info.category);
            rewardId = ConfigHelper.GetCourseReward(info.id, 1);
			txtName.text = info.name;
		}

        GameObjectUtil.ClearChildren(tfPropList);
        // A reward id of 0, which includes the case of a missing skill, leaves the prop list empty
        // and also skips the fatigue line below.
        if (rewardId == 0) return;
		List<RewardInfo> lst = ConfigHelper.GetRewardList(rewardId);
        if (lst.Count > 0)
        {
            RewardInfo prop = null;
			int count = 0;
            for(int i = 0; i < lst.Count; ++i)
            {
                prop = lst[i];
				count = prop.reward_count;
				if(prop.reward_type == BonusType.SkillExp)
				{
					// Skill exp rewards are shown with the profile's bonus added, as PlanEndTipDlg
					// does when it totals them.
					count += PlayerMgr.Instance.Player.Profile.SkillExpAdd;
				}
                GameObject goItem = GameObjectUtil.CreateItem(goPropItem, tfPropList);
                if (goItem != null)
                {
                    goItem.GetComponent<Text>().text = string.Format("{0} <color=#cefbde>+{1}</color>", BonusType.GetBonusName(prop.reward_type), count);
                }
            }
        }
		if(info.add_fatigue > 0)
		{
			GameObject goItem = GameObjectUtil.CreateItem(goPropItem, tfPropList);
			if(goItem != null)
			{
				goItem.GetComponent<Text>().text = string.Format("{0} <color=red>+{1}</color>", BonusType.GetBonusName(BonusType.Fatigue), info.add_fatigue);
			}
		}
    }

	void ClearCourseInfo()
	{
		txtName.text = string.Empty;
		txtType.text = string.Empty;
		GameObjectUtil.ClearChildren(tfPropList);
	}

	void SetSelectState(int cid)
	{
		// Every pool item is given the chosen id, so each one can mark or unmark itself.
		for(int i = 0; i < lstItems.Count; ++i)
		{
            lstItems[i].SetSelected(cid);
		}
	}
	
	void OnItemCancel(PlanItemDlg item)
	{
        if(item.IsEmpty)
        {
            return;
        }
        // The slot GameObject's name must be its numeric index, because it picks which entry of
        // lstCourseIds to remove; later picks then move down one slot on refresh.
        int index = int.Parse(item.gameObject.name);
		lstCourseIds.RemoveAt(index);
		RefreshSelectedItems();
	}

	void RefreshSelectedItems()
	{
	    // Four picks show "(4/6)"; slots past the count get id 0, and Execute is enabled only at
	    // exactly six.
	    txtCount.text = string.Format("({0}/6)", lstCourseIds.Count);
        for (int i = 0; i < lstSelected.Count; i++)
		{
			if(i < lstCourseIds.Count)
			{
				lstSelected[i].SetData(lstCourseIds[i], true);
			}
			else
			{
				lstSelected[i].SetData(0, true);
			}
		}
        SetExecuteEnable(lstCourseIds.Count == 6);
	}

    void SetExecuteEnable(bool enable)
    {
        btnExecute.interactable = enable;
        Text txt = btnExecute.transform.Find("Text").GetComponent<Text>();
        if(enable)
		{
			// The RGB values 255, 247 and 115 are scaled into Unity's 0-1 range; the count label
			// copies whichever color the button text gets.
			txt.color = new Color(255/255f, 247/255f, 115/255f, 1f);
		}
		else
		{
			txt.color = Color.white;
		}
        txtCount.color = txt.color;

        //播放动画
        var scale = btnExecute.GetComponent<TweenScale>();
        // The scale tween is rewound on every call and runs only while the button is enabled.
        scale.ResetToBeginning();
        scale.enabled = enable;
    }

	void FirstGuide()
	{
        if (lstItems.Count == 0) return;
        // Only when the first sorted course has id 1 and statistic "24" is still 0 is the red
        // point on that item set, shown while fewer than six are picked and hidden at six, at the
        // offset from red point config 3071.
        if(lstItems[0].Cid == 1 && PlayerMgr.Instance.Player.GrowProfile.GetStatisticData("24") == 0)
        {
            var redPointInfo = ConfigMgr.Instance.GetRedPointInfo(3071);
            RedPointHelper.Instance.SetRedPointActive(lstItems[0].transform, lstCourseIds.Count < 6, new Vector2(redPointInfo.dev_x, redPointInfo.dev_y));
        }
    }

    #region 事件处理
    void OnBtnClear()
	{
		lstCourseIds.Clear();
		RefreshSelectedItems();
		ClearCourseInfo();
	}

	void OnBtnExecute()
	{
		// Rechecked here even though the button is only interactable at six picks.
		if(lstCourseIds.Count < 6)
		{
			SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, "练功安排数量不足！", null);
			return;
		}

		//检查疲劳度是否已经满了
        PlayerData player = PlayerMgr.Instance.Player;
		PhaseInfo phase = ConfigMgr.Instance.GetPhaseInfo(player.Profile.Phase);
		// When fatigue has reached the phase limit plus the profile's bonus, the drug dialog opens
		// and nothing is sent; with limit 100 and bonus 20, sending stops at 120.
		if(player.Profile.Fatigue >= phase.fatigue_limit + player.Profile.FatigueLimitAdd)
		{
			GameObject goInstance = DlgMgr.Instance.ShowDlg("PlanUseDrugDlg", DlgGroup.Middle);
			if(goInstance != null)
			{
				DlgPlanUseDrug dlg = goInstance.GetComponent<DlgPlanUseDrug>();
				dlg.SetData(null);
			}
			return;
		}

		// The guard comes after the fatigue check, so repeated clicks while a request is pending
		// simply return.
		if(Executing) return;
		
        Executing = true;

		//第一步，保存练功安排
		if(PlayerMgr.Instance.Player.Profile.Age >= 10)   //10岁以后保存练功安排
		{
		    SavePick();
		}

		// 调用练功

		Dbase db = new Dbase();
		db.Add("cidlist", lstCourseIds);

		// The ids go under "cidlist", and the reply arrives in OnExecuteReturn, which clears
		// Executing.
		GameSession.Instance.SendAsyn(3800, db, new RpcRequestCallback(OnExecuteReturn), true, 4000L, false);

	}

	void OnExecuteReturn(Dbase db)
	{
        Executing = false;
        // On success, this dialog is hidden first and PlanExecuteDlg then gets the picked ids and
        // the int list under "sk"; on failure, the server's description is shown and the pick
        // stays.
        if (Swift.Server.RpcResponseUtil.IsSuccessAll(db))
		{
            OnBtnClose();
            GameObject goInstance = DlgMgr.Instance.ShowDlg("PlanExecuteDlg", DlgGroup.Middle);
            goInstance.GetComponent<PlanExecuteDlg>().SetData(this.lstCourseIds, db.QueryList<int>("sk"));
		}
		else
		{
			SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, Swift.Server.RpcResponseUtil.Desc(db), null);
		}
	}

    void OnBtnJumpMain()
    {
        JumpMgr.Instance.JumpTo("0&4&401");
    }

    void OnBtnJumpTower()
    {
        JumpMgr.Instance.JumpTo("0&4&402");
    }

    void OnBtnJumpCardShop()
    {
        JumpMgr.Instance.JumpTo("0&2&202");
    }

    void OnBtnJumpSkill()
    {
        JumpMgr.Instance.JumpTo("0&3&302");
    }

    void OnBtnClose()
	{
		// Hides rather than destroys, so the fields set in Awake remain; SetData resets the
		// selection on the next open.
		gameObject.SetActive(false);
	}

    #endregion
}
