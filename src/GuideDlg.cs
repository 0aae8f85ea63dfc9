/*
 * Steps through a guide group with a cursor. SetData loads the group and sets the cursor before
 * the first step, and each OnNext moves it on by one.
 */
using System.Collections.Generic;
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新手引导：一组 GuideInfo 的说明一步一步显示，点"继续"到下一步，最后一步后关闭。
/// </summary>
public class GuideDlg : MonoBehaviour
{
    private Text txtDesc;
    private Text txtNext;
    private List<GuideInfo> steps;
    private int step;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtDesc = pair.GetCtrlComponent<Text>("txtDesc");
        txtNext = pair.GetCtrlComponent<Text>("txtNext");
        pair.GetCtrlComponent<Button>("btnNext").onClick.AddListener(OnNext);
    }

    public void SetData(int group)
    {
        steps = ConfigMgr.Instance.GetGuideInfos(group);
        // Starting at -1 lets the same OnNext show step 0; an empty group closes the dialog at
        // once.
        step = -1;
        OnNext();
    }

    private void OnNext()
    {
        step++;
        if (step >= steps.Count)
        {
            gameObject.SetActive(false);
            return;
        }
        txtDesc.text = steps[step].desc;
        txtNext.text = step == steps.Count - 1 ? "知道了" : "继续";
    }
}
