/*
 * Shows a list of bonus entries under a tip line. SetData writes the tip and empties the list
 * container. It then creates one BonusItem prefab instance per Dbase and hands each one to that
 * instance's BonusCtrl. Clicking the background hides the dialog.
 */
using Game.Config;
using Swift.Lib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BonusDlg : MonoBehaviour
{
    private Text tipTxt;

    private GameObject itemPrefab;
    private Transform contentTrans;

    private void Awake()
    {
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        this.tipTxt = ctrlPair.GetCtrlComponent<Text>("TipTxt");
        this.contentTrans = ctrlPair.GetCtrlComponent<Transform>("Lst");
        this.itemPrefab = ABResMgr.LoadMainAsset<GameObject>("BonusItem");

        // Any pointer click on the BG control only deactivates the dialog. The tip text and the
        // list items stay until the next SetData call.
        EventTriggerListener.Get(ctrlPair.GetCtrl("BG")).onPointerClick.AddListener((__) =>
        {
            gameObject.SetActive(false);
        });
    }

    public void SetData(List<Dbase> bonusLst, string tip = "")
    {
        tipTxt.text = tip;
        // Old items are removed first, so calling SetData again replaces the rows rather than
        // adding to them.
        GameObjectUtil.ClearChildren(contentTrans);
        for (int i = 0; i < bonusLst.Count; i++)
        {
            var bonus = bonusLst[i];

            var goItem = GameObjectUtil.CreateItem(itemPrefab, contentTrans);
            var script = goItem.GetComponent<BonusCtrl>();
            script.SetData(bonus);
        }
    }
}
