/*
 * Shows one task row. SetData stores the task id, state and receive callback, and ShowInfo then
 * reads the task config to fill the name, state view and rewards. State 0 shows progress from the
 * player's statistics and an incomplete button that only shows a tip. State 1 shows the receive
 * button, and state 2 shows neither button. The reward objects built for display are also exposed
 * through RewardList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Swift;
using DraroTia;
using Game.Config;
using Swift.Lib;

public class TaskItemCtrl : MonoBehaviour {
    Text txtName;
    Slider sdExp;
    Text txtProgress;
    Button btnInComplete;
    Button btnReceive;
    Transform tfRewardList;

    GameObject goItem;


    int taskid;
    /// <summary>
    /// ShowState handles 0, 1 and 2; any other value leaves the previous state view in place.
    /// </summary>
    int state;

    Action <TaskItemCtrl> OnReceive;

    List<Dbase> lstBonus;

    #region 属性

    public int TaskID {
        get { 
            return this.taskid; 
        }
    }

    /// <summary>
    /// Returns the live list, which ShowReward clears and refills on each SetData.
    /// </summary>
    public List<Dbase> RewardList {
        get {
            return this.lstBonus;
        }
    }

    #endregion

	void Awake () {
        
        UICtrlPair uiPair = GetComponent<UICtrlPair>();
        this.txtName            = uiPair.GetCtrlComponent<Text>("taskname");
        this.sdExp              = uiPair.GetCtrlComponent<Slider>("exp");
        this.txtProgress        = uiPair.GetCtrlComponent<Text>("txtprogress");
        this.btnInComplete      = uiPair.GetCtrlComponent<Button>("btnincomplete");
        this.btnReceive         = uiPair.GetCtrlComponent<Button>("btnreceive");
        this.tfRewardList       = uiPair.GetCtrlComponent<Transform>("rewardlist");

        this.btnReceive.onClick.AddListener(OnBtnReceive);
        this.btnInComplete.onClick.AddListener(OnBtnInComplete);

        lstBonus = new List<Dbase>();
	}

    public void SetData(int tid, int st, Action<TaskItemCtrl> ReceiveEvent){
        this.taskid = tid;
        this.state = st;
        this.OnReceive = ReceiveEvent;

        this.ShowInfo();
    }

    public void SetState(int st) {
        // Updates only the state view; the name and rewards stay as the last SetData left them.
        this.state = st;
        ShowState(this.state);
    }
	
	private void ShowInfo(){
        TaskInfo taskInfo = ConfigMgr.Instance.GetTaskInfo(this.taskid);
        this.txtName.text = taskInfo.task_desc;
        ShowState(this.state);
        ShowReward(taskInfo.reward_id);
   
    }

    private void ShowState(int task_state) {
        switch (task_state)
        {
            case 0:
                Game.Config.TaskInfo taskInfo = Game.Config.ConfigMgr.Instance.GetTaskInfo(this.taskid);
                // Progress reads the statistic keyed by the task's effect_para and shows 0 when
                // that key is absent. Example: with task_require 10 and a statistic of 4, the text
                // is "4 / 10". The slider stays at 0 whatever the progress.
                if (PlayerMgr.Instance.Player.GrowProfile.StatisticData.ContainsKey(taskInfo.effect_para.ToString()))
                {
                    this.txtProgress.text = string.Format("{0} / {1}", (PlayerMgr.Instance.Player.GrowProfile.GetStatisticData(taskInfo.effect_para.ToString())), taskInfo.task_require);
                }
                else {
                    this.txtProgress.text = string.Format("0 / {0}", taskInfo.task_require);
                }

                this.sdExp.value = 0f;

                btnInComplete.gameObject.SetActive(true);
                btnReceive.gameObject.SetActive(false);

                break;
            case 1:
                this.txtProgress.text = "完成";
                this.sdExp.value = 1f;

                btnInComplete.gameObject.SetActive(false);
                btnReceive.gameObject.SetActive(true);

                break;
            case 2:
                this.txtProgress.text = "已领取";
                this.sdExp.value = 1f;

                btnInComplete.gameObject.SetActive(false);
                btnReceive.gameObject.SetActive(false);

                break;
        }
    }

    private void ShowReward(int rewardID) { 
        
        GameObjectUtil.ClearChildren(this.tfRewardList);
        // Clearing both the children and the list keeps RewardList in step with the items on
        // screen.
        lstBonus.Clear();
        
        List<RewardInfo> lstRewardInfo = ConfigHelper.GetRewardList(rewardID);
        if (lstRewardInfo.Count > 0)
			{
				RewardInfo ri = null;
				GameObject go = null;
                // The prefab is loaded once per ShowReward call, and only when at least one reward
                // exists.
                GameObject bonusPrefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");
				for (int i = 0; i < lstRewardInfo.Count; i++)
				{
					ri = lstRewardInfo[i];
                    go = GameObjectUtil.CreateItem(bonusPrefab, this.tfRewardList);
                    // Reward items are drawn at 0.8 scale in x and y.
                    go.transform.localScale = new Vector3(0.8f, 0.8f, 1);
					if (go != null)
					{                        
						BonusCtrl ctrl = go.GetComponent<BonusCtrl>();

						Dbase bonusObj = BonusUtil.BuildBonus(ri.reward_type , ri.reward_count, ri.reward_result_id);
                        lstBonus.Add(bonusObj);
						
						ctrl.SetData(bonusObj);
					}
				}

			}

    }

    // Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    private void OnBtnReceive()
    {

        if (OnReceive == null)
        {
            return;
        }
        // The callback receives this row, so its owner can read TaskID and RewardList.
        OnReceive(this);
    }

    private void OnBtnInComplete() {
        SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("该任务尚未完成");
    }

}
