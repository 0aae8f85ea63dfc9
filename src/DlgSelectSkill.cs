/*
 * Shows a picker for one skill slot. Either SetData_* method records the slot index, the current
 * skill group id and the caller's handler, and fills the header, showing the unarmed hint when the
 * id is not positive. It then rebuilds the row list from the player's skills and applies whichever
 * filter toggle is on. The two entry points differ in sort mode and in whether rows for used
 * skills show a replace group. Rows are kept in lstItems so filtering can hide or show them
 * without rebuilding, and picking a row hides the dialog and reports the slot index and skill
 * token.
 */
using DG.Tweening;
using Game.Config;

using Google.Protobuf;
using Google.Protobuf.Collections;

using LitJson;

using DraroTia.Business;

using DraroTia;

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择武功,一个武功栏位
/// </summary>
public class DlgSelectSkill : MonoBehaviour
{

    private Text txtName;
    private Text txtType;
    private Text txtUnarm;
    private SkillItemCtrl icon;
    private Button btnClose;

    private GameObject goItem;
    private Transform tfContainer;

    private Text txtEmptyHint;

    private GameObject goFilter;
    /// <summary>
    /// Filter toggles in child order; index 0 means show all, and indices 1 to 4 map to skill
    /// categories in FilterList.
    /// </summary>
    private List<Toggle> lstFilters;


    /// <summary>
    /// Skill group id currently in the slot; 0 or less means the slot is empty.
    /// </summary>
    private int gid;
    private int index;

    /// <summary>
    /// Passed to every row; when false, used skills still show the wear button instead of the
    /// replace group.
    /// </summary>
    private bool showOwner;


    /// <summary>
    /// Group id of the skill that may trigger this one; rows show a trigger chance only when it is
    /// positive.
    /// </summary>
    private int preSkillG;

    /// <summary>
    /// 1 puts used skills first, 0 groups by category; see CompareSkill.
    /// </summary>
    private int SortMode = 0;

    private Action<int,string> OnSelectEvent;

    void Awake()
    {
        // Created here because LoadSkillList and FilterList use it without a null check, so Awake
        // must run before either SetData method.
        lstItems = new List<DlgSelectSkill_Item>();
 
        UICtrlPair pair = this.GetComponent<UICtrlPair>();
        txtName = pair.GetCtrlComponent<Text>("name");
        txtType = pair.GetCtrlComponent<Text>("type");
        txtUnarm = pair.GetCtrlComponent<Text>("unarm");
        icon = pair.GetCtrlComponent<SkillItemCtrl>("icon");

        btnClose = pair.GetCtrlComponent<Button>("btnclose");
        btnClose.onClick.AddListener(this.OnBtnClose);


        goItem = pair.GetCtrl("item");
        goItem.SetActive(false);

        tfContainer = pair.GetCtrlComponent<Transform>("container");

        txtEmptyHint = pair.GetCtrlComponent<Text>("txtemptyhint");


        goFilter = pair.GetCtrl("gofilter");
        lstFilters = new List<Toggle>();
        Toggle tg = null;
        // Every child of the filter root must carry a Toggle, and each one calls OnFilterChange.
        for (int i = 0; i < goFilter.transform.childCount; i++)
        {
            tg = goFilter.transform.GetChild(i).GetComponent<Toggle>();
            tg.onValueChanged.AddListener(this.OnFilterChange);
            lstFilters.Add(tg);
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


    //第一个武功栏位
    public void SetData_Hero(int Cata, int pre, int skillindex, int skillgid, List<int> gidFilter, Action<int,string> selectedEvent)
    {
        this.gid = skillgid;
        this.index = skillindex;

        this.OnSelectEvent = selectedEvent;


        this.showOwner = true;


        // Mode 1 lists skills already in use first.
        SortMode = 1;


        preSkillG = pre;


        if (gid > 0)
        {
            txtName.gameObject.SetActive(true);
            icon.gameObject.SetActive(true);
            txtUnarm.gameObject.SetActive(false);

            SkillInfo info = ConfigHelper.GetSkillGroupInfo(gid);

            RankInfo rank = ConfigMgr.Instance.GetRankInfo(info.rank);
            txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, info.name);


            txtType.text = SkillCategoryDefine.GetName(info.category);


            // The icon opens the info dialog only when the player owns the group; otherwise it
            // shows the group's template with no click handler.
            Skill skill = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(gid);

            if (skill != null)
            {
                icon.SetData_ID(skill.GetSkillID(0), new Action<int>(this.OnIconClick));
            }
            else
            {
                icon.SetData_Tmp(gid, 0, null);
            }
        }
        else
        {
            txtName.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);

            txtUnarm.gameObject.SetActive(true);
        }

        // Passing -1 loads all categories; category narrowing is left to the filter toggles
        // applied by FilterList below.
        this.LoadSkillList(-1, gidFilter);

        goFilter.SetActive(true);

        // Runs after the list is rebuilt so toggle state left from an earlier opening still
        // applies to the new rows.
        FilterList();
    }

    //特殊单手普通武功、特殊双手普通武功
    public void SetData_Normal(int skillindex, int pre, int skillgid, List<int> gidFilter, Action<int,string> selectedEvent)
    {
        this.gid = skillgid;
        this.index = skillindex;

        this.OnSelectEvent = selectedEvent;


        this.showOwner = false;

        // Mode 0 groups the list by category.
        SortMode = 0;


        preSkillG = pre;


        if (gid > 0)
        {
            txtName.gameObject.SetActive(true);
            icon.gameObject.SetActive(true);
            txtUnarm.gameObject.SetActive(false);

            SkillInfo info = ConfigHelper.GetSkillGroupInfo(gid);

            RankInfo rank = ConfigMgr.Instance.GetRankInfo(info.rank);
            txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, info.name);
            txtType.text = SkillCategoryDefine.GetName(info.category);

            Skill skill = PlayerMgr.Instance.Player.SkillMgr.GetSkill_gid(gid);

            if (skill != null)
            {
                icon.SetData_ID(skill.GetSkillID(0), new Action<int>(this.OnIconClick));
            }
            else
            {
                icon.SetData_Tmp(gid, 0, null);
            }
        }
        else
        {
            txtName.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);

            txtUnarm.gameObject.SetActive(true);
        }

        this.LoadSkillList(-1, gidFilter);

        goFilter.SetActive(true);

        FilterList();
    }




    /// <summary>
    /// A Cata below 0 keeps every skill, while 0 or more keeps that category plus Native. Skills
    /// marked priv and any whose group id is in gidFilter are always left out, and gidFilter must
    /// not be null.
    /// </summary>
    private void LoadSkillList(int Cata, List<int> gidFilter)
    {
        GameObjectUtil.ClearChildren(tfContainer);

        lstItems.Clear();

        List<Skill> lst = new List<Skill>();

        foreach (Skill sk in PlayerMgr.Instance.Player.SkillMgr.Values)
        {
            if (sk.priv) continue;

            if (gidFilter.Contains(sk.gid)) continue;

            if (Cata < 0)
            {
                lst.Add(sk);
            }
            else
            {
                if (sk.Info.category == (int)ESkillCategory.Native || sk.Info.category == Cata)
                {
                    lst.Add(sk);
                }
            }
        }


        // With nothing to show, the hint explains why and the method returns before sorting or
        // resetting the scroll position.
        if (lst.Count == 0)
        {
            if (Cata >= 0)
            {
                this.txtEmptyHint.text = string.Format("当前没有【{0}】、【奇术】武功", SkillCategoryDefine.GetName( Cata));
            }
            else
            {
                this.txtEmptyHint.text = "没有武功可用";
            }
            
            this.txtEmptyHint.gameObject.SetActive(true);
            return;
        }
        else
        {
            this.txtEmptyHint.gameObject.SetActive(false);
        }




        lst.Sort(CompareSkill);


        for (int i = 0; i < lst.Count; i++)
        {
            AddListItem(lst[i]);
        }

        Vector2 pos = tfContainer.localPosition;
        pos.y = 0.0f;
        tfContainer.localPosition = pos;
    }

    private void AddListItem(Skill sk)
    {
        GameObject goItem = GameObjectUtil.CreateItem(this.goItem, this.tfContainer);

        DlgSelectSkill_Item script = goItem.GetComponent<DlgSelectSkill_Item>();

        if (script != null)
        {
            script.SetData(sk, this.index, this.OnSelected, this.showOwner, preSkillG);

            // Only rows that carry the item script are tracked, so FilterList never touches other
            // children.
            lstItems.Add(script);
        }
    }

    private void OnIconClick(int sid)
    {
        GameObject goSkillDlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle, null);

        DlgSkillInfo info = goSkillDlg.GetComponent<DlgSkillInfo>();

        if (info != null)
        {
            info.SetData_ID(sid, 0,false);
        }

    }


    private void FilterList()
    {
        int sc = -1;

        // Starts at 1 so the first toggle leaves sc at -1 and shows every row, and the loop stops
        // at the first toggle found on; with toggle 2 on, sc becomes Heroized and only Heroized
        // rows stay active.
        for (int i = 1; i < lstFilters.Count; i++)
        {
            if (lstFilters[i].isOn)
            {
                switch (i)
                {
                    case 1:
                        sc = (int)ESkillCategory.Light;
                        break;
                    case 2:
                        sc = (int)ESkillCategory.Heroized;
                        break;
                    case 3:
                        sc = (int)ESkillCategory.Chivalrous;
                        break;
                    case 4:
                        sc = (int)ESkillCategory.Native;
                        break;
                    default:
                        sc = -1;
                        break;
                }
                break;
            }
        }


        for (int i = 0; i < lstItems.Count; i++)
        {
            // -1 means no category filter; a toggle index past 4 also falls back to showing all
            // rows.
            if (sc == -1)
            {
                lstItems[i].gameObject.SetActive(true);
            }
            else
            {
                lstItems[i].gameObject.SetActive(lstItems[i].skill.Info.category == sc);
            }
        }
    }

    private void OnSelected(Skill sk)
    {
        this.gameObject.SetActive(false);

        if (this.OnSelectEvent == null) return;


        this.OnSelectEvent(this.index, sk.Token);
    }

    private void OnBtnClose()
    {
        this.gameObject.SetActive(false);
    }


    private void OnFilterChange(bool val)
    {
        // Reacting only when a toggle turns on means a toggle switching off does not refilter by
        // itself.
        if (val)
            FilterList();
    }


    /// <summary>
    /// 按武功栏位获取排序方法
    /// </summary>
    private int CompareSkill(Skill a,Skill b)
    {
        // Mode 1 orders used before unused, then rank from high to low, so a used rank 2 skill
        // comes before an unused rank 5 one.
        if (SortMode == 1)
        {
            if (a.Used == b.Used)
            {
                return b.Info.rank.CompareTo(a.Info.rank);
            }
            else
            {
                return a.Used ? -1 : 1;
            }
        }
        else
        {
            // Mode 0 orders by category ascending first, and rank only breaks ties.
            int rc = a.Info.category.CompareTo(b.Info.category);
            if (rc != 0) return rc;

            //按rank降序排列
            return -a.Info.rank.CompareTo(b.Info.rank);
        }
    }

    /// <summary>
    /// Rows made by the last LoadSkillList call; it is cleared together with the container's
    /// children so it matches what is on screen.
    /// </summary>
    List<DlgSelectSkill_Item> lstItems;
}
