using System;
using System.Collections;
using System.Collections.Generic;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a fight's report (Battle.report.GetData()) bout by bout: the two fighters facing each
/// other with their names, hp bars and skill lists (CSkillNode, with the combo chances between
/// the skills), the switch to each new bout (CSwitchNode), and each action in turn: its skill,
/// then the damage, dodge or heal it did. A stage fight (the report carries stageId and stageType,
/// 1 main / 2 tower) then sends its result to the server (CMD.StageFight), which moves the stage
/// on and gives its rewards on a win; the summary (SummaryDlg) shows the outcome and the rewards.
/// </summary>
public class BattleDlg : MonoBehaviour
{
    private readonly HpCtrl[] hpCtrls = new HpCtrl[2];
    private readonly Text[] nameTxts = new Text[2];
    private readonly Text[] dmgTxts = new Text[2];
    private readonly CSkillNode[] skillNodes = new CSkillNode[2];
    private CSwitchNode switchNode;
    private Dbase report;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        string[] sides = { "_L", "_R" };
        for (int i = 0; i < 2; i++)
        {
            hpCtrls[i] = pair.GetCtrlComponent<HpCtrl>("HP" + sides[i]);
            nameTxts[i] = pair.GetCtrlComponent<Text>("Name" + sides[i]);
            dmgTxts[i] = pair.GetCtrlComponent<Text>("Dmg" + sides[i]);
            skillNodes[i] = pair.GetCtrlComponent<CSkillNode>("Skill" + sides[i]);
        }
        switchNode = pair.GetCtrlComponent<CSwitchNode>("Switch");
    }

    public void SetData(Dbase report)
    {
        this.report = report;
        StopAllCoroutines();
        StartCoroutine(Play());
    }

    private IEnumerator Play()
    {
        List<Dbase> fighters = report.QueryDbaseList("fighters");
        List<int> hps = fighters.ConvertAll(f => f.QueryInt("hp"));
        int[] cur = { -1, -1 };
        int bout = 0;
        var skillDic = new Dictionary<int, List<int>>();
        var comboDic = new Dictionary<int, List<int>>();
        for (int i = 0; i < fighters.Count; i++)
        {
            skillDic[i] = fighters[i].QueryList<int>("skills");
            comboDic[i] = fighters[i].QueryList<int>("combos");
        }
        // the right side's node is drawn mirrored
        skillNodes[0].Init(skillDic, comboDic, false);
        skillNodes[1].Init(skillDic, comboDic, true);
        // the nodes get their acts in Start, in the next frame
        yield return null;
        foreach (Dbase act in report.QueryDbaseList("actions"))
        {
            int actor = act.QueryInt("actor"), target = act.QueryInt("target");
            int side = fighters[actor].QueryInt("side");
            if (cur[side] != actor || cur[1 - side] != target)
            {
                cur[side] = actor;
                cur[1 - side] = target;
                for (int i = 0; i < 2; i++)
                {
                    nameTxts[i].text = fighters[cur[i]].QueryString("name");
                    hpCtrls[i].SetData(hps[cur[i]], fighters[cur[i]].QueryInt("maxhp"));
                    dmgTxts[i].text = string.Empty;
                    skillNodes[i].SetData(cur[i]);
                }
                bool switched = false;
                switchNode.DoSwitch(() => switched = true, ++bout);
                while (!switched)
                    yield return null;
            }
            bool done = false;
            skillNodes[side].DoSkill(() => done = true, act.QueryInt("skill"));
            while (!done)
                yield return null;
            int damage = act.QueryInt("damage"), heal = act.QueryInt("heal");
            hps[target] = Math.Max(0, hps[target] - damage);
            hps[actor] += heal;
            hpCtrls[1 - side].ChangeHp(-damage);
            hpCtrls[side].ChangeHp(heal);
            dmgTxts[1 - side].text = act.QueryBoolean("dodge") ? "闪避" : "-" + damage;
            dmgTxts[side].text = heal > 0 ? "+" + heal : string.Empty;
        }
        // the last blow stays a moment before the result
        yield return new WaitForSeconds(1f);
        bool win = report.QueryInt("winner") == 0;
        if (!report.ContainsKey("stageId"))
        {
            End(win, null);
            yield break;
        }
        Dbase args = new Dbase("stageId", report.QueryInt("stageId")) { ["stageType"] = report.QueryInt("stageType"), ["win"] = win };
        GameSession.Instance.SendAsyn((ushort)CMD.StageFight, args, (res) =>
        {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                gameObject.SetActive(false);
                return;
            }
            End(win, res.QueryDbaseList("bonusLst"));
        });
    }

    private void End(bool win, List<Dbase> bonusLst)
    {
        gameObject.SetActive(false);
        GameObject go = DlgMgr.Instance.ShowDlg("SummaryDlg", DlgGroup.Middle);
        go.GetComponent<SummaryDlg>().SetData(win, report.QueryInt("stageId"), report.QueryInt("stageType"), bonusLst);
    }
}
