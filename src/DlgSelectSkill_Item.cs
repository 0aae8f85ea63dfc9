/*
 * Renders one candidate row in the skill picker. SetData shows the skill's rank-colored name, its
 * category and vitality cost, its icon, and either a wear button or a replace group. When a
 * triggering skill is given, the row also shows the chance that it triggers this one. Both buttons
 * pass the row's skill to the callback from DlgSelectSkill, and the icon opens the skill info
 * dialog.
 */
using DG.Tweening;
using Game.Config;

using Google.Protobuf;
using Google.Protobuf.Collections;

using LitJson;

using DraroTia.Business;

using DraroTia;
using DraroTia.Battle;

using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 选择武功Item,一种武功
/// </summary>
public class DlgSelectSkill_Item : MonoBehaviour
{
    private SkillItemCtrl icon;

    private Text txtName;
    private Text txtType;

    private GameObject goReplace;
    private HeroItemCtrl hero;
    private Button btnReplace;
    private Button btnWear;
    /// <summary>
    /// 触发武功
    /// </summary>
    private GameObject triggerOb;

    /// <summary>
    /// Public so DlgSelectSkill.FilterList can read the row's category.
    /// </summary>
    public Skill skill;

    private Action<Skill> OnSelected;

    void Awake()
    {
        UICtrlPair pair = this.GetComponent<UICtrlPair>();


        txtName = pair.GetCtrlComponent<Text>("name");
        txtType = pair.GetCtrlComponent<Text>("type");
        icon = pair.GetCtrlComponent<SkillItemCtrl>("icon");

        goReplace = pair.GetCtrl("replace");
        hero = pair.GetCtrlComponent<HeroItemCtrl>("hero");
        
        btnReplace = pair.GetCtrlComponent<Button>("btnreplace");
        btnReplace.onClick.AddListener(this.OnBtnClick);
        
        btnWear = pair.GetCtrlComponent<Button>("btnwear");
        btnWear.onClick.AddListener(this.OnBtnClick);

        triggerOb = pair.GetCtrl("triggerOb");
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetData(Skill s, int index, Action<Skill> callback, bool showOwner = true, int preskill = 0)
    {
        this.skill = s;
        this.OnSelected = callback;

        RankInfo rank = ConfigMgr.Instance.GetRankInfo(s.Info.rank);
        txtName.text = string.Format("<color=#{0}>{1}</color>", rank.color, s.Info.name);
        // Vitality is divided by 100 in integer math, so a stored 250 shows as 2.
        txtType.text = string.Format("{0}、{1}真气", SkillCategoryDefine.GetName( s.Info.category), s.Info.vitality / 100);

        icon.SetData_ID(s.GetSkillID(0), new Action<int>(OnIconClick));

        // The replace group shows only for a used skill when the picker asks for owners; otherwise
        // even a used skill gets the wear button.
        if (s.Used && showOwner)
        {
            this.goReplace.SetActive(true);


            this.btnWear.gameObject.SetActive(false);
        }
        else
        {
            goReplace.SetActive(false);

            this.btnWear.gameObject.SetActive(true);
        }

        //如果有触发武功显示触发武功概率
        if (preskill > 0)
        {
            this.triggerOb.gameObject.SetActive(true);
            // Slot index 2 passes a rate of 1.0 to the chance calculation, and every other slot
            // passes 0.8.
            float rate = index == 2 ? 1.0f : 0.8f;
            int prob = BattleCalc.CalcSkillProb_Gid(preskill, skill.gid, rate);
            // The result is read as hundredths of a percent, so a prob of 1234 shows as 12.34%;
            // triggerOb must have a child named Rate carrying a Text.
            this.triggerOb.transform.Find("Rate").GetComponent<Text>().text = string.Format("{0:F2}%", prob / 100.0f);
        }
        else
        {
            this.triggerOb.gameObject.SetActive(false);
        }
    }

    private void OnBtnClick()
    {
        if (this.OnSelected == null) return;

        this.OnSelected(this.skill);
    }

    //点击图标
    private void OnIconClick(int id)
    {
        GameObject goSkillDlg = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle, null);

        DlgSkillInfo info = goSkillDlg.GetComponent<DlgSkillInfo>();

        if (info != null)
        {
            // Opens the info for this row's skill through GetSkillID(0), the same ID given to the
            // icon in SetData, rather than through the id argument.
            info.SetData_ID(skill.GetSkillID(0), 0, false);
        }
    }
}
