/*
 * Fills a skill detail popup from config data. SetData resolves a skill from a group id and a
 * level, then fills the name, rank, cost, level, bonuses, description, tags and any training
 * reward. It also shows the learned panel. SetData_ID, SetDataUnlearned and SetDataUnlocked all go
 * through SetData and then adjust the result. The buttons pass the stored group id and slot index
 * to the public event delegates and then hide the popup; a background click also hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.Config;
using System;
using DraroTia.Business;
using System.Collections.Generic;

public class DlgSkillInfo : MonoBehaviour {

    private Text txtName;
    private Text txtRank;
    private SkillItemCtrl skillCtrl;
    private Text txtCost;
    private Text txtLevel;
    private Text txtType;
    private Text txtAttack;
    private Text txtAgi;
    private Text txtStr;
    private Text txtMag;
    private Text txtDesc;
    private Text txtGuide;
    private Button btnTakeOff;
    private Button btnReplace;
    private Button btnClose;
    private Button btnLearn;
    private Button btnItem;
    private Text txtMaterialNum;
    private Image imgMaterial;
    private Image imgFrame;
    private GameObject learnedPanel;
    private GameObject unlearnedPanel;
    /// <summary>
    /// Set by SetDataUnlearned and read by OnBtnItem when the material icon is clicked.
    /// </summary>
    private int itemid;

    /// <summary>
    /// One image per child of "taglist", in child order. Image i shows the i-th tag from the skill
    /// label.
    /// </summary>
    private List<Image> tagImgList;

    /// <summary>
    /// The group id and slot index from the last SetData call; the button handlers pass them to the
    /// events.
    /// </summary>
    private int gid;
    private int sindex;

    public System.Action<int> OnTakeOffEvent;
    public System.Action<int,int> OnReplaceEvent;
    public System.Action<int> OnLearnEvent;
    public System.Action<int> OnItemEvent;

	// Use this for initialization
    void Awake() {
        UICtrlPair uip = GetComponent<UICtrlPair>();
        txtName = uip.GetCtrlComponent<Text>("name");
        txtRank = uip.GetCtrlComponent<Text>("rank");
        skillCtrl = uip.GetCtrlComponent<SkillItemCtrl>("icon");
        txtCost = uip.GetCtrlComponent<Text>("cost");
        txtLevel = uip.GetCtrlComponent<Text>("level");
        txtType = uip.GetCtrlComponent<Text>("type");
        txtAttack = uip.GetCtrlComponent<Text>("pattack");
        txtAgi = uip.GetCtrlComponent<Text>("pagi");
        txtStr = uip.GetCtrlComponent<Text>("pstr");
        txtMag = uip.GetCtrlComponent<Text>("pmag");
        txtDesc = uip.GetCtrlComponent<Text>("desc");
        txtGuide = uip.GetCtrlComponent<Text>("guide");
        btnTakeOff = uip.GetCtrlComponent<Button>("btntakeoff");
        btnReplace = uip.GetCtrlComponent<Button>("btnreplace");
        btnClose = uip.GetCtrlComponent<Button>("btnclose");
        btnTakeOff.onClick.AddListener(OnBtnTakeOff);
        btnReplace.onClick.AddListener(OnBtnReplace);
        btnClose.onClick.AddListener(OnBtnClose);

        learnedPanel = uip.GetCtrl("learnedpanel");
        unlearnedPanel = uip.GetCtrl("unlearnedpanel");
        btnLearn = uip.GetCtrlComponent<Button>("btnlearn");
        btnLearn.onClick.AddListener(OnBtnLearn);
        btnItem = uip.GetCtrlComponent<Button>("btnitem");
        txtMaterialNum = uip.GetCtrlComponent<Text>("materialnum");
        imgMaterial = uip.GetCtrlComponent<Image>("materialimage");
        imgFrame = uip.GetCtrlComponent<Image>("materialframe");
        EventTriggerListener.Get(uip.GetCtrl("bg")).onPointerClick.AddListener(delegate(PointerEventData d) {
            this.gameObject.SetActive(false);
        });

        //诀窍预览标签
        Transform taglist = uip.GetCtrlComponent<Transform>("taglist");
        tagImgList = new List<Image>();
        for (int i = 0; i< taglist.childCount; i++)
        {
            tagImgList.Add(taglist.GetChild(i).GetComponent<Image>());
        }

    }
    void Start()
    {
      
    }

    // Update is called once per frame
    void Update ()
    {
	
	}

    public void SetData(int skillgid, int index, int level = 1, bool hasFunc = false)
    {
        // Resets the panels on every call, so a popup reused after SetDataUnlearned shows the
        // learned view again.
        learnedPanel.SetActive(true);
        unlearnedPanel.SetActive(false);

        sindex = index;
        gid = skillgid;
        int skillid = ConfigHelper.GetSkillID(gid, level);
        SkillInfo info = ConfigMgr.Instance.GetSkillInfo(skillid);
        RankInfo rank = ConfigMgr.Instance.GetRankInfo(info.rank);
        txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, info.name);
        txtRank.text = string.Format("<color=#{0}>{1}</color>", rank.color, rank.name);
        skillCtrl.SetData_ID(skillid);
        // Vitality is shown in units of 100, rounded with Math.Round's default to-even rule. 350
        // becomes 4, but 250 becomes 2.
        txtCost.text = string.Format("施放真气：{0}格", (int)Math.Round(info.vitality / 100.0f));
        int maxlvl = ConfigHelper.GetHighestLvlInSkillGroup(gid);
        txtLevel.text = string.Format("武功等级：{0} / {1}", level, maxlvl);
        txtType.text = string.Format("武功类型：{0}", SkillCategoryDefine.GetName(info.category));

        SetProp(txtAttack, info.attack_ratio, "攻击加成：{0:F2}%");
        SetProp(txtAgi, info.agi_ratio, "兵器加成：{0:F2}%");
        SetProp(txtStr, info.str_ratio, "外功加成：{0:F2}%");
        SetProp(txtMag, info.magi_ratio, "内功加成：{0:F2}%");
        // Must come after the four SetProp calls because it reads the visibility they set.
        SetEmptyProp();

        txtDesc.text = info.desc;
        txtGuide.text = info.guide;

        // Take-off and replace only appear when hasFunc is true. SetDataUnlearned and
        // SetDataUnlocked never pass it, so they leave both buttons hidden.
        btnTakeOff.gameObject.SetActive(hasFunc);
        btnReplace.gameObject.SetActive(hasFunc);

        SetSkillTag(info.label);

        //在txtDesc中附带修炼收益信息
        CourseInfo cinfo = ConfigHelper.GetCourseByParam(gid);
        if (cinfo != null)
        {
            int rid = ConfigHelper.GetCourseReward(cinfo.id, level);
            if (rid > 0)
            {
                txtDesc.text += string.Format("\n\n<color=#cefbde>练功收益：{0}</color>", bnRewardHelper.GetRewardDesc(rid, "  "));
            }
        }

    }
    public void SetData_ID(int skillid, int index = 0, bool hasFunc = false)
    {
        SkillInfo skillinfo = ConfigMgr.Instance.GetSkillInfo(skillid);
        // The skill's grade is passed as the level, so SetData resolves back to the same skill
        // within its group.
        SetData(skillinfo.group, index, skillinfo.grade, hasFunc);
    }
    public void SetDataUnlearned(int skillgid, int index, int level = 1)
    {
        SetData(skillgid,index,level);

        learnedPanel.SetActive(false);
        unlearnedPanel.SetActive(true);

        // The listener is removed before it is added, so opening the unlearned view again keeps
        // one handler and one click opens the item dialog once.
        btnItem.onClick.RemoveListener(OnBtnItem);
        btnItem.onClick.AddListener(OnBtnItem);
        // The item id and needed count come from the group's skill-tree entry. Here own is the
        // player's current stuff count of that item.
        itemid = ConfigHelper.GetSkillTreeInfo(skillgid).item_id;
        ItemInfo item = ConfigMgr.Instance.GetItemInfo(itemid);
        imgMaterial.sprite = IconMgr.GetItem(item.icon.ToString());
        imgFrame.sprite = IconMgr.GetComFrame(item.rank.ToString());
        int own = bnCommonHelper.GetStuffCount(PlayerMgr.Instance.Player, ConfigHelper.GetSkillTreeInfo(skillgid).item_id);
        int need = ConfigHelper.GetSkillTreeInfo(skillgid).item_num;
        // Shows the owned count in red while it is below the needed count. For example, 3 owned of
        // 5 needed shows a red 3 with "/ 5".
        if (own < need)
        {
            txtMaterialNum.text = string.Format("<color=red>{0}</color> / {1}", own, need);
        }
        else
        {
            txtMaterialNum.text = string.Format("{0} / {1}",own, need);
        }
    }
    public void SetDataUnlocked(int skillgid, int index, int level = 1)
    {
        SetData(skillgid, index, level);

        // Looks up the same skill SetData used, because the name text has to be rebuilt with an
        // extra suffix after SetData wrote it.
        int skillid = ConfigHelper.GetSkillID(gid, level);
        SkillInfo info = ConfigMgr.Instance.GetSkillInfo(skillid);
        RankInfo rank = ConfigMgr.Instance.GetRankInfo(info.rank);

        txtName.text = string.Format("<color=#{0}>{1}</color><color=white>(未解锁)</color>", rank.color, info.name);
    }
    /// <summary>
    /// Ratios are stored in tenths of a percent: 125 displays as 12.50. A ratio of zero or less
    /// hides the line.
    /// </summary>
    private void SetProp(Text txt, int ratio, string format)
    {
        if (ratio > 0)
        {
            txt.text = string.Format(format, ratio / 10.0f);
            txt.gameObject.SetActive(true);
        }
        else
        {
            txt.gameObject.SetActive(false);
        }
    }
    private void SetEmptyProp()
    {
        // When all four bonus lines are hidden, the attack line is reused to show a placeholder
        // text.
        if (txtAttack.gameObject.activeSelf || txtAgi.gameObject.activeSelf || txtStr.gameObject.activeSelf || txtMag.gameObject.activeSelf)
            return;
        txtAttack.text = "无";
        txtAttack.gameObject.SetActive(true);
    }
    private void SetSkillTag(string StrTag)
    {
        try
        {
            // The label is a '#'-separated list of tag ids. "3#0#5" shows tag 3 on image 0, hides
            // image 1, shows tag 5 on image 2 and hides any further images.
            List<int> tags = ConfigHelper.SplitToIntList(StrTag, '#');
            for (int i = 0; i < tagImgList.Count; i++)
            {
                if (i < tags.Count && tags[i] > 0)
                {
                    tagImgList[i].gameObject.SetActive(true);                    
                    tagImgList[i].sprite = IconMgr.GetSkillTag(tags[i].ToString());
                }
                else
                {
                    tagImgList[i].gameObject.SetActive(false);
                }
            }
        }
        catch
        {
        }
    }

    private void OnBtnTakeOff()
    {
        if (OnTakeOffEvent != null)
            OnTakeOffEvent(sindex);
        gameObject.SetActive(false);
    }

    private void OnBtnReplace()
    {
        if (OnReplaceEvent != null)
            OnReplaceEvent(gid, sindex);
        gameObject.SetActive(false);
    }

    private void OnBtnClose()
    {
        gameObject.SetActive(false);
    }

    private void OnBtnLearn()
    {
        if (OnLearnEvent != null)
            OnLearnEvent(gid);
        gameObject.SetActive(false);
    }

    private void OnBtnItem()
    {
        // Opens the item info dialog for the material item stored by the last SetDataUnlearned
        // call.
        GameObject window = DlgMgr.Instance.ShowDlg("CommonInfo/DlgItemInfo", DlgGroup.Middle, null);
        if (window != null)
        {
            DlgItemInfo dlgiteminfo = window.GetComponent<DlgItemInfo>();
            dlgiteminfo.SetData_Info(itemid, string.Empty);
        }
    }

}
