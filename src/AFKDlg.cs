/*
 * Shows and claims the idle income waiting for the player. Each time the dialog is shown, Refresh
 * asks bnCommonHelper.CalcAfkIncome for the idle minutes, the amount of each income and its rate
 * per minute, and writes them into the time line and the income lines. The get button sends
 * CMD.AfkGet. A successful reply redraws the figures and then opens BonusDlg with the rewards it
 * lists.
 */
using System.Collections.Generic;
using DraroTia;
using DraroTia.Business;
using Game.Config;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 挂机收益：上次领取（"afkTime"）以来的挂机时间，至多 AfkMaxTime，按整分钟乘 DlgBishi 所示各线（已通过的最后一关，
/// 一关未过时为第一关）每分钟的产出：主线的银两、元宝，拜山的名帖，试炼的心法点（bnCommonHelper.CalcAfkIncome）；
/// 领取由服务器（CMD.AfkGet）照同一规则发放。
/// </summary>
public class AFKDlg : MonoBehaviour
{
    private Text txtTime;
    // 银两、元宝、名帖、心法点，同 bnCommonHelper.AfkIncomeTypes 的次序
    private Text[] txtIncome;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtTime = pair.GetCtrlComponent<Text>("txtTime");
        // Refresh indexes this array, CalcAfkIncome's two output arrays and AfkIncomeTypes by the
        // same i, so those arrays need at least as many entries as this one.
        txtIncome = new[] { pair.GetCtrlComponent<Text>("txtMoney"), pair.GetCtrlComponent<Text>("txtGold"),
            pair.GetCtrlComponent<Text>("txtCard"), pair.GetCtrlComponent<Text>("txtGongfaPoint") };
        pair.GetCtrlComponent<Button>("btnGet").onClick.AddListener(OnBtnGet);
        pair.GetCtrlComponent<Button>("btnClose").onClick.AddListener(() => gameObject.SetActive(false));
    }

    /// <summary>
    /// The figures are computed only when the dialog is shown or after a claim; nothing updates
    /// them while it stays open.
    /// </summary>
    void OnEnable()
    {
        Refresh();
    }

    private void Refresh()
    {
        long mins;
        int[] income;
        float[] rates = bnCommonHelper.CalcAfkIncome(PlayerMgr.Instance.Player.Profile, TimeUtil.GetTime(), out mins, out income);
        // The minutes are split into hours and minutes, so 135 minutes shows as 2小时15分钟. The cap
        // is AfkMaxTime / 3600 hours, so an AfkMaxTime of 28800 shows as 8.
        txtTime.text = string.Format("挂机时间：{0}小时{1}分钟（最多{2}小时）", mins / 60, mins % 60, GlobalConst.AfkMaxTime / 3600);
        for (int i = 0; i < txtIncome.Length; i++)
        {
            // The first line prints its rate as is; the others print it with two decimals, so
            // 0.3333 shows as 0.33.
            txtIncome[i].text = string.Format(i == 0 ? "{0} +{1}（{2}/分）" : "{0} +{1}（{2:F2}/分）",
                BonusType.GetBonusName(bnCommonHelper.AfkIncomeTypes[i]), income[i], rates[i]);
        }
    }

    /// <summary>
    /// A refusal (under a minute idle) shows as a tip; a claim shows its rewards in BonusDlg.
    /// </summary>
    private void OnBtnGet()
    {
        GameSession.Instance.SendAsyn((ushort)CMD.AfkGet, null, (Dbase res) =>
        {
            // On a refusal, the server's description is shown as a tip and the figures are left as
            // they were.
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            Refresh();
            List<Dbase> bonusLst = res.QueryList<Dbase>("bonusLst");
            // BonusDlg opens only when the reply lists at least one reward.
            if (bonusLst != null && bonusLst.Count > 0)
            {
                GameObject go = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
                go.GetComponent<BonusDlg>().SetData(bonusLst, string.Empty);
            }
        });
    }
}
