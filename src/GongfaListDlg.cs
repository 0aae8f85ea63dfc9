/*
 * Rebuilds a list with one row per gongfa each time SetData is called. A row's colour and grade
 * name come from the RankInfo of the gongfa's grade, its text gathers the effect lines and key
 * floors, and its state follows its unlock condition.
 */
using System.Text;
using DraroTia;
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 心法：GongfaInfo 的每一门心法，条件达成即开启；列出它这一品每层的效果和所需心法点（GongfaEffectInfo）以及关键层（GongfaKeyPInfo）。
/// </summary>
public class GongfaListDlg : MonoBehaviour
{
    private Transform tfList;
    private GameObject goItem;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        tfList = pair.GetCtrlComponent<Transform>("tfList");
        goItem = pair.GetCtrl("goItem");
        pair.GetCtrlComponent<Button>("btnClose").onClick.AddListener(() => gameObject.SetActive(false));
    }

    public void SetData()
    {
        // Old rows go first, so calling SetData again does not add duplicates.
        GameObjectUtil.ClearChildren(tfList);
        ConfigMgr cm = ConfigMgr.Instance;
        foreach (GongfaInfo info in cm.GetGongfaInfos().Values)
        {
            StringBuilder sb = new StringBuilder();
            foreach (GongfaEffectInfo e in cm.GetGongfaEffectInfos().Values)
            {
                // Effect lines are matched by grade, not by gongfa, so every gongfa of one grade
                // lists the same floors.
                if (e.grade == info.grade)
                    sb.AppendFormat("第{0}层 {1}（心法点{2}）\n", e.floor, e.effect_desc, e.gongfa_point);
            }
            foreach (GongfaKeyPInfo k in cm.GetGongfaKeyPInfos().Values)
            {
                if (k.gongfa_id == info.id)
                    sb.AppendFormat("第{0}层 {1}\n", k.floor, k.effect_desc);
            }
            ConditionInfo cond = cm.GetConditionInfo(info.condition);
            RankInfo rank = cm.GetRankInfo(info.grade);
            Transform t = GameObjectUtil.CreateItem(goItem, tfList).transform;
            t.Find("Name").GetComponent<Text>().text = string.Format("<color=#{0}>{1}</color> {2}", rank.color, info.name, rank.name);
            // A gongfa without a condition row counts as open; otherwise condition state 1 means
            // it is met.
            t.Find("State").GetComponent<Text>().text = cond == null || PlayerMgr.Instance.Player.GrowProfile.GetCondState(cond.id) == 1
                ? "已开启" : cond.desc + "后开启";
            t.Find("Effects").GetComponent<Text>().text = sb.ToString().TrimEnd();
        }
    }
}
