/*
 * Displays one skill cell in one of three modes: by skill config id, by skill group id with a
 * level, or by an owned skill's token. Each SetData method records its mode in CurMode and stores
 * the key and its own click callback. It then fills the head icon, rank frame, level text and
 * optional category image, and throws when the config or instance is missing. A click on the frame
 * calls the callback for the most recent mode with that mode's key.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using DraroTia;
using Game.Config;
using Swift.Lib;

public class SkillItemCtrl : MonoBehaviour {
	Image imgHead;
	Button btnFrame;
	Text txtLevel;
    GameObject goRedpoint;
    Image imgCata;

    int sid;
	int gid;//技能组ID
	string token;

    /// <summary>
    /// On a click, only the callback that matches CurMode is invoked. Callbacks left over from
    /// earlier calls in other modes stay set but are ignored.
    /// </summary>
    public Action<int> OnClickEvent_ID;

    public Action<int> OnClickEvent_Tmp;

    public Action<string> OnClickEvent_Ins;

    /// <summary>
    /// 1 is the config id, 2 the group id and 3 the instance token. Before any SetData, a click
    /// takes the id branch, which does nothing while OnClickEvent_ID is null.
    /// </summary>
    private int CurMode = 1;

    #region 属性

    public string skillToken { 
        get {
            return this.token;
        }
    }

    public int skillGid
    {
        get { 
            return this.gid;
        }
    }

    #endregion

    private void Awake()
    {
        UICtrlPair uipair = GetComponent<UICtrlPair>();
        this.imgHead = uipair.GetCtrlComponent<Image>("head");
        this.btnFrame = uipair.GetCtrlComponent<Button>("frame");
        this.txtLevel = uipair.GetCtrlComponent<Text>("level");

        this.btnFrame.onClick.AddListener(OnBtnFrameClick);
        this.goRedpoint = uipair.GetCtrl("redpoint");
        // The category image is optional, so every SetData checks it for null before use.
        imgCata = uipair.GetCtrlComponent<Image>("cata"); 
    }

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    // 技能ID
    public void SetData_ID(int skillid, Action<int> clickevent = null)
    {
        CurMode = 1;

        sid = skillid;

        this.OnClickEvent_ID = clickevent;

        SkillInfo skillInfo = ConfigMgr.Instance.GetSkillInfo(sid);
        if (null == skillInfo)
        {
            throw new Exception(string.Format("找不到技能配置信息{0}", sid));
        }

        //设置图片        
        this.imgHead.sprite = IconMgr.GetSkill(skillInfo.icon.ToString());
        this.btnFrame.image.sprite = IconMgr.GetHeroFrame(skillInfo.rank.ToString());
        // In id mode the level text always comes from config and is shown.
        this.txtLevel.gameObject.SetActive(true);
        this.txtLevel.text = string.Format("{0}级", skillInfo.grade);

        if (imgCata != null)
        {
            imgCata.sprite = IconMgr.GetCamp(skillInfo.category.ToString());
        }
    }

 
    //设置技能模板ID
    public void SetData_Tmp(int tmp_id, int level, Action<int> clickevent = null)
    {
        CurMode = 2;

        gid = tmp_id;

        this.OnClickEvent_Tmp = clickevent;

        SkillInfo skillInfo = ConfigHelper.GetSkillGroupInfo(gid);
        if (null == skillInfo)
        {
            throw new Exception(string.Format("找不到技能配置信息{0}", gid));
        }
        //设置图片        
        this.imgHead.sprite = IconMgr.GetSkill(skillInfo.icon.ToString());
        this.btnFrame.image.sprite = IconMgr.GetHeroFrame(skillInfo.rank.ToString());


        // A level of 0 or less hides the level text rather than showing a zero level.
        this.txtLevel.gameObject.SetActive(level > 0);
        if (level > 0)
        {
            this.txtLevel.text = string.Format("{0}级", level);
        }

        if (imgCata != null)
        {
            imgCata.sprite = IconMgr.GetCamp(skillInfo.category.ToString());
        }
    }

    //设置实例化源token
    public void SetData_Ins(string ins_token, int level, Action<string> clickevent)
    {
        CurMode = 3;
        token = ins_token;

        this.OnClickEvent_Ins = clickevent;

        // The instance comes from the current player's skill manager. Icon and rank come from its
        // SkillInfo, while the shown level is the caller's argument.
        Skill skill = PlayerMgr.Instance.Player.SkillMgr.Query(token);
        if (skill == null)
        {
            throw new Exception(string.Format("找不到该技能{0}", token));
        }


        SkillInfo skillInfo = skill.Info;

        //设置图片        
        this.imgHead.sprite = IconMgr.GetSkill(skillInfo.icon.ToString());
        this.btnFrame.image.sprite = IconMgr.GetHeroFrame(skillInfo.rank.ToString());

        this.txtLevel.gameObject.SetActive(level > 0);
        if (level > 0)
        {
            this.txtLevel.text = string.Format("{0}级", level);
        }

        if (imgCata != null)
        {
            imgCata.sprite = IconMgr.GetCamp(skillInfo.category.ToString());
        }
    }

    public void SetRaycastTarget(bool enable) {        
        // With raycastTarget off, the frame image stops receiving pointer hits.
        this.btnFrame.image.raycastTarget = enable;
    }

    public void SetRedPoint(bool active) {
        // The red dot is optional; without it this call does nothing.
        if (this.goRedpoint == null) {
            return;
        }
        this.goRedpoint.SetActive(active);
    }

    private void OnBtnFrameClick() {

        // A null callback for the active mode turns the click into a no-op.
        switch (CurMode)
        {
            case 1:
                if (OnClickEvent_ID == null) {
                    return;
                }
                OnClickEvent_ID(sid);
                break;
            case 2:

                if (OnClickEvent_Tmp == null)
                {
                    return;
                }
                OnClickEvent_Tmp(gid);
                break;
            case 3:
                if (OnClickEvent_Ins == null)
                {
                    return;
                }
                OnClickEvent_Ins(token);
                break;
            default:
                break;
        }
    }

}
