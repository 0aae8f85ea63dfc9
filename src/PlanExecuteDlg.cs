/*
 * Plays a timed walkthrough of six training courses. SetData checks the id list, resets the
 * display and starts RunCourse at index 0. RunCourse lights the current step through
 * SetCourseRunning and starts the Running coroutine, which waits one second and calls RunCourse
 * again with the next index, so each course stays on screen for about a second. Once the index
 * passes the end, the dialog hides itself and hands the ids and the upgrade list to the end-tip
 * dialog. Dots, lines and history rows are cached in child order in Awake, so a list index matches
 * a step index.
 */
using Game.Config;
using DraroTia;
using DraroTia.Business;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlanExecuteDlg : MonoBehaviour
{
    private Transform tfLines;
    private Transform tfDots;
    private Transform tfHistory;
    private Image imgIcon;
    private Text txtName;
    private Transform tfPropList;
    private GameObject goPropItem;

    /// <summary>
    /// Each list holds the children of its container in hierarchy order, so entry i is the i-th
    /// line, dot or history row.
    /// </summary>
    private List<Transform> lstLines;
    private List<Transform> lstDots;
    private List<Text> lstHistory;
    private List<int> lstCid;
    private Dictionary<int, int> dicPropCalc;
    /// <summary>
    /// Passed on unchanged to PlanEndTipDlg when the run ends; this dialog only stores it.
    /// </summary>
    public List<int> LstUpLevel;
    private void Awake()
    {
        lstLines = new List<Transform>();
        lstDots = new List<Transform>();
        lstHistory = new List<Text>();
        dicPropCalc = new Dictionary<int, int>();
        UICtrlPair ctrlPair = base.GetComponent<UICtrlPair>();
        tfLines = ctrlPair.GetCtrlComponent<Transform>("tfLines");
        tfDots = ctrlPair.GetCtrlComponent<Transform>("tfDots");
        tfHistory = ctrlPair.GetCtrlComponent<Transform>("tfHistory");
        imgIcon = ctrlPair.GetCtrlComponent<Image>("imgIcon");
        txtName = ctrlPair.GetCtrlComponent<Text>("txtName");
        tfPropList = ctrlPair.GetCtrlComponent<Transform>("tfPropList");
        goPropItem = ctrlPair.GetCtrl("goPropItem");

        // The step widgets must already exist under their containers, because none are created
        // later.
        for (int i = 0; i < tfLines.childCount; i++)
        {
            lstLines.Add(tfLines.GetChild(i));
        }
        for (int i = 0; i < tfDots.childCount; i++)
        {
            lstDots.Add(tfDots.GetChild(i));
        }
        for (int i = 0; i < tfHistory.childCount; i++)
        {
            lstHistory.Add(tfHistory.GetChild(i).GetComponent<Text>());
        }
    }

    // Use this for initialization
    void Start()
    {       
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Must be called with exactly six course ids. LstUpLevel is stored before the check, so it is
    /// replaced even when the call throws.
    /// </summary>
    public void SetData(List<int> cidList, List<int> lstSkillUp)
    {
        LstUpLevel = lstSkillUp;
        if (cidList == null || cidList.Count != 6)
        {
            throw new Exception("课程数量错误！");
        }
        // The list is held by reference, so any change the caller makes to it later shows up in
        // the following steps and in the end dialog.
        lstCid = cidList;
        // Clearing first matters when the dialog is reused, because SetCourseRunning only ever
        // turns lines and dots on, so the previous run's lights would otherwise stay lit.
        ClearStates();
        RunCourse(0);
    }

    private void RunCourse(int index)
    {
        // Reached with index 6 once the last course's second has passed. Hiding the dialog before
        // showing the end tip ends the chain.
        if (index < 0 || index >= lstCid.Count)
        {
            //练习结束
            gameObject.SetActive(false);
            GameObject go = DlgMgr.Instance.ShowDlg("PlanEndTipDlg",DlgGroup.Middle, null);
            go.GetComponent<PlanEndTipDlg>().SetData(lstCid, LstUpLevel);
            return;
        }
        SetCourseRunning(index);
        // RunCourse is passed as the callback, so the chain 0, 1, ... 6 advances one step per
        // second without a loop.
        StartCoroutine(Running(index, RunCourse));
    }

    private IEnumerator Running(int index, Action<int> onComplete)
    {
        // WaitForSeconds uses scaled time, so the pace follows Time.timeScale.
        yield return new WaitForSeconds(1);
        if (onComplete != null)
        {
            onComplete(index + 1);
        }
    }

    private void SetCourseRunning(int index)
    {
        CourseInfo cInfo = Game.Config.ConfigMgr.Instance.GetCourseInfo(lstCid[index]);
        if (index == 0)
        {
            DotLight(0, true);
        }
        else
        {
            DotLight(index, true);
            LineLight(index - 1, true);
        }
        // Skill-training courses tint the name with the skill rank colour, and only when the
        // player owns the skill; otherwise the name is shown plain.
        if (cInfo.category == (int)CourseType.ProToSkill)
        {
            Skill skill = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(cInfo.para);
            if (skill != null)
            {
                Game.Config.RankInfo rInfo = Game.Config.ConfigMgr.Instance.GetRankInfo(skill.Info.rank);
                txtName.text = string.Format("<color=#{0}>{1}</color>",rInfo.color ,cInfo.name);
            }
            else
            {
                txtName.text = cInfo.name;
            }
        }
        else
        {
            txtName.text = cInfo.name;
        }
        // No icon is set for any course; the image is left empty at each step.
        imgIcon.sprite = null;
        // The history row shows txtName.text, the name of this course.
        lstHistory[index].text = string.Format("正在练习{0}", txtName.text);
        // lstHistory needs at least six rows, one per course. Rows stay visible once shown, so
        // after step n rows 0 to n are on screen.
        lstHistory[index].gameObject.SetActive(true);
        ShowCourseProp(cInfo);
    }


    private void ShowCourseProp(CourseInfo cInfo)
    {
        // The prop list only ever shows the current course, so the previous rows are removed
        // first.
        GameObjectUtil.ClearChildren(tfPropList);
        // The reward id is chosen from both the player and the course, not from the course alone.
        int rewardID = bnCommonHelper.GetCourseReward(PlayerMgr.Instance.Player, cInfo);
        List<RewardInfo> rList = Game.Config.ConfigHelper.GetRewardList(rewardID);
        if (rList.Count > 0)
        {
            RewardInfo rInfo = null;
            for (int i = 0; i < rList.Count; i++)
            {
                rInfo = rList[i];
                int count = rInfo.reward_count;
                if (rInfo.reward_type == BonusType.SkillExp)
                {
                    // Skill experience is shown with the player's bonus added. For example,
                    // reward_count 10 with SkillExpAdd 5 is shown as +15.
                    count += PlayerMgr.Instance.Player.Profile.SkillExpAdd;
                }
                GameObject go = GameObjectUtil.CreateItem(goPropItem, tfPropList);
                if (go != null)
                {
                    go.GetComponent<Text>().text = string.Format("{0} <color=#cefbde>+{1}</color>", BonusType.GetBonusName(rInfo.reward_type), count);
                }
            }
        }

        // Fatigue gets its own red row, and only when the course adds a positive amount.
        if (cInfo.add_fatigue > 0)
        {
            GameObject go = GameObjectUtil.CreateItem(goPropItem, tfPropList);
            if (go != null)
            {
                go.GetComponent<Text>().text = string.Format("{0} <color=red>+{1}</color>", BonusType.GetBonusName(BonusType.Fatigue), cInfo.add_fatigue);
            }
        }
    }

    /// <summary>
    /// Resets every cached line and dot to the not-started state, hides all history rows and
    /// empties the name, icon and prop list.
    /// </summary>
    private void ClearStates()
    {
        for (int i = 0; i < lstLines.Count; i++)
        {
            LineLight(i, false);
        }

        for (int i = 0; i < lstDots.Count; i++)
        {
            DotLight(i, false);
        }

        for (int i = 0; i < lstHistory.Count; i++)
        {
            lstHistory[i].gameObject.SetActive(false);
        }
        GameObjectUtil.ClearChildren(tfPropList);
        txtName.text = string.Empty;
        imgIcon.sprite = null;
    }

    private void LineLight(int index, bool val)
    {
        // Indexes past the end are ignored, so a layout with fewer lines or dots than steps does
        // not throw here.
        if (index >= lstLines.Count)
        {
            return;
        }
        Transform tf = lstLines[index];
        // Each line or dot has "Doing" and "NotStarted" children kept in opposite states.
        tf.Find("Doing").gameObject.SetActive(val);
        tf.Find("NotStarted").gameObject.SetActive(!val);
    }

    private void DotLight(int index, bool val)
    {
        if (index >= lstDots.Count)
        {
            return;
        }
        Transform tf = lstDots[index];
        tf.Find("Doing").gameObject.SetActive(val);
        tf.Find("NotStarted").gameObject.SetActive(!val);
    }
}
