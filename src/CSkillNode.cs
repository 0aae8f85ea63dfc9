/*
 * Displays one combatant's skill chain and plays the skill cast animation. Init supplies two
 * dictionaries keyed by order, one of skill IDs and one of values shown on the arrows, plus an NPC
 * flag. SetData picks an order and rebuilds the row. DoSkill later finds the skill's position in
 * that same order's list. Start registers the single DoSkill CAct, timed from the skill image
 * tween's duration plus delay.
 */
using DG.Tweening;
using Game;
using Game.Config;
using Swift.Lib;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillActType
{
    public const int DoSkill = 1;
}

public class CSkillNode : CNode
{
    private GameObject skillItemPrefab;
    private GameObject skillArrowPrefab;
    private Transform skillContent;

    private Text skillTxt;
    private TweenAlpha skillImgTa;
    private TweenAlpha heroImgTa;
    private TweenAlpha skillTxtTa;
    private TweenPosition skillTxtTp;
    private CanvasGroup skillcg;

    private int curOrder;
    private Dictionary<int, List<int>> skillDic = new Dictionary<int, List<int>>();
    private Dictionary<int, List<int>> skillCombolDic = new Dictionary<int, List<int>>();

    private bool isNpc;

    private void Awake()
    {
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        this.skillContent = ctrlPair.GetCtrlComponent<Transform>("SkillLst");
        this.skillImgTa = ctrlPair.GetCtrlComponent<TweenAlpha>("SkillEffect");
        this.skillTxt = ctrlPair.GetCtrlComponent<Text>("SkillTxt");
        this.skillTxtTa = ctrlPair.GetCtrlComponent<TweenAlpha>("SkillTxt");
        this.heroImgTa = ctrlPair.GetCtrlComponent<TweenAlpha>("Icon");
        this.skillTxtTp = ctrlPair.GetCtrlComponent<TweenPosition>("SkillTxt");
        this.skillcg = ctrlPair.GetCtrlComponent<CanvasGroup>("SkillTxt");
        this.skillItemPrefab = Resources.Load("Prefabs/Ctrl/SkillItem") as GameObject;
        this.skillArrowPrefab = Resources.Load("Prefabs/Ctrl/SkillArrow") as GameObject;
    }

    protected override void Start()
    {
        CAct skillAct = new CAct(skillImgTa.duration + skillImgTa.delay);
        this.actDic.Add(SkillActType.DoSkill, skillAct);
    }

    public override void Init(params object[] args)
    {
        skillDic = (Dictionary<int, List<int>>)args[0];
        skillCombolDic = (Dictionary<int, List<int>>)args[1];

        isNpc = (bool)args[2];
    }

    public override void SetData(params object[] args)
    {
        curOrder = (int)args[0];

        GameObjectUtil.ClearChildren(skillContent);
        // Both dictionaries must contain curOrder, or the indexer throws. The combo list needs at
        // least skillLst.Count - 1 entries, because arrow i reads entry i - 1.
        var skillLst = skillDic[curOrder];
        var skillRankLst = skillCombolDic[curOrder];
        for (int i = 0; i < skillLst.Count; i++)
        {
            // An arrow goes before every item except the first. Three skills give item, arrow,
            // item, arrow, item, with the arrows using skillRankLst[0] and [1].
            if (i > 0)
            {//箭头
                var goArrow = GameObjectUtil.CreateItem(skillArrowPrefab, skillContent);
                SkillArrowCtrl arrowCtrl = goArrow.GetComponent<SkillArrowCtrl>();
                arrowCtrl.SetData(skillRankLst[i - 1]);
            }

            var skillID = skillLst[i];

            var goItem = GameObjectUtil.CreateItem(skillItemPrefab, skillContent);
            if (isNpc)
            {
                goItem.transform.localScale = new Vector3(-1, 1, 1);
            }
            SkillItemCtrl skillCtrl = goItem.GetComponent<SkillItemCtrl>();
            // Clicking an item opens the skill info dialog for the clicked ID. The null check
            // covers a shown dialog that lacks DlgSkillInfo.
            skillCtrl.SetData_ID(skillID, (sid) =>
            {
                //显示技能
                var go = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle);
                DlgSkillInfo dlgSkillInfo = go.GetComponent<DlgSkillInfo>();
                if (dlgSkillInfo != null)
                {
                    dlgSkillInfo.SetData_ID(sid, 0);
                }
            });
        }
    }

    public override void Clear()
    {
        base.Clear();
        this.skillDic.Clear();
        this.skillCombolDic.Clear();
        GameObjectUtil.ClearChildren(skillContent);
    }

    public void DoSkill(Action onComplete, params object[] args)
    {
        // DoAct is started before the text is built. Only onComplete reaches the CAct; args are
        // used only below.
        base.DoAct(SkillActType.DoSkill, onComplete);
        var skillId = (int)args[0];
        // hit is the skill's zero-based position in the current chain. Positions 1 and 2 get a
        // yellow and a red prefix. Position 0, or -1 for an ID not in the list, gets no prefix.
        var hit = skillDic[curOrder].IndexOf(skillId);
        skillTxt.text = hit == 1 ?
            "<color=yellow>『二连击』</color>" :
            (hit == 2 ? "<color=red>『三连击』</color>" : string.Empty);
        var skillInfo = ConfigMgr.Instance.GetSkillInfo(skillId);
        if (skillInfo != null)
        {
            var rankInfo = ConfigMgr.Instance.GetRankInfo(skillInfo.rank);
            if (rankInfo != null)
            {
                // The name is appended in its rank's color. If either config lookup returns null,
                // the text keeps only the prefix, which may be empty.
                skillTxt.text += string.Format("<color=#{0}>{1}</color>", rankInfo.color, skillInfo.name);
            }
        }

        skillImgTa.RePlay(true);
        heroImgTa.RePlay(true);
        skillTxtTa.RePlay(true);
        skillTxtTp.RePlay(true);
        // Each call reassigns this handler, so the CanvasGroup alpha follows the text's fade
        // value.
        skillTxtTa.onUpdate = (val) =>
        {
            skillcg.alpha = val;
        };
    }
}
