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
/// other with their names and hp bars, the switch to each new bout, and each action in turn with
/// its skill and the damage, dodge or heal it did. A stage fight (the report carries stageId and
/// stageType, 1 main / 2 tower) then sends its result to the server (CMD.StageFight), which moves
/// the stage on and gives its rewards on a win.
/// </summary>
public class BattleDlg : MonoBehaviour
{
    /// <summary>
    /// Seconds an action stays on screen.
    /// </summary>
    public float actTime = 0.3f;

    private readonly HpCtrl[] hpCtrls = new HpCtrl[2];
    private readonly Text[] nameTxts = new Text[2];
    private readonly Text[] dmgTxts = new Text[2];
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
                }
                bool switched = false;
                switchNode.DoSwitch(() => switched = true, ++bout);
                while (!switched)
                    yield return null;
            }
            int damage = act.QueryInt("damage"), heal = act.QueryInt("heal");
            hps[target] = Math.Max(0, hps[target] - damage);
            hps[actor] += heal;
            hpCtrls[1 - side].ChangeHp(-damage);
            hpCtrls[side].ChangeHp(heal);
            dmgTxts[1 - side].text = act.QueryBoolean("dodge") ? "闪避" : "-" + damage;
            dmgTxts[side].text = Game.Config.ConfigMgr.Instance.GetSkillInfo(act.QueryInt("skill")).name + (heal > 0 ? " +" + heal : string.Empty);
            yield return new WaitForSeconds(actTime);
        }
        bool win = report.QueryInt("winner") == 0;
        if (!report.ContainsKey("stageId"))
        {
            End(win);
            yield break;
        }
        Dbase args = new Dbase("stageId", report.QueryInt("stageId")) { ["stageType"] = report.QueryInt("stageType"), ["win"] = win };
        GameSession.Instance.SendAsyn((ushort)CMD.StageFight, args, (res) =>
        {
            if (!RpcResponseUtil.IsSuccessAll(res))
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
            End(win);
        });
    }

    private void End(bool win)
    {
        gameObject.SetActive(false);
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(win ? "战斗胜利" : "战斗失败");
    }
}
