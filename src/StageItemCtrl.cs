/*
 * Renders one main-line stage node as passed, locked or current by comparing its id with the
 * player's next main stage. Clicking the current node's fight control opens the stage view dialog
 * for that stage.
 */
using Swift;
using UnityEngine;
using UnityEngine.UI;
using Game.Config;
using DraroTia;
using UnityEngine.EventSystems;

public class StageItemCtrl : MonoBehaviour {

    private Transform trans;
    private GameObject passOb;
    private GameObject lockOb;
    private GameObject fightOb;
    private Text stageTxt;
    private Text nameTxt;

    private StageInfo stageInfo;

	void Awake () {
        trans = GetComponent<Transform>();

        UICtrlPair uiPair = GetComponent<UICtrlPair>();

        passOb = uiPair.GetCtrl("PassOb");
        lockOb = uiPair.GetCtrl("LockOb");
        fightOb = uiPair.GetCtrl("FightOb");

        stageTxt = uiPair.GetCtrlComponent<Text>("StageTxt");
        nameTxt = uiPair.GetCtrlComponent<Text>("NameTxt");




        EventTriggerListener.Get(fightOb).onPointerClick.AddListener((PointerEventData d) => { 
            // Clicks before SetData, or after SetData(null), do nothing.
            if(stageInfo != null){

                GameObject go = DlgMgr.Instance.ShowDlg("StageViewDlg", DlgGroup.Middle);
                StageViewDlg dlg = go.GetComponent<StageViewDlg>();
                dlg.SetData(stageInfo);
            }
            
        });



	}

    public Transform Trans {
        get { 
            return this.trans;
        }
    }

    public void SetData(StageInfo stageInfo) { 
        this.stageInfo = stageInfo;



        // A null stage clears the stored stage but leaves the node's earlier visuals as they were.
        if (stageInfo == null) {
            return;
        }

        PlayerData player = PlayerMgr.Instance.Player;
        int curStage = ConfigMgr.Instance.GetMainNextStage(player.Profile.MainStage);

        // Exactly one state shows: ids below the next stage are passed, ids above it are locked,
        // and the equal id is fightable.
        passOb.SetActive(stageInfo.id < curStage);
        lockOb.SetActive(stageInfo.id > curStage);
        fightOb.SetActive(stageInfo.id == curStage);

        stageTxt.text = stageInfo.process_desc;
        nameTxt.text = stageInfo.name;

    }


}
