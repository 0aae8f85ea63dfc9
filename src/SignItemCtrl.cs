/*
 * Drives one day's entry in a sign-in reward list by comparing its day number with the days since
 * the player registered. SetData shows the entry as locked, claimable or claimed, sets a countdown
 * or a day count, and fills in the configured rewards. Awake caches the child controls, loads the
 * reward prefab and wires the claim button. That button sends the stored day number to the server
 * and, on success, raises refresh events. SetData must run after Awake, because it uses the
 * controls and the countdown component added there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using Swift.Server;
using Game.Config;
using DraroTia;
using DG.Tweening;


public class SignItemCtrl : MonoBehaviour {

    private Button lockBtn;
    private Button getBtn;
    private Button hadGetBtn;
    private Transform rewardLst;

    private GameObject bonusPrefab;
    private GameObject maskOb;

    private Text timeTxt;
    private CountDownCtrl cdCtrl;

    /// <summary>
    /// Day number set by SetData and read by the claim handler when the button is clicked.
    /// </summary>
    private int sign;


    private void Awake()
    {
        UICtrlPair uiPair = this.GetComponent<UICtrlPair>();

        maskOb = uiPair.GetCtrl("Mask");
        timeTxt = uiPair.GetCtrlComponent<Text>("TimeTxt");

        lockBtn = uiPair.GetCtrlComponent<Button>("LockBtn");

        getBtn = uiPair.GetCtrlComponent<Button>("GetBtn");

        hadGetBtn = uiPair.GetCtrlComponent<Button>("HadGetBtn");

        rewardLst = uiPair.GetCtrlComponent<Transform>("RewardList");

        bonusPrefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");


        // Each entry owns its own countdown, and SetData stops it before reusing it.
        cdCtrl = this.gameObject.AddComponent<CountDownCtrl>();

        getBtn.onClick.AddListener(() => {

            Dbase req = new Dbase();
            req.Add("sign", sign);
            // A failed response shows the server's description and returns before any refresh
            // event or dialog.
            GameSession.Instance.SendAsyn(3504, req, (res) => {
                if (!RpcResponseUtil.IsSuccessAll(res))
                {
                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                    return;
                }
                EventSystemManager.Instance.Execute("RefreshSign", null);

                EventSystemManager.Instance.Execute("RefreshSignPoint", null);


                List<Dbase> bonusLst = res.QueryList<Dbase>("bonusLst");
                // The bonus dialog opens only when the response lists at least one reward.
                if (bonusLst.Count > 0)
                {
                    GameObject bonusDlgObj = DlgMgr.Instance.ShowDlg("BonusDlg", DlgGroup.Middle);
                    BonusDlg dlg = bonusDlgObj.GetComponent<BonusDlg>();
                    dlg.SetData(bonusLst, string.Empty);
                }

            });
        });
    }

    public void SetData(int sign) { 
        this.sign = sign;


        PlayerData player = PlayerMgr.Instance.Player;


        DateTime todayDate = TimeUtil.GetTodayDate();

        DateTime regTime = TimeUtil.GetDateTime(player.Profile.RegisterTime);
        int regDays = TimeUtil.DaysBetweenTwoDateTime(regTime, todayDate);



        cdCtrl.Stop();

        // Days until this entry opens, counting the registration day as day 1. Example: with
        // regDays 2, day 5 gives 2 (locked, day count), day 4 gives 1 (countdown) and day 3 gives
        // 0 (open).
        int diffDays = sign - (regDays + 1);

        lockBtn.gameObject.SetActive(diffDays > 0);
        // Bit number sign of Profile.Sign marks a claimed day; for day 3 the mask is 1 << 3 = 8.
        // For any diffDays, exactly one of the three buttons ends up active.
        getBtn.gameObject.SetActive(diffDays <= 0 && ((player.Profile.Sign & (1 << sign)) == 0));
        hadGetBtn.gameObject.SetActive(diffDays <= 0 && ((player.Profile.Sign & (1 << sign)) != 0));

        maskOb.SetActive(diffDays <= 0 && ((player.Profile.Sign & (1 << sign)) != 0));


        if (diffDays > 0)
        {
            if (diffDays == 1)
            {
                // Only the entry that opens tomorrow counts down to the next midnight. On expiry
                // it raises the same refresh events as a claim.
                long nextMidnight = TimeUtil.GetTime(todayDate.Date.AddDays(1));

                cdCtrl.SetData(nextMidnight, (t) => { 
                    timeTxt.text = DlgHelper.GetTimeDesc(t);
                }, () => { 
                    cdCtrl.Stop();


                    EventSystemManager.Instance.Execute("RefreshSign", null);
                    EventSystemManager.Instance.Execute("RefreshSignPoint", null);

                });
            }
            else { 
                timeTxt.text = string.Format("{0}天后", diffDays);
            }

        }




        // Clearing first stops repeated SetData calls from stacking reward items. With no config
        // for this day, the list stays empty.
        GameObjectUtil.ClearChildren(rewardLst);
        SignInfo signInfo = ConfigMgr.Instance.GetSignInfo(sign);
        if (signInfo != null)
        {

            List<RewardInfo> rewards = ConfigHelper.GetRewardList(signInfo.reward_id);
            for (int i = 0; i < rewards.Count; i++)
            {
                RewardInfo ri = rewards[i];
                GameObject go = GameObjectUtil.CreateItem(bonusPrefab, this.rewardLst);
                if (go != null)
                {
                    BonusCtrl ctrl = go.GetComponent<BonusCtrl>();

                    Dbase bonusObj = BonusUtil.BuildBonus(ri.reward_type, ri.reward_count, ri.reward_result_id);
                    ctrl.SetData(bonusObj);
                }
            }

        }


    }

}
