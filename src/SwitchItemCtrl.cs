/*
 * Represents one selectable pool type. When the player's LotteryType equals this type, it
 * highlights itself and counts down to one day after the last switch. Otherwise it shows a gray
 * button that asks for confirmation and then sends a switch request. While enabled, it subscribes
 * to player profile syncs and redraws on each one.
 */
using UnityEngine;
using UnityEngine.UI;
using Swift;
using Swift.Lib;
using Swift.Server;

using DraroTia;
using Game.Config;

public class SwitchItemCtrl : MonoBehaviour {

    /// <summary>
    /// Compared with Profile.LotteryType to decide which of the two states this item shows.
    /// </summary>
    public int type;
    

    private GameObject grayOb;
    private GameObject highLightOb;
    private Text timeTxt;
    private CountDownCtrl cdCtrl;

    private string[] typeNames = new string[] {
        "东", "西", "南", "北", "东"
    };

    private void Awake()
    {

        UICtrlPair uiPair = this.GetComponent<UICtrlPair>();
        grayOb = uiPair.GetCtrl("GrayOb");
        highLightOb = uiPair.GetCtrl("HighLightOb");
        timeTxt = uiPair.GetCtrlComponent<Text>("TimeTxt");

        grayOb.GetComponent<Button>().onClick.AddListener(OnSwitchBtn);

        cdCtrl = this.gameObject.AddComponent<CountDownCtrl>();
    }

    private void OnEnable()
    {
        // The instance id keys the registration, so several items can subscribe at once and
        // OnDisable removes only this one.
        IDirtyObject.RegisterSyncRoutine((int)ECComType.ST_PLAYERPROFILE, this.GetInstanceID().ToString(),
            this.OnSyncPlayerData);

        ShowInfo();
    }

    private void OnDisable()
    {
        IDirtyObject.UnregisterSyncRoutine((int)ECComType.ST_PLAYERPROFILE, this.GetInstanceID().ToString());
    }

    private void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        if (d is PlayerProfile)
        {
            ShowInfo();
        }
    }

    private void ShowInfo() {

        // Stopped on every redraw, so an item that has lost the highlight keeps no countdown
        // running.
        cdCtrl.Stop();

        PlayerData player = PlayerMgr.Instance.Player;

        int curType = player.Profile.LotteryType;

        grayOb.SetActive(curType != type);
        highLightOb.SetActive(curType == type);

        if (curType == this.type) {
            //计算cd时间
            long endTime = player.Profile.LotterySwitchTime + ProjectS.Lib.TimeUtil.DAY_MILLISECONDS;
            cdCtrl.SetData(endTime, (t) => {
                timeTxt.text = DlgHelper.GetTimeDesc(t);
            }, () => { 
                cdCtrl.Stop();
            });
        }



    }

    private void OnSwitchBtn () {

        SingleInstance<MsgBoxMgr>.Instance.ShowOKCancelMessage("提示", "是否切换卡池", 
            () => {

                Dbase req = new Dbase();
                req.Add("type", type);

                // Request 3002 carries only the type. On success the callback does nothing; the
                // display changes only when a profile sync triggers ShowInfo.
                GameSession.Instance.SendAsyn(3002, req, (res) => {
                    if (!RpcResponseUtil.IsSuccessAll(res))
                    {
                        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(RpcResponseUtil.Desc(res));
                        return;
                    }
                });
            }, null);
    }

}
