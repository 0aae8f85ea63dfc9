/*
 * On each SetData, clears the old rows, copies every configured course, sorts the copy and creates
 * one row per course from the goItem template.
 */
using System.Collections.Generic;
using DraroTia;
using Game.Config;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 学习：所有课程，已学会的（Profile.CourseList）在前，各写明练什么、几岁可练。
/// </summary>
public class CourseLearnDlg : MonoBehaviour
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
        GameObjectUtil.ClearChildren(tfList);
        // When the profile has no CourseList, an empty Dbase is used, so every course reads as not
        // learnt.
        Dbase learnt = PlayerMgr.Instance.Player.Profile.CourseList ?? new Dbase();
        List<CourseInfo> lst = new List<CourseInfo>(ConfigMgr.Instance.GetCourseInfos().Values);
        lst.Sort((a, b) =>
        {
            // The sort compares b's stored value with a's, so larger values come first, and ties
            // go by id ascending. For example, course 5 learnt and courses 2 and 3 not learnt
            // gives the order 5, 2, 3.
            int c = learnt.QueryInt(b.id.ToString()).CompareTo(learnt.QueryInt(a.id.ToString()));
            return c != 0 ? c : a.id.CompareTo(b.id);
        });
        foreach (CourseInfo info in lst)
        {
            Transform t = GameObjectUtil.CreateItem(goItem, tfList).transform;
            t.Find("Name").GetComponent<Text>().text = info.name;
            t.Find("Type").GetComponent<Text>().text = string.Format("增加{0}  {1}-{2}岁", CourseCataDefine.GetName(info.category), info.age_appear, info.age_disappear);
            t.Find("State").GetComponent<Text>().text = learnt.QueryInt(info.id.ToString()) != 0 ? "已学会" : "未学会";
        }
    }
}
