/*
 * Turns the grow reply into lines of text: an age line first, when there is one, then one line per
 * gain, named by its loot type.
 */
using System.Collections.Generic;
using System.Text;
using Game.Config;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 成长提示：离线期间的成长，即登录时补算的成长（服务器 GrowQuery 的回复：长了几岁 "age"，各项资质、属性的增长 "lst"：type 为奖励类型，num 为增量）。
/// </summary>
public class GrowTipDlg : MonoBehaviour
{
    private Text txtInfo;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtInfo = pair.GetCtrlComponent<Text>("txtInfo");
        pair.GetCtrlComponent<Button>("btnOK").onClick.AddListener(() => gameObject.SetActive(false));
    }

    public void SetData(Dbase growResult)
    {
        var sb = new StringBuilder();
        int age = growResult.QueryInt("age");
        // An age of zero or less gives no line.
        if (age > 0)
        {
            sb.AppendFormat("年龄 +{0}岁\n", age);
        }
        // A reply without "lst" shows only the age line.
        foreach (Dbase d in growResult.QueryList<Dbase>("lst") ?? new List<Dbase>())
        {
            sb.AppendFormat("{0} +{1}\n", ConfigMgr.Instance.GetLootTypeInfo(d.QueryInt("type")).name, d.QueryInt("num"));
        }
        // Drops the final newline so the text box ends on the last gain.
        txtInfo.text = sb.ToString().TrimEnd('\n');
    }
}
