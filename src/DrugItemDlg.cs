/*
 * Fills one item slot from a Stuff (icon, rank frame, count and description) and passes clicks on
 * the icon to a callback that the owner supplies along with that Stuff. Awake finds the child
 * controls and hooks the click, so SetData has to run after Awake for the slot to show data.
 */
using System;
using DraroTia;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DrugItemDlg : MonoBehaviour
{
    private Image imgIcon;
    private Image imgFrame;
    private Text txtNum;
    private Text txtEffect;

    private Stuff item = null;
    private Action<Stuff> OnClickEvent = null;

    private void Awake()
    {
        var comTemp = GetComponent<UICtrlPair>();
        imgIcon = comTemp.GetCtrlComponent<Image>("imgIcon");
        imgFrame = comTemp.GetCtrlComponent<Image>("imgFrame");
        txtNum = comTemp.GetCtrlComponent<Text>("txtNum");
        txtEffect = comTemp.GetCtrlComponent<Text>("txtEffect");


        // Only the icon image listens for clicks. The frame and the two texts get no listener
        // here.
        EventTriggerListener.Get(imgIcon.gameObject).onPointerClick.AddListener(OnIconClick);
    }


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 设置Prefab初始数据
    /// </summary>
    public void SetData(Stuff st, Action<Stuff> ClickEvent)
    {
        item = st;
        OnClickEvent = ClickEvent;

        // Both sprites are looked up by the Stuff's numeric icon and rank fields turned into
        // strings.
        imgIcon.sprite = IconMgr.GetItem(st.stInfo.icon.ToString());
        imgFrame.sprite = IconMgr.GetComFrame(st.stInfo.rank.ToString());
        txtNum.text = st.Count.ToString();
        txtEffect.text = st.stInfo.desc;
    }

    private void OnIconClick(PointerEventData data)
    {
        // A click before SetData, or after SetData with a null callback, does nothing.
        if (OnClickEvent == null)
            return;
        OnClickEvent(item);
    }
}
