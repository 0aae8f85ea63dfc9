/*
 * Runs a three-tab shop. The toggles set type to 0, 1 or 2 and rebuild the view through Refresh,
 * which updates the currency texts, the tip, the refresh countdown and the item list for that
 * shop. Only shop 1 shows a manual refresh button; it is blocked once a statistic counter reaches
 * 10 and is priced by bnCommonHelper. A confirmed or free refresh is sent to the server, and a
 * successful reply calls Refresh again. While the dialog is enabled, profile syncs and the daily
 * reset also call Refresh, and jump targets registered in Awake pick a tab by switching the
 * toggles.
 */
using UnityEngine;
using UnityEngine.UI;
using DraroTia;
using Game.Config;
using DraroTia.Business;
using System.Collections.Generic;
using Game;
using Swift;
using Swift.Lib;

public class ShopDlg : MonoBehaviour
{

	private Text gemTxt;
	private Text moneyTxt;
	private Text disbandTxt;
	private Text tipTxt;
	private Text refreshTxt;//刷新时间
	private Button refreshBtn;

	private GameObject itemPrefab;
	private Transform itemContent;

	/// <summary>
	/// Added in Awake. Refresh stops it and restarts it only when the next refresh is less than a
	/// day away.
	/// </summary>
	private CountDownCtrl cdCtrl;//刷新倒计时

	/// <summary>
	/// Starts on shop 1; the toggles only ever set 0, 1 or 2.
	/// </summary>
	private int type = 1;
	private Text txtRefreshTimes;
	/// <summary>
	/// Kept so that OnDestroy can remove the same delegate that Awake added.
	/// </summary>
	private FieldListener onStatisticChanged;

	private Toggle Tg0;
	private Toggle Tg1;
	private Toggle Tg2;
	private void Awake()
	{
		UICtrlPair ctrlPair = base.GetComponent<UICtrlPair>();
		gemTxt = ctrlPair.GetCtrlComponent<Text>("Gem");
		moneyTxt = ctrlPair.GetCtrlComponent<Text>("Money");
		disbandTxt = ctrlPair.GetCtrlComponent<Text>("Disband");
		tipTxt = ctrlPair.GetCtrlComponent<Text>("TipTxt");
		refreshTxt = ctrlPair.GetCtrlComponent<Text>("RefreshTime");
		itemPrefab = ctrlPair.GetCtrl("Item");
		itemContent = ctrlPair.GetCtrlComponent<Transform>("Content");
		Tg0 = ctrlPair.GetCtrlComponent<Toggle>("Tg0");
		Tg1 = ctrlPair.GetCtrlComponent<Toggle>("Tg1");
		Tg2 = ctrlPair.GetCtrlComponent<Toggle>("Tg2");

		// Tapping the parent of a currency text opens a tooltip for that currency; if its config
		// entry is missing, nothing is shown.
		EventTriggerListener.Get(gemTxt.transform.parent.gameObject).onPointerClick.AddListener((d) => {
			LootTypeInfo lInfo = Game.Config.ConfigMgr.Instance.GetLootTypeInfo(BonusType.Gem);
			if (lInfo == null)
			{
				return;
			}
			GameObject tipGo = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle, null);
			TipDlg ctrl = tipGo.GetComponent<TipDlg>();
			ctrl.SetData(lInfo.name, "描述：" + lInfo.desc, gemTxt.transform);
		});
		EventTriggerListener.Get(moneyTxt.transform.parent.gameObject).onPointerClick.AddListener((d) => {
			LootTypeInfo lInfo = Game.Config.ConfigMgr.Instance.GetLootTypeInfo(BonusType.Money);
			if (lInfo == null)
			{
				return;
			}
			GameObject tipGo = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle, null);
			TipDlg ctrl = tipGo.GetComponent<TipDlg>();
			ctrl.SetData(lInfo.name, "描述：" + lInfo.desc, moneyTxt.transform);
		});
		EventTriggerListener.Get(disbandTxt.transform.parent.gameObject).onPointerClick.AddListener((d) => {
			LootTypeInfo lInfo = Game.Config.ConfigMgr.Instance.GetLootTypeInfo(BonusType.DisbandCoin);
			if (lInfo == null)
			{
				return;
			}
			GameObject tipGo = DlgMgr.Instance.ShowDlg("TipDlg", DlgGroup.Middle, null);
			TipDlg ctrl = tipGo.GetComponent<TipDlg>();
			ctrl.SetData(lInfo.name, "描述：" + lInfo.desc, disbandTxt.transform);
		});

		// Only the toggle that turns on acts, so a tab switch runs Refresh once and not again for
		// the toggle that turns off.
		ctrlPair.GetCtrlComponent<Toggle>("Tg0").onValueChanged.AddListener((bool isOn) => {
			if (isOn)
			{
				type = 0;
				Refresh();
			}
		});
		ctrlPair.GetCtrlComponent<Toggle>("Tg1").onValueChanged.AddListener((bool isOn) => {
			if (isOn)
			{
				type = 1;
				Refresh();
			}
		});
		ctrlPair.GetCtrlComponent<Toggle>("Tg2").onValueChanged.AddListener((bool isOn) => {
			if (isOn)
			{
				type = 2;
				Refresh();
			}
		});

		refreshBtn = ctrlPair.GetCtrlComponent<Button>("RefreshBtn");
		refreshBtn.onClick.AddListener(() =>
		{
            int times = PlayerMgr.Instance.Player.GrowProfile.GetStatisticData("33");
            // The cap is checked on the client before any price is worked out or any message is
            // sent.
            if (times >= 10)
            {
                MsgBoxMgr.Instance.ShowTipMessage("银两集市每日最多手动刷新10次");
                return;
            }
            int cost = bnCommonHelper.CalcShopRefreshPrice(PlayerMgr.Instance.Player);
			// A price of zero or less skips the confirmation and sends the request at once.
			if (cost > 0)
			{
				MsgBoxMgr.Instance.ShowOKCancelMessage("提示", string.Format("是否花费{0}银两刷新集市？\n\n（每天早上8点重置刷新次数）", cost), RequestRefresh);
			}
			else
			{
				RequestRefresh();
			}
		});
		ctrlPair.GetCtrlComponent<Button>("BackBtn").onClick.AddListener(() => {
			gameObject.SetActive(false);
		});

		cdCtrl = gameObject.AddComponent<CountDownCtrl>();

		txtRefreshTimes = ctrlPair.GetCtrlComponent<Text>("txtRefreshTimes");
        PlayerMgr.Instance.Player.GrowProfile.AddListener("stt", onStatisticChanged = (a, b) =>
        {
            // Statistic changes only redraw the counter while shop 1 is shown, which matches
            // Refresh showing the counter only for that shop.
            if(type==1)
            {
                int times = PlayerMgr.Instance.Player.GrowProfile.GetStatisticData("33");
                txtRefreshTimes.text = string.Format("{0}/10", times);
            }
        });
        PlayerMgr.Instance.Player.Profile.AddListener("dCoin", OnDisbandChanged);

        // Registered under the class name, which is the same key Refresh performs at its end.
        RedPointMgr.Instance.Register(typeof(ShopDlg).Name, transform);
        JumpRegister();
	}

    void OnEnable()
    {
        Refresh();
        // The sync routine is keyed by this instance's id, so OnDisable removes only this dialog's
        // routine. Refresh also runs on every enable.
        IDirtyObject.RegisterSyncRoutine((int)ECComType.ST_ALL, GetInstanceID().ToString(), OnSyncPlayerData);
        DailyRefreshMgr.Instance.onDailyRefresh += Refresh;
    }

    void OnDisable()
    {
        IDirtyObject.UnregisterSyncRoutine((int)ECComType.ST_ALL, GetInstanceID().ToString());
        DailyRefreshMgr.Instance.onDailyRefresh -= Refresh;
    }

    void OnDestroy()
    {
        PlayerMgr.Instance.Player.GrowProfile.RemoveListener("stt", onStatisticChanged);
        PlayerMgr.Instance.Player.Profile.RemoveListener("dCoin", OnDisbandChanged);
    }

    private void OnSyncPlayerData(IDirtyObject d, Swift.Lib.Dbase db, Dbase dirtyField)
    {
        // Only profile syncs rebuild the view; other dirty objects are ignored.
        if (d is PlayerProfile)
        {
            Refresh();
        }
    }

	private void Refresh()
	{
		PlayerData player = PlayerMgr.Instance.Player;
		gemTxt.text = player.Profile.Gem.ToString();
		moneyTxt.text = player.Profile.Money.ToString();
		disbandTxt.text = player.Profile.DisbandCoin.ToString();

		// On the other tabs the button is hidden, and txtRefreshTimes keeps its last text.
		refreshBtn.gameObject.SetActive(type == 1);
        if(type==1)
        {
            int times = PlayerMgr.Instance.Player.GrowProfile.GetStatisticData("33");
            txtRefreshTimes.text = string.Format("{0}/10", times);
        }
		string tipStr = string.Empty;
		// Shop 2 gets a fixed tip. The other shops show the stage that GetShopNextStage returns
		// for the player's NeiliID, or an empty tip when it returns null.
		if (type == 2)
		{
			tipTxt.text = "名帖不够？看看挂机那里有多少——要不拜山踢馆也行~";
		}
		else
		{
			int neiliID = player.Profile.NeiliID;
			NeiliInfo nInfo = ConfigMgr.Instance.GetShopNextStage(neiliID, type);
			if (nInfo != null)
			{
				tipStr = string.Format("内力达到{0}{1}后，刷新集市将有机会出现更高级的货物", nInfo.level_name, nInfo.sub_level_name);
			}
			tipTxt.text = tipStr;
		}

		// Any countdown left from the previous tab is stopped before a new one may start.
		cdCtrl.Stop();

		long refreshTime = 0;

		if (type == 1)
		{
			// Shop 1 refreshes 10800000 ms, which is three hours, after its last refresh.
			refreshTime = player.Profile.LastMoneyShopRefreshTime + 10800000L;
		}
		else
		{
			// In this branch type is 0 or 2. Shop 0 uses NormalShopTime with the morning refresh
			// time, and shop 2 uses DisbandShopTime with the month refresh time.
			int day = type <= 1 ? GlobalConst.NormalShopTime : GlobalConst.DisbandShopTime;
			long lTime = type <= 1 ? player.Profile.LastMorningRefreshTime : player.Profile.LastMonthRefreshTime;
			System.DateTime dt = TimeUtil.GetDateTime(lTime);
			// The next refresh is at 08:00: on the same day if the last refresh was before 08:00,
			// otherwise day days later. For example, a last refresh at 09:30 with day 1 gives
			// 08:00 the next day.
			System.DateTime desDT = dt.Hour < 8 ? dt.Date.AddHours(8) : dt.Date.AddDays(day).AddHours(8);
			refreshTime = TimeUtil.GetTime(desDT);
		}

		long refresh = refreshTime - TimeUtil.GetTime(System.DateTime.Now);
		// Integer division drops partial days, so 1.9 days shows as 1. Anything under a day,
		// including a time already past, uses the live countdown instead.
		int surDay = (int)(refresh / ProjectS.Lib.TimeUtil.DAY_MILLISECONDS);
		if (surDay < 1)
		{
			cdCtrl.SetData(refreshTime, (t) =>
			{
				refreshTxt.text = string.Format("刷新时间：{0}", DlgHelper.GetTimeDesc(t));
			},
			() =>
			{
				// When the countdown ends it is only stopped; the view is not rebuilt here.
				cdCtrl.Stop();
			});
		}
		else
		{
			refreshTxt.text = string.Format("刷新时间：{0}天", surDay);
		}

		Container c = PlayerMgr.Instance.Player.GetShop(type);

		GameObjectUtil.ClearChildren(itemContent);
		List<ShopData> list = new List<ShopData>();
		foreach (Entity entity in c.Values)
		{
			// Every entity in the shop container is cast to ShopData, so an entity of any other
			// type would throw here.
			list.Add((ShopData)entity);
		}
		// Sorted ascending by Info.goods, so the display order does not depend on the container's
		// order.
		list.Sort((ShopData a, ShopData b) =>
		{
			return a.Info.goods - b.Info.goods;
		});
		for (int i = 0; i < list.Count; i++)
		{
			GameObject go = GameObjectUtil.CreateItem(itemPrefab, itemContent);
			ShopItemCtrl ctrl = go.GetComponent<ShopItemCtrl>();
			ctrl.SetData(list[i]);
		}
		RedPointMgr.Instance.Perform(typeof(ShopDlg).Name, null);
		RedPointMgr.Instance.Perform((int)eRedPoint.Jump_Shop, null);
	}

	void RequestRefresh()
	{
		Dbase reqD = new Dbase();
		reqD.Add("type", type);
		// On failure the server's description is shown and the view is left as it was.
		GameSession.Instance.SendAsyn_Lock(3502, reqD, (res) =>
		{
			if (!Swift.Server.RpcResponseUtil.IsSuccessAll(res))
			{
				MsgBoxMgr.Instance.ShowTipMessage(Swift.Server.RpcResponseUtil.Desc(res));
				return;
			}
			Refresh();
		});
	}

	private void OnDisbandChanged(object oldval,object newval)
	{
		// Only the disband coin text is updated; the rest of the view waits for the next Refresh.
		disbandTxt.text = PlayerMgr.Instance.Player.Profile.DisbandCoin.ToString();
	}

    /// <summary>
    /// 跳转
    /// </summary>
    void JumpRegister()
    {
        // Each jump picks a tab: JumpShopMoney selects Tg1 (type 1), JumpShopSectJu selects Tg2
        // (type 2) and JumpShopGem selects Tg0 (type 0).
        JumpMgr.Instance.Register((int)JumpType.JumpShopMoney, OnBtnMoney);
        JumpMgr.Instance.Register((int)JumpType.JumpShopSectJu, OnBtnDisband);
        JumpMgr.Instance.Register((int)JumpType.JumpShopGem, OnBtnGem);
    }

    void OnBtnMoney()
    {
        // Turning the target toggle on fires its listener, which sets type and calls Refresh. If
        // that toggle is already on, Unity fires no event and the view is not refreshed.
        Tg0.isOn = false;
        Tg1.isOn = true;
        Tg2.isOn = false;
    }
    void OnBtnDisband()
    {
        Tg0.isOn = false;
        Tg1.isOn = false;
        Tg2.isOn = true;
    }
    void OnBtnGem()
    {
        Tg0.isOn = true;
        Tg1.isOn = false;
        Tg2.isOn = false;
    }
}
