/*
 * Plays the round-switch banner. Start registers one Switch CAct whose length is the background
 * fade's duration plus delay. DoSwitch runs that action, fills in the round text and replays the
 * background fade and the text fade and move tweens. Init and SetData do nothing here.
 */
using DG.Tweening;
using Game;
using Game.Config;
using Swift.Lib;
using System;
using UnityEngine;
using UnityEngine.UI;

public class SwitchActType
{
    public const int Switch = 1;
}

public class CSwitchNode : CNode
{
    private Text switchTxt;
    private TweenAlpha switchBgTa;
    private TweenAlpha switchTxtTa;
    private TweenPosition switchTxtTp;

    private void Awake()
    {
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        this.switchTxt = ctrlPair.GetCtrlComponent<Text>("SwitchTxt");
        this.switchBgTa = ctrlPair.GetCtrlComponent<TweenAlpha>("SwitchBG");
        this.switchTxtTa = ctrlPair.GetCtrlComponent<TweenAlpha>("SwitchTxt");
        this.switchTxtTp = ctrlPair.GetCtrlComponent<TweenPosition>("SwitchTxt");
    }

    protected override void Start()
    {
        CAct switchAct = new CAct(switchBgTa.duration + switchBgTa.delay);
        this.actDic.Add(SwitchActType.Switch, switchAct);
    }

    public override void Init(params object[] args)
    {
    }

    public override void SetData(params object[] args)
    {
    }

    public void DoSwitch(Action onComplete, params object[] args)
    {
        // args[0] must be a boxed int. For example, DoSwitch(cb, 3) puts 3 into the banner format.
        // The banner tweens replay from the start on every call.
        base.DoAct(SwitchActType.Switch, onComplete);
        var round = (int)args[0];
        switchTxt.text = string.Format("第{0}场", round);

        switchBgTa.RePlay(true);
        switchTxtTa.RePlay(true);
        switchTxtTp.RePlay(true);
    }
}
