/*
 * Shows the help panel for one rule type and offers a full game reset. SetData activates exactly
 * one of fifteen panels, numbered 1 to 15 in field order, and hides the rest; any other number
 * hides them all. The reset button asks for confirmation and sends a reset request with the
 * account and channel. On success, it deletes local preferences and quits the app.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Swift;
using Swift.Lib;
using Swift.Server;

public class RuleDlg : MonoBehaviour
{
	private GameObject towerOb;
	private GameObject bonusOb;
	private GameObject arenaOb;
	private GameObject resetOb;
	private GameObject lotteryNormOb;
	private GameObject lotteryCampOb;
	private GameObject skillOb;
	private GameObject RankUpOb;
	private GameObject TestDescOb;
	private GameObject CourseOb;
	private GameObject ChallengeOb;
	private GameObject TrialOb;
	private GameObject NeiliOb;
    private GameObject GongfaOb;
    private GameObject SkillTreeOb;
    private Button ResetBtn;

	private void Awake()
	{
		UICtrlPair ctrlPair = transform.GetComponent<UICtrlPair>();
		towerOb = ctrlPair.GetCtrl("Tower");
		bonusOb = ctrlPair.GetCtrl("Bonus");
		arenaOb = ctrlPair.GetCtrl("Arena");
		resetOb = ctrlPair.GetCtrl("Reset");
		lotteryNormOb = ctrlPair.GetCtrl("LotteryNorm");
		lotteryCampOb = ctrlPair.GetCtrl("LotteryCamp");
		skillOb = ctrlPair.GetCtrl("Skill");
		RankUpOb = ctrlPair.GetCtrl("RankUp");
		TestDescOb = ctrlPair.GetCtrl("TestDesc");
		CourseOb = ctrlPair.GetCtrl("Course");
		ChallengeOb = ctrlPair.GetCtrl("Challenge");
		TrialOb = ctrlPair.GetCtrl("Trial");
		NeiliOb = ctrlPair.GetCtrl("Neili");
		GongfaOb = ctrlPair.GetCtrl("Gongfa");
        SkillTreeOb = ctrlPair.GetCtrl("SkillTree");
		ResetBtn = ctrlPair.GetCtrlComponent<Button>("ResetBtn");
		ResetBtn.onClick.AddListener(OnResetBtn);

		Button btnClose = ctrlPair.GetCtrlComponent<Button>("CloseBtn");
		// The close button and a click on the background both only deactivate the dialog, so the
		// panel state is kept until the next SetData.
		btnClose.onClick.AddListener(delegate
		{
			gameObject.SetActive(false);
		});

		EventTriggerListener.Get(ctrlPair.GetCtrl("BG")).onPointerClick.AddListener(delegate(PointerEventData d)
		{
			gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Example: ruleType 10 shows only the Course panel.
	/// </summary>
	public void SetData(int ruleType, params int[] args)
	{
		towerOb.SetActive(ruleType == 1);
		bonusOb.SetActive(ruleType == 2);
		arenaOb.SetActive(ruleType == 3);
		resetOb.SetActive(ruleType == 4);
		lotteryNormOb.SetActive(ruleType == 5);
		lotteryCampOb.SetActive(ruleType == 6);
		skillOb.SetActive(ruleType == 7);
		RankUpOb.SetActive(ruleType == 8);
		TestDescOb.SetActive(ruleType == 9);
		CourseOb.SetActive(ruleType == 10);
		ChallengeOb.SetActive(ruleType == 11);
		TrialOb.SetActive(ruleType == 12);
		NeiliOb.SetActive(ruleType == 13);
        GongfaOb.SetActive(ruleType == 14);
        SkillTreeOb.SetActive(ruleType == 15);
	}

	private void OnResetBtn()
	{
		// AccountReset runs only if the player confirms.
		MsgBoxMgr.Instance.ShowOKCancelMessage("游戏重开", "确定关闭并开始新的游戏吗？\n<color=red>游戏进度、人物、武功、装备和资源将会清空！</color>", AccountReset);
	}

	private void AccountReset()
	{
		Dbase reqD = new Dbase();
		// The request carries the player id and the channel; the reply is handled in
		// ResetCallback.
		reqD.Add("account", ProjectS.Game.Player.Instance.PlayerID);
		reqD.Add("channel", Global.Chanel);
		GameSession.Instance.SendAsyn(9000, reqD, ResetCallback);
	}

	private void ResetCallback(Dbase response)
	{
		if (RpcResponseUtil.IsSuccess(response))
		{
			// All PlayerPrefs keys are removed before quitting. Application.Quit has no effect in
			// the editor.
			PlayerPrefs.DeleteAll();
			Application.Quit();
		}
		else
		{
			// On failure nothing local is changed and the game keeps running.
			MsgBoxMgr.Instance.ShowTipMessage("重置失败！");
		}
	}
}
