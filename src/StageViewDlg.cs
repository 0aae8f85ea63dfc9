/*
 * Shows a stage preview dialog: it fills the stage texts, one hero card per stage NPC with
 * matching name and skill slots, and one reward item per configured bonus entry. It starts a
 * battle against those NPCs from the preview. SetData must run with a non-null stage before the
 * battle button is used, because OnBattle reads the stored stageInfo. Clicks on hero cards and
 * skill icons open tip and skill-info dialogs built from the NPC's fight config. OnBattle runs the
 * whole battle at once, adds the stage id and type to the report, passes it to BattleDlg and hides
 * this dialog.
 */
using Game.Config;
using DraroTia;
using DraroTia.Battle;
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StageViewDlg : MonoBehaviour
{
    private Text stageTxt;
    private Text nameTxt;
    private Text descTxt;

    private GameObject heroPrefab;
    private Transform heroContent;

    private GameObject bonusPrefab;
    private Transform bonusContent;
    private Transform tsNameList;
    private Transform tsSkillList;

    private StageInfo stageInfo;

    /// <summary>
    /// Controls are looked up by their child names through UICtrlPair. The two item prefabs are
    /// loaded once here and are later copied for every list rebuild in SetData.
    /// </summary>
    void Awake()
    {
        UICtrlPair ctrl = this.GetComponent<UICtrlPair>();
        
         this.stageTxt = ctrl.GetCtrlComponent<Text>("StageTxt");
         this.nameTxt = ctrl.GetCtrlComponent<Text>("NameTxt");
         this.descTxt = ctrl.GetCtrlComponent<Text>("DescTxt");
        
         this.heroContent = ctrl.GetCtrlComponent<Transform>("HeroLst");
         this.bonusContent = ctrl.GetCtrlComponent<Transform>("BonusLst");
         this.tsNameList = ctrl.GetCtrlComponent<Transform>("namelist");
         this.tsSkillList = ctrl.GetCtrlComponent<Transform>("skilllist");


        ctrl.GetCtrlComponent<Button>("BattleBtn").onClick.AddListener(OnBattle);
        ctrl.GetCtrlComponent<Button>("CloseBtn").onClick.AddListener(() => { this.gameObject.SetActive(false); });

        this.heroPrefab = ABResMgr.LoadMainAsset<GameObject>("HeroItem");
        this.bonusPrefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");
    }

    /// <summary>
    /// Rebuilds both lists from scratch on each call, so calling it again for another stage leaves
    /// no old hero or bonus items behind. The stage is stored for OnBattle.
    /// </summary>
    public void SetData(StageInfo stageInfo)
    {
        // A null stage returns here and leaves the previous stage on screen, and its battle.
        if (stageInfo == null) return;
        this.stageInfo = stageInfo;
        this.stageTxt.text = stageInfo.process_desc;
        this.nameTxt.text = stageInfo.name;
        this.descTxt.text = stageInfo.desc.Replace("\\n", "\n");

       GameObjectUtil.ClearChildren(heroContent);
       // The name and skill lists hold three fixed slots named "0", "1" and "2". Slots at or
       // beyond the NPC count are hidden. For example, with two NPCs, slots 0 and 1 are shown and
       // slot 2 is hidden.
       for (int i = 0; i < 3; i++)
       {
           SetNameActive(i, i < stageInfo.Npcs.Count);
           SetSkillListActive(i, i < stageInfo.Npcs.Count);
       }
       for (int i = 0; i < stageInfo.Npcs.Count; i++)
        {
            GameObject heroItemObj = GameObjectUtil.CreateItem(this.heroPrefab, this.heroContent);
            // Setting the pivot to bottom centre makes the 1.2 scaling of a chief card grow upward
            // and sideways from its bottom edge.
            heroItemObj.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.0f);

            HeroItemCtrl heroItemCtrl = heroItemObj.GetComponent<HeroItemCtrl>();
            heroItemCtrl.SetNpc_Tmp(stageInfo.Npcs[i], OnHeroItemClick);

            // When the NPC config is missing, the card still appears, but its name and skill slots
            // keep whatever they showed before.
            NpcInfo npcInfo = ConfigMgr.Instance.GetNpcInfo(stageInfo.Npcs[i]);
            if (npcInfo != null)
            {
                if (npcInfo.chief == 1)
                {
                    heroItemObj.transform.localScale *= 1.2f;
                    heroItemCtrl.SetState(HeroItemState.Chief);
                }

                SetName(i, npcInfo.name);
                SetSkillList(i, npcInfo);
            }
        }

        GameObjectUtil.ClearChildren(bonusContent);
        foreach (var bonusItem in stageInfo.bonusDic)
        {
            int type = bonusItem.Key;
            List<int[]> idNumLst = bonusItem.Value;
            for (int j = 0; j < idNumLst.Count; j++)
            {
                GameObject bonusItemObj = GameObjectUtil.CreateItem(this.bonusPrefab, this.bonusContent);
                BonusCtrl bonusCtrl = bonusItemObj.GetComponent<BonusCtrl>();
                // Each reward entry is {count, id}; the reward type comes from the dictionary key,
                // so one key can yield several items.
                bonusCtrl.SetData(type, idNumLst[j][0], idNumLst[j][1], string.Empty, HeroItemState.Normal);
            }
        }
    }

    /// <summary>
    /// The slot is found by the child named with the index digit, so index must match an existing
    /// slot name.
    /// </summary>
    void SetName(int index, string name)
    {
        tsNameList.Find(index.ToString()).GetComponent<Text>().text = name;
    }

    void SetNameActive(int index, bool active)
    {
        tsNameList.Find(index.ToString()).gameObject.SetActive(active);
    }

    /// <summary>
    /// Each of the three skill icons s1 to s3 is filled and shown only when its skill id from the
    /// NPC's fight config is positive. A zero id hides the icon without calling SetData_ID, so a
    /// hidden icon keeps its earlier data.
    /// </summary>
    void SetSkillList(int index, NpcInfo info)
    {
        Transform tsSkill = tsSkillList.Find(index.ToString());
       
        FightInfo fightInfo = ConfigMgr.Instance.GetFightInfo(info.fight_id);
        SkillItemCtrl skillCtrl = tsSkill.Find("s1").GetComponent<SkillItemCtrl>();
        if(fightInfo.skill_1 > 0)
        {
            skillCtrl.SetData_ID(fightInfo.skill_1, OnSkillItemClick);
        }
        skillCtrl.gameObject.SetActive(fightInfo.skill_1 > 0);

        skillCtrl = tsSkill.Find("s2").GetComponent<SkillItemCtrl>();
        if (fightInfo.skill_2 > 0)
        {
            skillCtrl.SetData_ID(fightInfo.skill_2, OnSkillItemClick);
        }
        skillCtrl.gameObject.SetActive(fightInfo.skill_2 > 0);

        skillCtrl = tsSkill.Find("s3").GetComponent<SkillItemCtrl>();
        if (fightInfo.skill_3 > 0)
        {
            skillCtrl.SetData_ID(fightInfo.skill_3, OnSkillItemClick);
        }
        skillCtrl.gameObject.SetActive(fightInfo.skill_3 > 0);
    }

    void SetSkillListActive(int index, bool active)
    {
        tsSkillList.Find(index.ToString()).gameObject.SetActive(active);
    }

    void OnSkillItemClick(int sid)
    {
        GameObject dlgObj = DlgMgr.Instance.ShowDlg("CommonInfo/DlgSkillInfo", DlgGroup.Middle);
        DlgSkillInfo skillDlg = dlgObj.GetComponent<DlgSkillInfo>();
        if (skillDlg != null)
        {
            skillDlg.SetData_ID(sid, 0, false);
        }
    }

    /// <summary>
    /// Builds a multi-line stat text for the clicked NPC. The first line is always present and uses
    /// hp. Each further stat line is added only when that stat is above zero, so zero stats are
    /// left out. The tip is placed at the card's "frame" child.
    /// </summary>
    void OnHeroItemClick(int id, HeroItemCtrl ctrl)
    {
        NpcInfo npcInfo = ConfigMgr.Instance.GetNpcInfo(id);
        FightInfo fightInfo = ConfigMgr.Instance.GetFightInfo(npcInfo.fight_id);
        string desc = string.Format("  气血：{0}\n", fightInfo.hp);
        if (fightInfo.attack > 0)
        {
            desc += string.Format("  攻击：{0}\n", fightInfo.attack);
        }
        if (fightInfo.defend > 0)
        {
            desc += string.Format("  防御：{0}\n", fightInfo.defend);
        }
        if (fightInfo.agi > 0)
        {
            desc += string.Format("  兵器：{0}\n", fightInfo.agi);
        }
        if (fightInfo.str > 0)
        {
            desc += string.Format("  外功：{0}\n", fightInfo.str);
        }
        if (fightInfo.mag > 0)
        {
            desc += string.Format("  内功：{0}\n", fightInfo.mag);
        }
        if (fightInfo.weapon_resistance > 0)
        {
            desc += string.Format("  兵器免伤：{0}\n", fightInfo.weapon_resistance);
        }
        if (fightInfo.surgery_resistance > 0)
        {
            desc += string.Format("  外功免伤：{0}\n", fightInfo.surgery_resistance);
        }
        if (fightInfo.magic_resistance > 0)
        {
            desc += string.Format("  内功免伤：{0}\n", fightInfo.magic_resistance);
        }
        GameObject dlgObj = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle);
        TipDlg tipDlg = dlgObj.GetComponent<TipDlg>();
        tipDlg.SetData(npcInfo.name, desc, ctrl.transform.Find("frame"));
    }

    /// <summary>
    /// Only the player's current hero token is sent, against the stage NPC ids turned into strings.
    /// A missing player does nothing.
    /// </summary>
    void OnBattle()
    {
        PlayerData playerData = PlayerMgr.Instance.Player;
        if (playerData == null) return;

        List<string> heroTokenList = new List<string>();
        heroTokenList.Add(playerData.HeroMgr.GetHeroToken());

        List<string> npcStrings = new List<string>();
        for (int i = 0; i < this.stageInfo.Npcs.Count; i++)
        {
            npcStrings.Add(this.stageInfo.Npcs[i].ToString());
        }

        Battle battle = BattleMgr.NewBattle(PlayerMgr.Instance.Player, heroTokenList, npcStrings, true, true);
        // The battle is run to the end before its report is read, so the report passed to
        // BattleDlg is already complete.
        battle.RunBattle();

        Dbase bReportDBase = battle.report.GetData();
        bReportDBase.Add("stageId", this.stageInfo.id);
        bReportDBase.Add("stageType", this.stageInfo.type);

        LogHelper.Log(bReportDBase.ToString());

        GameObject dlgObj = DlgMgr.Instance.ShowDlg("BattleDlg", DlgGroup.Middle);
        BattleDlg battleDlg = dlgObj.GetComponent<BattleDlg>();
        battleDlg.SetData(bReportDBase);

        // The preview is hidden after the battle dialog opens, so closing the battle dialog does
        // not return to it.
        this.gameObject.SetActive(false);
    }
}
