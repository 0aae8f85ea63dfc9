/*
 * Shows the two entry buttons for the tower and trial dialogs. SetData turns each red point on
 * when the main stage has reached that feature's unlock constant and its known key is not yet set.
 * A click below the unlock stage only shows a tip naming the level to finish. Otherwise it opens
 * the dialog, and on the first visit it sets the known key, hides the point and raises
 * "RedPointRead".
 */
using UnityEngine;
using DraroTia;
using Swift.Lib;
using Swift.Server;
using UnityEngine.UI;
using DG.Tweening;

public class DlgJianghu : MonoBehaviour {
    public Button btnTower;
    public Button btnTrain;
    GameObject goTowerRedPoint;
    GameObject goTrainRedPoint;
    /// <summary>
    /// Each button needs a child named "redpoint"; it is cached here so later calls can toggle it
    /// directly.
    /// </summary>
    void Awake()
    {
        btnTower.onClick.AddListener(btnTower_OnClick);
        btnTrain.onClick.AddListener(btnTrain_OnClick);
        goTowerRedPoint=btnTower.transform.Find("redpoint").gameObject;
        goTrainRedPoint=btnTrain.transform.Find("redpoint").gameObject;

    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void SetData() 
    {
        DealRedPoint(PlayerMgr.Instance.Player.Profile.MainStage);
    }

    private void DealRedPoint(int stageid)
    {
        // Both points are turned off first so a point from an earlier call does not linger once
        // its conditions stop holding.
        goTowerRedPoint.SetActive(false);
        goTrainRedPoint.SetActive(false);
        if (!RedPointHelper.Instance.CheckKnown("towerKnown") &&
            stageid >= GlobalConst.ForceShowUnlock)
        {
            goTowerRedPoint.SetActive(true);
        }
        if (!RedPointHelper.Instance.CheckKnown("trainKnown") &&
            stageid >= GlobalConst.TrainUnlock)
        {
            goTrainRedPoint.SetActive(true);
        }      
    }

    private void btnTower_OnClick()
    {
        if (PlayerMgr.Instance.Player.Profile.MainStage < GlobalConst.ForceShowUnlock)
        {
            MsgBoxMgr.Instance.ShowTipMessage(string.Format("完成{0}可解锁【铜人阵】",
                Game.Config.ConfigHelper.GetLevelName(GlobalConst.ForceShowUnlock)));
            return;
        }

        DlgMgr.Instance.ShowDlg("TowerDlg", DlgGroup.Middle,null);

        // The dialog is already open at this point; the known-key bookkeeping below runs only on
        // the first visit.
        if (RedPointHelper.Instance.CheckKnown("towerKnown"))
        {
            return;
        }
        RedPointHelper.Instance.SetKnown("towerKnown");
        goTowerRedPoint.SetActive(false);
        EventSystemManager.Instance.Execute("RedPointRead", null);
    }

    private void btnTrain_OnClick()
    {        
        if (PlayerMgr.Instance.Player.Profile.MainStage < GlobalConst.TrainUnlock)
        {
            MsgBoxMgr.Instance.ShowTipMessage(string.Format("完成{0}可解锁【试炼】",
                Game.Config.ConfigHelper.GetLevelName(GlobalConst.TrainUnlock)));
            return;
        }

        DlgMgr.Instance.ShowDlg("TrialDlg", DlgGroup.Middle, null);

        if (RedPointHelper.Instance.CheckKnown("trainKnown"))
        {
            return;
        }
        RedPointHelper.Instance.SetKnown("trainKnown");
        goTrainRedPoint.SetActive(false);
        EventSystemManager.Instance.Execute("RedPointRead", null);
    }
}
