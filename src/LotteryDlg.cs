using System.Collections.Generic;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tavern: one draw from the general pool shows in LotteryOnePanel, ten from the camp pool now
/// open (Profile.LotteryType) in LotteryTenPanel, whose own button draws ten again from that pool.
/// </summary>
public class LotteryDlg : MonoBehaviour
{
    private LotteryOnePanel onePanel;
    private LotteryTenPanel tenPanel;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        onePanel = pair.GetCtrlComponent<LotteryOnePanel>("OnePanel");
        tenPanel = pair.GetCtrlComponent<LotteryTenPanel>("TenPanel");
        pair.GetCtrlComponent<Button>("OneBtn").onClick.AddListener(() => Draw(0, 1));
        pair.GetCtrlComponent<Button>("CampTenBtn").onClick.AddListener(() => Draw(PlayerMgr.Instance.Player.Profile.LotteryType, 10));
    }

    private void Draw(int type, int times)
    {
        Dbase data = new Dbase();
        data.Add("type", type);
        data.Add("times", times);
        data.Add("costType", 1);
        GameSession.Instance.SendAsyn(3001, data, (res) =>
        {
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }
            List<Dbase> list = res.QueryDbaseList("bonusLst");
            if (times == 1)
            {
                onePanel.gameObject.SetActive(true);
                onePanel.SetData(list);
            }
            else
            {
                tenPanel.gameObject.SetActive(true);
                tenPanel.SetData(type, list);
            }
        });
    }
}
