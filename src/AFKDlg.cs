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
/// 挂机收益：上次领取（"afkTime"）以来的挂机时间，至多 AfkMaxTime，按整分钟乘当前主线关卡（已通过的最后一关，
/// 一关未过时为第一关，同 DlgBishi）每分钟的银两、元宝产出（bnCommonHelper.CalcAfkIncome）；领取由服务器（CMD.AfkGet）照同一规则发放。
/// </summary>
public class AFKDlg : MonoBehaviour
{
    private Text txtTime;
    private Text txtMoney;
    private Text txtGold;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        txtTime = pair.GetCtrlComponent<Text>("txtTime");
        txtMoney = pair.GetCtrlComponent<Text>("txtMoney");
        txtGold = pair.GetCtrlComponent<Text>("txtGold");
        pair.GetCtrlComponent<Button>("btnGet").onClick.AddListener(OnBtnGet);
        pair.GetCtrlComponent<Button>("btnClose").onClick.AddListener(() => gameObject.SetActive(false));
    }

    void OnEnable()
    {
        Refresh();
    }

    private void Refresh()
    {
        long mins;
        int money, gem;
        StageInfo info = bnCommonHelper.CalcAfkIncome(PlayerMgr.Instance.Player.Profile, TimeUtil.GetTime(), out mins, out money, out gem);
        txtTime.text = string.Format("挂机时间：{0}小时{1}分钟（最多{2}小时）", mins / 60, mins % 60, GlobalConst.AfkMaxTime / 3600);
        txtMoney.text = string.Format("银两 +{0}（{1}/分）", money, info.product_money);
        txtGold.text = string.Format("元宝 +{0}（{1:F2}/分）", gem, info.product_glod);
    }

    /// <summary>
    /// A refusal (under a minute idle) shows as a tip; a claim shows its rewards in BonusDlg.
    /// </summary>
    private void OnBtnGet()
    {
        GameSession.Instance.SendAsyn((ushort)CMD.AfkGet, null, (Dbase res) =>
        {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            Refresh();
            List<Dbase> bonusLst = res.QueryList<Dbase>("bonusLst");
            if (bonusLst != null && bonusLst.Count > 0)
            {
                GameObject go = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
                go.GetComponent<BonusDlg>().SetData(bonusLst, string.Empty);
            }
        });
    }
}
