/*
 * Displays one course slot in a plan. SetData fills the name and type text from the course config,
 * and a course id of 0 marks the slot empty. A click on the item image calls DoSelect, which
 * passes the slot to OnItemSelected and then clears the slot's red point and marks the linked
 * skill as checked. Selection is shown by goSelected: SetData always hides it and SetSelected
 * turns it on when the ids match. IsEmpty and IsSelected read the active state of these objects.
 */
using Game.Config;
using DraroTia;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlanItemDlg : MonoBehaviour
{
    public Image imgItem;
    public GameObject goSelected;
    public Text txtName;
    public Text txtType;
    public GameObject goEmpty;
    public GameObject goClose;

    /// <summary>
    /// 点击事件
    /// </summary>
    public Action<PlanItemDlg> OnItemSelected;

    public int Cid { get; private set; }

    public bool IsEmpty
    {
        get
        {
            return goEmpty.activeSelf;
        }
    }

    public bool IsSelected
    {
        get
        {
            return goSelected.activeSelf;
        }
    }

    private void Awake()
    {
        Button btn = imgItem.GetComponent<Button>();
        btn.onClick.AddListener(() => { DoSelect(true); });
    }

    public void SetData(int courseId,bool selected=false)
    {
        Cid = courseId;
        // Negative ids count as not empty but fill in no text.
        SetEmpty(Cid == 0);
        if (Cid > 0)
        {
            CourseInfo cInfo = Game.Config.ConfigMgr.Instance.GetCourseInfo(Cid);
            if (cInfo.category == (int)CourseType.ProToSkill)
            {

                Skill skill = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(cInfo.para);
                if(skill!=null)
                {
                    // Progress uses integer division. For example, Exp 45 of 120 gives 4500 / 120
                    // = 37, dropping the fraction.
                    txtType.text = string.Format("{0}级（{1}%）", skill.level, (skill.Exp * 100) / skill.Info.exp);
                    Game.Config.RankInfo rInfo = Game.Config.ConfigMgr.Instance.GetRankInfo(skill.Info.rank);
                    txtName.text = string.Format("<color=#{0}>{1}</color>", rInfo.color, cInfo.name);
                }
                else
                {
                    txtType.text = "找不到技能信息";
                }
                // The red point is only worked out for slots set up as unselected; selected slots
                // keep whatever red point they already had.
                if(!selected)
                {
                    Swift.Lib.Dbase d = new Swift.Lib.Dbase();
                    d.Add("gid", cInfo.para);
                    bool red = RedPointMgr.Instance.Perform(3071, d);
                    RedPointInfo info = ConfigMgr.Instance.GetRedPointInfo(3071);
                    // The red point's offset comes from the same config entry that is used to
                    // decide whether it shows.
                    RedPointHelper.Instance.SetRedPointActive(transform, red, new Vector2(info.dev_x, info.dev_y));
                }
            }
            else
            {
                txtName.text = cInfo.name;
                txtType.text = string.Format("增加{0}", CourseCataDefine.GetName(cInfo.category));
            }
        }
        // A caller that wants the highlight must call SetSelected after this.
        goSelected.SetActive(false);
        
    }

    public void SetSelected(int courseId)
    {
        // Passing 0 also highlights empty slots, since their Cid is 0.
        goSelected.SetActive(Cid == courseId);
    }

    public void SetEmpty(bool val)
    {
        // Either object may be unassigned. Each one is toggled only when present, and goClose
        // always takes the opposite state to goEmpty.
        if (goEmpty != null)
        {
            goEmpty.SetActive(val);
        }
        if (goClose != null)
        {
            goClose.SetActive(!val);
        }
    }

    private void DoSelect(bool val)
    {
        if (val)
        {
            if (OnItemSelected != null)
            {
                OnItemSelected(this);
            }
            //红点相关
            if (Cid == 1)
            {
                return;
            }
            if (RedPointHelper.Instance.HasRedPoint(transform))
            {
                RedPointHelper.Instance.HideRedPoint(transform);
                // The red point is hidden and the skill marked only once; later clicks find no red
                // point and skip SetKnown.
                SetKnown();
            }
        }               
    }

    private void SetKnown()
    {
        CourseInfo cInfo = Game.Config.ConfigMgr.Instance.GetCourseInfo(Cid);
        // Only skill-training courses carry a skill; other course kinds have nothing to mark.
        if (cInfo.category == (int)CourseType.ProToSkill)
        {
            Skill skill = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(cInfo.para);
            if (skill != null)
            {
                skill.IsCheck = true;
            }
        }
    }
}
