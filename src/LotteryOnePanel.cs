/*
 * Shows a single lottery reward in one BonusItem and hides itself when the back button or the
 * background is clicked.
 */
using Swift.Lib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.Config;

public class LotteryOnePanel : MonoBehaviour
{
    private BonusCtrl bonusCtrl;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();

        // The prefab is created once under Content here, and SetData only rewrites that one item.
        GameObject prefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");

        Transform tfCon = pair.GetCtrlComponent<Transform>("Content");
        GameObject item = GameObjectUtil.CreateItem(prefab, tfCon);
        bonusCtrl = item.GetComponent<BonusCtrl>();

        pair.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
        });

        EventTriggerListener.Get(pair.GetCtrl("BG")).onPointerClick.AddListener((d) =>
        {
            gameObject.SetActive(false);
        });
    }

    public void SetData(List<Dbase> bonusLst)
    {
        // Any list other than exactly one reward is ignored, and the previous display stays.
        if (bonusLst == null || bonusLst.Count != 1)
            return;

        Dbase res = bonusLst[0];

        int type = res.QueryInt("type");
        int num = res.QueryInt("num");
        int para = res.QueryInt("para");

        bool highlight = false;

        // Only a hero reward whose config rank is 5 is highlighted. Unknown heroes and all other
        // reward types display normally.
        if(type == BonusType.Hero)
        {
            HeroInfo heroInfo = ConfigMgr.Instance.GetHeroInfo(para);
            highlight = (heroInfo != null && heroInfo.rank == 5);
        }

        if (highlight)
            bonusCtrl.SetData(type, num, para, res.QueryString("token"), HeroItemState.Highlight);
        else
            bonusCtrl.SetData(type, num, para, res.QueryString("token"), HeroItemState.Normal);
    }
}
