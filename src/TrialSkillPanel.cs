/*
 * Lets the player fill three trial skill slots, with the skills array holding one skill gid per
 * slot. OnEnable clears every slot. Clicking a slot's button opens a selection dialog, whose
 * callback writes the chosen skill into that slot. Dragging one slot onto another swaps their
 * gids, while the slot objects snap back to their recorded positions. After each change, ShowInfo
 * redraws the slots and the chain probabilities for slots 1→2 and 2→3, and onSkillChanged fires.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DraroTia;
using System;
using Swift.Lib;
using Swift.Server;
using Swift;
using Game.Config;
using DraroTia;
using DraroTia.Business;
using DG.Tweening;
using DraroTia.Battle;

/// <summary>
/// 试炼技能
/// </summary>
public class TrialSkillPanel : MonoBehaviour
{
    /// <summary>
    /// 技能改变事件
    /// </summary>
    public Action onSkillChanged;

    private Transform tss1;
    private Transform tss2;
    private Transform tss3;
    //技能
    private SkillItemCtrl s1;
    private SkillItemCtrl s2;
    private SkillItemCtrl s3;
    /// <summary>
    /// Index 0..2 is slot 1..3, and 0 means empty, which SetSkillData hides.
    /// </summary>
    private int[] skills = new int[3];
    //技能连携概率
    private Image imgCombo12;
    private Image imgCombo23;
    private Text txtCombo12;
    private Text txtCombo23;

    private Transform tsRedpoint2;
    private Transform tsRedpoint3;

    /// <summary>
    /// Returns the live array, not a copy, so a caller's writes change the panel's data without a
    /// redraw.
    /// </summary>
    public int[] Skills { get { return skills; } }

    private void Awake()
    {
        UICtrlPair ctrlPair = base.GetComponent<UICtrlPair>();

        tss1 = ctrlPair.GetCtrlComponent<Transform>("s1");
        tss2 = ctrlPair.GetCtrlComponent<Transform>("s2");
        tss3 = ctrlPair.GetCtrlComponent<Transform>("s3");
        s1 = tss1.Find("s").GetComponent<SkillItemCtrl>();
        s2 = tss2.Find("s").GetComponent<SkillItemCtrl>();
        s3 = tss3.Find("s").GetComponent<SkillItemCtrl>();

        tsRedpoint2 = tss2.Find("btn/redpoint");
        tsRedpoint3 = tss3.Find("btn/redpoint");
        // Slot numbers passed on are 1-based, while skills is 0-based; each lambda reads skills at
        // click time, not at setup.
        tss1.Find("btn").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            SelectSkill(skills[0], 1);
        });

        tss2.Find("btn").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            SelectSkill(skills[1], 2);
        });

        tss3.Find("btn").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            SelectSkill(skills[2], 3);
        });

        imgCombo12 = ctrlPair.GetCtrlComponent<Image>("imgcombo12");
        imgCombo23 = ctrlPair.GetCtrlComponent<Image>("imgcombo23");
        txtCombo12 = ctrlPair.GetCtrlComponent<Text>("txtcombo12");
        txtCombo23 = ctrlPair.GetCtrlComponent<Text>("txtcombo23");

        // InitDrag reads tss1..tss3, so it must run after they are assigned above.
        InitDrag();
    }

    private void OnEnable()
    {
        // Every enable resets all slots to empty, so earlier picks do not survive hiding the
        // panel.
        SetData();
    }

    /// <summary>
    /// 设定数据
    /// </summary>
    public void SetData()
    {
        for (int i = 0; i < skills.Length; i++)
        {
            skills[i] = 0;
        }
        ShowInfo();
    }

    /// <summary>
    /// 显示技能
    /// </summary>
    private void ShowInfo()
    {
        SetSkillData(s1, skills[0], 0);
        SetSkillData(s2, skills[1], 0);
        SetSkillData(s3, skills[2], 0);
        //计算连携
        int prob = BattleCalc.CalcSkillProb_Gid(skills[0], skills[1], 1.0f);
        imgCombo12.sprite = IconMgr.GetProbability(prob);
        txtCombo12.text = string.Format("{0:F2}%", prob / 100f);
        prob = BattleCalc.CalcSkillProb_Gid(skills[1], skills[2], 0.8f);
        imgCombo23.sprite = IconMgr.GetProbability(prob);
        txtCombo23.text = string.Format("{0:F2}%", prob / 100f);
    }

    /// <summary>
    /// 显示技能
    /// </summary>
    /// <param name="sc"></param>
    /// <param name="gid"></param>
    public void SetSkillData(SkillItemCtrl sc, int gid, int level)
    {
        // A gid of 0 hides the skill item; ShowInfo always passes level 0.
        sc.gameObject.SetActive(gid > 0);
        if (gid > 0)
        {
            sc.SetData_Tmp(gid, level);
            sc.SetRaycastTarget(false);
        }
    }

    /// <summary>
    /// 拖动
    /// </summary>
    private void InitDrag()
    {
        // Positions are captured once here; SetPos puts every slot back after any drag ends, so
        // only the skill data moves.
        slotPos = new Vector3[3];
        slotPos[0] = tss1.localPosition;
        slotPos[1] = tss2.localPosition;
        slotPos[2] = tss3.localPosition;

        // Only tss1 is given DragCtrl and DropCtrl here; the GetComponent calls for tss2 and tss3
        // rely on those components already being present.
        tss1.gameObject.AddComponent<DragCtrl>();
        tss1.gameObject.AddComponent<DropCtrl>();
        DragCtrl dc = tss1.GetComponent<DragCtrl>();
        dc.onEndDrag = SetPos;
        DropCtrl dpc = tss1.GetComponent<DropCtrl>();
        dpc.onBatHeroDrop = delegate (GameObject target)
        {
            // A drop is accepted only from a different object tagged "SkillSlot"; Swap gets the
            // dragged object and this slot.
            if (target != tss1.gameObject && target.tag == "SkillSlot")
            {
                Swap(target, tss1.gameObject);
            }
        };

        dc = tss2.GetComponent<DragCtrl>();
        dc.onEndDrag = SetPos;
        dpc = tss2.GetComponent<DropCtrl>();
        dpc.onBatHeroDrop = delegate (GameObject target)
        {
            if (target != tss2.gameObject && target.tag == "SkillSlot")
            {
                Swap(target, tss2.gameObject);
            }
        };

        dc = tss3.GetComponent<DragCtrl>();
        dc.onEndDrag = SetPos;
        dpc = tss3.GetComponent<DropCtrl>();
        dpc.onBatHeroDrop = delegate (GameObject target)
        {
            if (target != tss3.gameObject && target.tag == "SkillSlot")
            {
                Swap(target, tss3.gameObject);
            }
        };
    }

    private Vector3[] slotPos;
    private bool canExchaged;

    /// <summary>
    /// 设置位置
    /// </summary>
    private void SetPos()
    {
        tss1.localPosition = slotPos[0];
        tss2.localPosition = slotPos[1];
        tss3.localPosition = slotPos[2];
    }
    
    /// <summary>
    /// 选择技能
    /// </summary>
    /// <param name="gid"></param>
    /// <param name="index"></param>
    private void SelectSkill(int gid, int index)
    {
        GameObject go = DlgMgr.Instance.ShowDlg("Hero/DlgSelectSkill", DlgGroup.Middle);
        DlgSelectSkill dlg = go.GetComponent<DlgSelectSkill>();
        if (dlg != null)
        {
            // Passes the gid of the preceding slot, which is 0 for slot 1.
            int skillGidSel = 0;
            switch (index)
            {
                case 1:
                    break;
                case 2:
                    skillGidSel = skills[0];
                    break;
                case 3:
                    skillGidSel = skills[1];
                    break;
            }

            // The dialog receives a copy of skills. Its callback gives a 1-based slot index and a
            // skill token; a token the player's SkillMgr cannot find changes nothing and fires no
            // event.
            dlg.SetData_Normal(index, skillGidSel, gid, new List<int>(skills), delegate (int i, string token)
            {
                Skill skill = PlayerMgr.Instance.Player.SkillMgr.Query(token);
                if (skill != null)
                {
                    skills[i - 1] = skill.gid;
                    ShowInfo();
                    if (onSkillChanged != null)
                        onSkillChanged();
                }
            });
        }
    }

    /// <summary>
    /// Example: skills {5, 0, 7} with slot 3 dropped on slot 1 becomes {7, 0, 5}. If either object
    /// is not a slot, GetIndex gives 0 and no swap happens, but the panel still redraws and the
    /// event still fires.
    /// </summary>
    private void Swap(GameObject go1, GameObject go2)
    {
        int index1 = GetIndex(go1);
        int index2 = GetIndex(go2);
        if (index1 > 0 && index2 > 0)
        {
            int gid = skills[index1 - 1];
            skills[index1 - 1] = skills[index2 - 1];
            skills[index2 - 1] = gid;
        }
        ShowInfo();
        if (onSkillChanged != null)
            onSkillChanged();
    }

    /// <summary>
    /// Maps a slot object to its 1-based number, and anything else to 0.
    /// </summary>
    private int GetIndex(GameObject go)
    {
        if (go == tss1.gameObject)
        {
            return 1;
        }
        if (go == tss2.gameObject)
        {
            return 2;
        }
        if (go == tss3.gameObject)
        {
            return 3;
        }
        return 0;
    }

}
