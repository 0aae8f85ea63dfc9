/*
 * Shows which of four camps is the current lottery pool and counts down to the next switch. While
 * enabled, it registers a sync routine keyed by its instance id and redraws whenever a
 * PlayerProfile change arrives. Disabling removes that routine. Each redraw stops the previous
 * countdown before starting a new one.
 */
using Game.Config;
using DraroTia;
using Swift;
using Swift.Lib;
using Swift.Server;
using UnityEngine;
using UnityEngine.UI;

public class LotteryCampPanel : MonoBehaviour
{
    private Image[] campImgs;
    private Text titleTxt;
    private Text campTxt;
    private Text timeTxt;
    private CountDownCtrl cdCtrl;

    /// <summary>
    /// Indexed by LotteryType minus one for the current camp and by LotteryType for the next camp.
    /// The fifth entry repeats the first, so type 4 wraps around at index 4 instead of running past
    /// the array. LotteryType must lie in 1 to 4.
    /// </summary>
    private string[] typeNames = { "东", "西", "南", "北", "东" };

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();

        campImgs = new Image[4];
        campImgs[0] = pair.GetCtrlComponent<Image>("1");
        campImgs[1] = pair.GetCtrlComponent<Image>("2");
        campImgs[2] = pair.GetCtrlComponent<Image>("3");
        campImgs[3] = pair.GetCtrlComponent<Image>("4");

        titleTxt = pair.GetCtrlComponent<Text>("TitleTxt");
        campTxt = pair.GetCtrlComponent<Text>("CampTxt");
        timeTxt = pair.GetCtrlComponent<Text>("TimeTxt");

        cdCtrl = gameObject.AddComponent<CountDownCtrl>();
    }

    void OnEnable()
    {
        IDirtyObject.RegisterSyncRoutine((int)ECComType.ST_ALL, GetInstanceID().ToString(), OnSyncPlayerData);

        ShowInfo();
    }

    void OnDisable()
    {
        IDirtyObject.UnregisterSyncRoutine((int)ECComType.ST_ALL, GetInstanceID().ToString());
    }

    private void OnSyncPlayerData(IDirtyObject d, Dbase db, Dbase dirtyFields)
    {
        if (d is PlayerProfile)
        {
            ShowInfo();
        }
    }

    private void ShowInfo()
    {
        // Stopping first keeps a countdown from an earlier ShowInfo call from running alongside
        // the new one.
        cdCtrl.Stop();

        PlayerData data = PlayerMgr.Instance.Player;
        int type = data.Profile.LotteryType;

        titleTxt.text = string.Format("{0}阵营", typeNames[type - 1]);
        campTxt.text = string.Format("— 当前卡池：【{0}】", typeNames[type - 1]);
        string nextName = typeNames[type];

        for (int i = 0; i < campImgs.Length; i++)
        {
            campImgs[i].color = (i == type - 1) ? Color.white : Color.gray;
        }

        // The switch falls one day after LotterySwitchTime. The text shows the remaining time
        // until then and names the camp that comes next.
        long nextTime = data.Profile.LotterySwitchTime + ProjectS.Lib.TimeUtil.DAY_MILLISECONDS;

        cdCtrl.SetData(nextTime, (t) =>
        {
            timeTxt.text = string.Format("— {0} 后将切换至【{1}】阵营", DlgHelper.GetTimeDesc(t), nextName);

        }, () =>
        {
            cdCtrl.Stop();
        });
    }
}
