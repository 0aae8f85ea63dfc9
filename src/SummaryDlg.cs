/*
 * Shows the result screen after a stage. It turns on either the win panel (with the optional
 * reward list) or the lose panel. It then fills a tip that compares the idle income of this stage
 * with the stage before it. The comparison looks up stage configs by id. Main stages (type 1)
 * compare money and gold yields, and tower stages (type 2) compare card yield.
 */
using Game.Config;
using Swift.Lib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SummaryDlg : MonoBehaviour
{
     private WinPanel winPanel;
     private LosePanel losePanel;
     private Text txtAfkTip;

    void Awake()
    {
        UICtrlPair ctrl = this.GetComponent<UICtrlPair>();
        this.winPanel = ctrl.GetCtrlComponent<WinPanel>("Win");
        this.losePanel = ctrl.GetCtrlComponent<LosePanel>("Lose");
        this.txtAfkTip = ctrl.GetCtrlComponent<Text>("txtAfkTip");
    }

    /// <summary>
    /// bonusLst is used only on a win. The income tip is recomputed on every call whatever the
    /// result.
    /// </summary>
    public void SetData(bool isWin, int stageid, int stageType, List<Dbase> bonusLst = null)
    {
        this.winPanel.gameObject.SetActive(isWin);
        this.losePanel.gameObject.SetActive(!isWin);

        if(isWin)
        {
            this.winPanel.SetData(stageType, bonusLst);
        } 
        else
        {
            this.losePanel.SetData(stageType);
        }

        ShowAFKAddition(stageid, stageType);

    }

    /// <summary>
    /// The tip lists only yields that rose from the previous stage. For example, previous 10/min
    /// and current 12/min gives one money line, while equal yields give no line. When there is no
    /// previous stage, or the stage type is neither 1 nor 2, the text is cleared.
    /// </summary>
    void ShowAFKAddition(int stageid, int stageType)
    {
        int preId = 0;
        string str = string.Empty;
        StageInfo stageInfo = ConfigMgr.Instance.GetStageInfo(stageid);
        StageInfo preStageInfo = null;
        if(stageType == 1)
        {
            preId = ConfigMgr.Instance.GetMainPreStage(stageid);
            preStageInfo = ConfigMgr.Instance.GetStageInfo(preId);
            if(preStageInfo == null)
            {
                this.txtAfkTip.text = string.Empty;
                return;
            }

            if(preStageInfo.product_money < stageInfo.product_money)
            {
                str = string.Format("银两收益提升 {0}/分<color=#cefbde>-></color><color=#43965e>{1}/分</color>\n", preStageInfo.product_money, stageInfo.product_money);
            }
            if (preStageInfo.product_glod < stageInfo.product_glod)
            {
                str += string.Format("元宝收益提升 {0}/分<color=#cefbde>-></color><color=#43965e>{1}/分</color>", preStageInfo.product_glod, stageInfo.product_glod);
            }
        }
        else if(stageType == 2)
        {
            preId = ConfigMgr.Instance.GetTowerPreStage(stageid);
            preStageInfo = ConfigMgr.Instance.GetStageInfo(preId);
            if (preStageInfo == null)
            {
                this.txtAfkTip.text = string.Empty;
                return;
            }

            if (preStageInfo.product_card < stageInfo.product_card)
            {
                str = string.Format("名帖收益提升 {0}/分<color=#cefbde>-></color><color=#43965e>{1}/分</color>", preStageInfo.product_card , stageInfo.product_card);
            }
        }

        if (!string.IsNullOrEmpty(str))
        {
            this.txtAfkTip.text = str;
        }
        else
        {
            this.txtAfkTip.text = string.Empty;
        }
    }
}
