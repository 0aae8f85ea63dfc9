/*
 * Fills one reward cell, either from a reward Dbase or from the values passed directly. The name
 * comes from bnCommonHelper and the icon is chosen by the reward type.
 */
using DraroTia.Business;
using Game.Config;
using Swift.Lib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One reward on the "BonusItem" layout: its icon, name and amount, highlighted when it stands out.
/// </summary>
public class BonusCtrl : MonoBehaviour
{
    private Image imgIcon;
    private Text txtName;
    private Text txtNum;
    private GameObject goHighlight;

    private void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        imgIcon = pair.GetCtrlComponent<Image>("Icon");
        txtName = pair.GetCtrlComponent<Text>("Name");
        txtNum = pair.GetCtrlComponent<Text>("Num");
        goHighlight = pair.GetCtrl("Highlight");
    }

    public void SetData(Dbase bonus)
    {
        // The Dbase form always uses the Normal state, so its highlight is hidden.
        SetData(bonus.QueryInt("type"), bonus.QueryInt("num"), bonus.QueryInt("para"), bonus.QueryString("token"));
    }

    public void SetData(int type, int num, int para, string token = null, HeroItemState state = HeroItemState.Normal)
    {
        txtName.text = bnCommonHelper.GetBonusName(type, para);
        txtNum.text = num.ToString();
        // For items and heroes, para is the config id whose icon is looked up, and heroes use
        // drawing art. Every other type uses a shared item icon named "bonus" plus the type, so
        // type 3 uses "bonus3".
        if (type == BonusType.Item)
            imgIcon.sprite = IconMgr.GetItem(ConfigMgr.Instance.GetItemInfo(para).icon.ToString());
        else if (type == BonusType.Hero)
            imgIcon.sprite = IconMgr.GetDrawing(ConfigMgr.Instance.GetHeroInfo(para).icon.ToString());
        else
            imgIcon.sprite = IconMgr.GetItem("bonus" + type);
        // Any state other than Normal turns the highlight on.
        goHighlight.SetActive(state != HeroItemState.Normal);
    }
}
