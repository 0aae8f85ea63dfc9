/*
 * Fills one hero icon from either a table row or an owned hero. Every setter goes through Show,
 * which stores the id or token and clears both click callbacks before the setter sets its own, so
 * a reused icon never calls back with an earlier one.
 */
using System;
using DraroTia;
using Game.Config;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 侠客头像：表里的敌人或侠客（_Tmp），或玩家拥有的侠客（_Ins）；画像、品阶框、等级，首领与高亮标记。
/// </summary>
public class HeroItemCtrl : MonoBehaviour
{
    private Image imgHead;
    private Button btnFrame;
    private Text txtLevel;
    private GameObject goChief;
    private GameObject goHighlight;

    private int id;
    private string token;
    private Action<int, HeroItemCtrl> onTmpClick;
    private Action<string, HeroItemCtrl> onInsClick;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        imgHead = pair.GetCtrlComponent<Image>("head");
        btnFrame = pair.GetCtrlComponent<Button>("frame");
        txtLevel = pair.GetCtrlComponent<Text>("level");
        goChief = pair.GetCtrl("chief");
        goHighlight = pair.GetCtrl("highlight");
        btnFrame.onClick.AddListener(OnFrameClick);
    }

    public void SetNpc_Tmp(int npcId, Action<int, HeroItemCtrl> onClick = null)
    {
        NpcInfo info = ConfigMgr.Instance.GetNpcInfo(npcId);
        Show(npcId, null, info.icon, info.rank, info.grade);
        // This is set after Show, because Show clears it.
        onTmpClick = onClick;
    }

    /// <summary>
    /// Sets no callback, so clicking this icon does nothing.
    /// </summary>
    public void SetHero_Tmp(int heroId, int level)
    {
        HeroInfo info = ConfigMgr.Instance.GetHeroInfo(heroId);
        Show(heroId, null, info.icon, info.rank, level);
    }

    public void SetData_Ins(string heroToken, Action<string, HeroItemCtrl> onClick)
    {
        Hero hero = PlayerMgr.Instance.Player.HeroMgr.Query(heroToken);
        HeroInfo info = ConfigMgr.Instance.GetHeroInfo(hero.id);
        // The table row gives the picture and frame; the level comes from the owned hero.
        Show(hero.id, heroToken, info.icon, info.rank, hero.Level);
        onInsClick = onClick;
    }

    public void SetState(HeroItemState s)
    {
        goChief.SetActive(s == HeroItemState.Chief);
        goHighlight.SetActive(s == HeroItemState.Highlight);
    }

    private void Show(int id, string token, int icon, int rank, int level)
    {
        this.id = id;
        this.token = token;
        onTmpClick = null;
        onInsClick = null;
        imgHead.sprite = IconMgr.GetDrawing(icon.ToString());
        btnFrame.image.sprite = IconMgr.GetHeroFrame(rank.ToString());
        txtLevel.text = level.ToString();
        // Every refill drops any chief or highlight mark, so callers set the state after the data.
        SetState(HeroItemState.Normal);
    }

    private void OnFrameClick()
    {
        // At most one callback is set, so a click reports either the table id or the owned token,
        // not both.
        if (onTmpClick != null)
            onTmpClick(id, this);
        if (onInsClick != null)
            onInsClick(token, this);
    }
}
