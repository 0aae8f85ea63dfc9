/*
 * Shows the ten results of a ten-draw lottery and lets the player draw ten again. Ten BonusItems
 * are created once, one under each child named 1 to 10. SetData refreshes them, and the retry
 * button sends a request whose reply is fed back into SetData.
 */
using Game.Config;
using Swift;
using Swift.Lib;
using Swift.Server;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LotteryTenPanel : MonoBehaviour
{
    private BonusCtrl[] bonusCtrls;
    private Text costTxt;

    /// <summary>
    /// Pool kind from the last SetData call. A value of 0 picks the regular ten-draw cost text and
    /// any other value picks the camp cost. It is also sent back as the request type on retry.
    /// </summary>
    int type = 0;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();

        costTxt = pair.GetCtrlComponent<Text>("CostTxt");

        bonusCtrls = new BonusCtrl[10];
        GameObject prefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");

        for (int i = 1; i <= 10; i++)
        {
            Transform tfCon = pair.GetCtrlComponent<Transform>(i.ToString());
            GameObject item = GameObjectUtil.CreateItem(prefab, tfCon);
            bonusCtrls[i - 1] = item.GetComponent<BonusCtrl>();
        }

        pair.GetCtrlComponent<Button>("TenBtn").onClick.AddListener(OnTenBtn);
        pair.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(OnBackBtn);
    }

    public void SetData(int type, List<Dbase> bonusLst)
    {
        // The type is stored before the list check, so a retry still uses it even when the list
        // was rejected.
        this.type = type;
        if (bonusLst == null || bonusLst.Count != 10)
            return;

        costTxt.text = (type == 0) ? GlobalConst.LotteryTenCost.ToString() : GlobalConst.LotteryCampTenCost.ToString();

        for (int i = 0; i < 10; i++)
        {
            Dbase res = bonusLst[i];

            int awardType = res.QueryInt("type");
            int num = res.QueryInt("num");
            int para = res.QueryInt("para");

            bool highlight = false;
            if (awardType == BonusType.Hero)
            {
                HeroInfo heroInfo = ConfigMgr.Instance.GetHeroInfo(para);
                highlight = (heroInfo != null && heroInfo.rank == 5);
            }

            if (highlight)
                bonusCtrls[i].SetData(awardType, num, para, res.QueryString("token"), HeroItemState.Highlight);
            else
                bonusCtrls[i].SetData(awardType, num, para, res.QueryString("token"), HeroItemState.Normal);
        }
    }

    private void OnTenBtn()
    {
        Dbase data = new Dbase();
        data.Add("type", type);
        data.Add("times", 10);
        // Request 3001 asks for ten draws of the stored pool type with costType 1.
        data.Add("costType", 1);

        GameSession.Instance.SendAsyn(3001, data, (res) =>
        {
            // On failure the error description is shown and the current results stay on screen. On
            // success the returned bonusLst replaces them, subject to the same ten-entry check.
            if (!RpcResponseUtil.IsSuccessAll(res))
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                return;
            }

            List<Dbase> list = res.QueryDbaseList("bonusLst");
            SetData(type, list);

        }, true, 4000, false);
    }

    private void OnBackBtn()
    {
        gameObject.SetActive(false);
    }
}
