/*
 * Rebuilds the skill rows on each SetData from the player's SkillMgr, lists either every skill or
 * only the skills in use, and gives each row a click that passes its skill on.
 */
using System;
using System.Collections.Generic;
using DraroTia;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 英雄武功页：玩家学会的武功（名字、等级），在用的排在前面。
/// </summary>
public class DlgHeroInfo_Skill : MonoBehaviour
{
    private Transform tfContainer;
    private GameObject goItem;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        tfContainer = pair.GetCtrlComponent<Transform>("container");
        goItem = pair.GetCtrl("item");
    }

    /// <summary>
    /// showAll：学会的都列出，否则只列在用的；点一条武功调 onClick（可为 null）。
    /// </summary>
    public void SetData(Hero h, Action<Skill> onClick, bool showAll)
    {
        // Old rows are removed first, so repeated calls do not add rows on top of each other.
        GameObjectUtil.ClearChildren(tfContainer);
        List<Skill> lst = new List<Skill>();
        foreach (Skill sk in PlayerMgr.Instance.Player.SkillMgr.Values)
        {
            if (showAll || sk.Used)
                lst.Add(sk);
        }
        // Skills in use come first, then gid ascending. For example, unused gid 1, used gid 7 and
        // used gid 4 give the order 4, 7, 1.
        lst.Sort((a, b) => a.Used != b.Used ? (a.Used ? -1 : 1) : a.gid.CompareTo(b.gid));

        foreach (Skill sk in lst)
        {
            GameObject go = GameObjectUtil.CreateItem(goItem, tfContainer);
            go.transform.Find("name").GetComponent<Text>().text = sk.Info.name;
            go.transform.Find("level").GetComponent<Text>().text = string.Format("{0}级", sk.level);
            // Each row's closure captures its own sk, because a foreach variable is new on each
            // pass.
            go.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (onClick != null)
                    onClick(sk);
            });
        }
    }
}
