/*
 * Builds the task list for the player from the profile's TaskList, where each array index is the
 * task id and the value is its state. SetData makes one item per daily (type 1) and main (type 3)
 * task, sorts both groups and picks a tab. The two toggles then show one group at a time through
 * SetFilter. The daily tab runs a countdown that rebuilds the dialog when it ends. The main tab
 * shows a completion bar. Claiming a task goes through an async request, and on success the
 * claimed item is removed.
 */
using Game.Config;
using DraroTia;
using DraroTia.Business;
using Swift;
using Swift.Lib;
using Swift.Server;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TaskDlg : MonoBehaviour
{
    private Transform tfContainer;
    private GameObject goItem;

    private Button btnBack;
    
    //进度相关
    private Slider sdPro;
    private Text txtPro;

    //倒计时相关
    private Text txtCD;

    //过滤
    private Toggle tgDaily;
    private Toggle tgMain;

    //红点
    private GameObject goMainRedpoint;

    //ui对象
    private List<TaskItemCtrl> lstItems;

    /// <summary>
    /// Caps only the number of main task items created; daily items are not capped.
    /// </summary>
    const int LINESINVIEW = 30;

    void Awake()
    {
        lstItems = new List<TaskItemCtrl>();

        UICtrlPair ctrl = this.GetComponent<UICtrlPair>();
        this.tfContainer = ctrl.GetCtrlComponent<Transform>("tfContainer");
        this.goItem = ctrl.GetCtrl("goItem");

        this.sdPro = ctrl.GetCtrlComponent<Slider>("pro");
        this.txtPro = ctrl.GetCtrlComponent<Text>("txtpro");

        this.txtCD = ctrl.GetCtrlComponent<Text>("lefttime");

        this.tgDaily = ctrl.GetCtrlComponent<Toggle>("tgdaily");
        this.tgDaily.onValueChanged.AddListener(OntgDailyClick);
        this.tgMain = ctrl.GetCtrlComponent<Toggle>("tgmain");
        this.tgMain.onValueChanged.AddListener(OntgMainClick);
        
        this.btnBack = ctrl.GetCtrlComponent<Button>("BackBtn");
        btnBack.onClick.AddListener(OnBtnBack);
        
        // The main tab's red point is looked up once here and is turned off every time the list is
        // rebuilt.
        this.goMainRedpoint = this.tgMain.transform.Find("red").gameObject;

        RedPointMgr.Instance.Register("TaskDlg", this.transform);

        this.JumpRegister();
    }

    void JumpRegister()
    {
        JumpMgr.Instance.Register(30501, OnBtnDaily);
        JumpMgr.Instance.Register(30502, OnBtnMain);
    }

    /// <summary>
    /// Clears and recreates every item, so it can be called again safely, as the countdown end
    /// does. A missing task config shows a tip and skips that id.
    /// </summary>
    public void SetData()
    {
        int taskid;
        int state;
        int selectType = 1;
        bool showDaily=false;
        bool showMain=false;
        List<KeyValuePair<int, int>> tasksDaily = new List<KeyValuePair<int, int>>();
        List<KeyValuePair<int, int>> tasksMain = new List<KeyValuePair<int, int>>();

        PlayerProfile profile = PlayerMgr.Instance.Player.Profile;
        TaskInfo info = null;
        for (int i = 0; i < profile.TaskList.Length; i++)
        {
            taskid = i;
            state = profile.TaskList[i];
            info = ConfigMgr.Instance.GetTaskInfo(taskid);
            if (info == null)
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage("找不到id="+taskid);
                continue;
            }

            // Main tasks in state 2 get no item at all. Daily tasks in state 2 stay in the list
            // and are sorted last.
            if (info.task_type == 3 && state==2)
            {
                continue;
            }

            if (info.task_type == 3 && state == 1)
            {
                showMain = true;
            }

            if (info.task_type == 1 && state == 1)
            {
                showDaily = true;
            }

            if (info.task_type == 3)
            {
                tasksMain.Add(new KeyValuePair<int, int>(taskid, state));
            }

            if (info.task_type == 1)
            {
                tasksDaily.Add(new KeyValuePair<int, int>(taskid, state));
            }

            
        }

        // The main tab is chosen only when some main task is in state 1 and no daily task is. In
        // every other case the daily tab is chosen.
        if (showDaily != showMain)
        {
            selectType = !showMain ? 1 : 3;
        }

        tasksMain.Sort(Sort);
        tasksDaily.Sort(Sort);

        GameObjectUtil.ClearChildren(this.tfContainer);
        lstItems.Clear();
        TaskItemCtrl itemCtrl;
        GameObject itemObj;
        for (int i = 0, len = Math.Min(LINESINVIEW, tasksMain.Count); i < len; i++)
        {
            itemObj = GameObjectUtil.CreateItem(this.goItem, this.tfContainer);
            if (itemObj != null)
            {
                itemCtrl = itemObj.GetComponent<TaskItemCtrl>();
                itemCtrl.SetData(tasksMain[i].Key, tasksMain[i].Value, Receive);

                lstItems.Add(itemCtrl);
            }
        }

        for (int i = 0; i < tasksDaily.Count; i++)
        {
            itemObj = GameObjectUtil.CreateItem(this.goItem, this.tfContainer);
            if (itemObj != null)
            {
                itemCtrl = itemObj.GetComponent<TaskItemCtrl>();
                itemCtrl.SetData(tasksDaily[i].Key, tasksDaily[i].Value, Receive);
                lstItems.Add(itemCtrl);
            }
        }

        //滚动归零
        Vector2 pos = this.tfContainer.localPosition;
        pos.y = 0f;
        this.tfContainer.localPosition = pos;


        // A Unity Toggle raises onValueChanged only when its value changes. When the wanted toggle
        // is already on, SetFilter is called directly; otherwise turning it on fires the listener,
        // which calls SetFilter.
        if(!showDaily && showMain)
        {
            if (tgMain.isOn)
            {
                SetFilter(3);
            } else
            {
                tgMain.isOn = true;
            }
        } else if (tgDaily.isOn)
        {
            SetFilter(1);
        } else
        {
            tgDaily.isOn = true;
        }


        this.goMainRedpoint.SetActive(false);
        RedPointMgr.Instance.Perform("TaskDlg", null);
    }

    /// <summary>
    /// Shows only the items whose task type matches. Items whose config is missing keep their
    /// current visibility.
    /// </summary>
    void SetFilter(int tasktype)
    {
        TaskInfo info;
        for (int i = 0; i < lstItems.Count; i++)
        {
            info = ConfigMgr.Instance.GetTaskInfo(lstItems[i].TaskID);
            if (info == null) continue;
            lstItems[i].gameObject.SetActive(info.task_type == tasktype);
        }


        this.sdPro.gameObject.SetActive(tasktype == 3);
        this.txtCD.gameObject.SetActive(tasktype == 1);

        if(tasktype == 1)
        {
            //设置倒计时，重置
            long endTime = 0;
            // Once the hour of day has reached DailyRefreshMgr.RefreshHour, the end time is next
            // day's zero time plus 28800000 ms (eight hours). Before that hour it is today's zero
            // time plus the same offset.
            if (TimeUtil.GetHourOfDay(TimeUtil.GetTime()) >= DailyRefreshMgr.RefreshHour)
            {
                endTime = TimeUtil.GetZeroTime(TimeUtil.GetTime()) + ProjectS.Lib.TimeUtil.DAY_MILLISECONDS + 28800000L;
            } else
            {
                endTime = TimeUtil.GetZeroTime(TimeUtil.GetTime()) + 28800000L;
            }
            
            CountDownCtrl cd = this.GetComponent<CountDownCtrl>();
            // The tick callback rewrites the label. The end callback stops the countdown and
            // rebuilds the whole list, which starts a new countdown.
            cd.SetData(endTime, (long t) => {
                this.txtCD.text = string.Format("刷新时间：{0}", DlgHelper.GetTimeDesc(t));
            }, () => {
                cd.Stop();
                this.SetData();
            });
        } else
        {
            SetPro();
        }
    }

    /// <summary>
    /// Orders items by state, with state 2 always last and other states from highest to lowest. For
    /// example, states 1, 0 and 2 sort as 1, 0, 2. Ties are ordered by the config sort field, then
    /// by id, both ascending.
    /// </summary>
    int Sort(KeyValuePair<int, int> a, KeyValuePair<int, int> b)
    {
        if (b.Value != a.Value)
        {
            if (b.Value == 2) return -1;
            if (a.Value == 2) return 1;
        }

        int rt = b.Value.CompareTo(a.Value);

        if (rt == 0)
        {
            TaskInfo infoA = ConfigMgr.Instance.GetTaskInfo(a.Key);
            TaskInfo infoB = ConfigMgr.Instance.GetTaskInfo(b.Key);
            rt = infoA.sort.CompareTo(infoB.sort);
            if (rt == 0)
            {
                rt = infoA.id.CompareTo(infoB.id);
            }
        }

        return rt;
    }

    /// <summary>
    /// Counts every non-daily task with a config as the total, and those in state 2 as done. For
    /// example, 3 of 12 gives 0.25 and "3 / 12". With no such tasks it shows 0 and "0 / 0" rather
    /// than dividing by zero.
    /// </summary>
    void SetPro()
    {
        int cur = 0;
        int max = 0;
        PlayerProfile profile = PlayerMgr.Instance.Player.Profile;
        TaskInfo info = null;
        for (int i = 0; i < profile.TaskList.Length; i++)
        {
            info = ConfigMgr.Instance.GetTaskInfo(i);
            if (info == null || info.task_type == 1) continue;

            if (profile.TaskList[i] == 2)
            {
                cur++;
            }

            max++;
        }

        if (max > 0)
        {
            sdPro.value = cur * 1f / max;
            txtPro.text = string.Format("{0} / {1}", cur, max);
        }
        else
        {
            sdPro.value = 0;
            txtPro.text = string.Format("{0} / {1}", 0, 0);
        }

    }

    void OntgMainClick(bool val)
    {
        if (val)
        {
            SetFilter(3);
        }
    }

    /// <summary>
    /// Turning daily off first and main on second leaves main as the selected tab, and that change
    /// triggers SetFilter(3) through the listener.
    /// </summary>
    void OnBtnMain()
    {
        tgDaily.isOn = false;
        tgMain.isOn = true;
    }

    void OntgDailyClick(bool val)
    {
        if (val)
        {
            SetFilter(1);
        }
    }

    void OnBtnDaily()
    {
        tgDaily.isOn = true;
        tgMain.isOn = false;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Sends the task id as request 3300. On success, the item is removed and the progress and
    /// reward tip are updated only when the profile now reports state 2 for that task. On failure,
    /// the server's description is shown in a message box.
    /// </summary>
    void Receive(TaskItemCtrl ctrl)
    {
        int taskid = ctrl.TaskID;
        Dbase arg = new Dbase();
        arg.Add("taskid", taskid);
        GameSession.Instance.SendAsyn(3300, arg, (Dbase res) => {
            if (RpcResponseUtil.IsSuccessAll(res))
            {
                if (PlayerMgr.Instance.Player.Profile.GetTaskState(taskid) == 2)
                {
                    lstItems.Remove(ctrl);
                    UnityEngine.GameObject.Destroy(ctrl.gameObject);
                    SetPro();

                    SingleInstance<MsgBoxMgr>.Instance.ShowTipMessage(bnCommonHelper.GetRewardStr(ctrl.RewardList));
                }
            } else
            {
                SingleInstance<MsgBoxMgr>.Instance.ShowOKMessage(string.Empty, RpcResponseUtil.Desc(res), null);
            }
        }, true, 4000);
    }


    void OnBtnBack()
    {
        this.gameObject.SetActive(false);
    }
}
