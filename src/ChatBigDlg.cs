/*
 * Shows recent chat messages in a scroll list and sends new ones. ShowData rebuilds the list from
 * ChatMgr, creating a "mine" or an "other" item per message, and scrolls to the bottom a frame
 * later. The listener lives from Awake to OnDestroy, so it fires while hidden too, and RefreshMsg
 * ignores those calls.
 */
using Swift;
using Game.Config;
using Swift.Lib;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatBigDlg : MonoBehaviour
{
    private Transform tfContainer;
    private InputField editor;
    private Button btnSend;
    private GameObject goMyItem;
    private GameObject goOtherItem;

    private ScrollRect scrollrect;

    void Awake()
    {
        UICtrlPair ctrlPair = GetComponent<UICtrlPair>();
        this.tfContainer = ctrlPair.GetCtrlComponent<Transform>("Content");
        this.btnSend = ctrlPair.GetCtrlComponent<Button>("btnSend");
        btnSend.onClick.AddListener(OnSend);
        this.editor = ctrlPair.GetCtrlComponent<InputField>("InputBox");
        goMyItem = ctrlPair.GetCtrl("MyItem");
        goOtherItem = ctrlPair.GetCtrl("OtherItem");
        scrollrect = ctrlPair.GetCtrlComponent<ScrollRect>("scrollrect");

        ChatMgr.Instance.AddChatMsgListener(RefreshMsg);
    }

    void OnDestroy()
    {
        ChatMgr.Instance.RemoveChatMsgListener(RefreshMsg);
    }

    public void ShowData()
    {
        GameObjectUtil.ClearChildren(tfContainer);
        var lst = ChatMgr.Instance.GetMsg(20);
        // Items are added from the last list entry to the first, so on screen they appear in
        // reverse of GetMsg's order.
        for (int i = lst.Count - 1; i >= 0; i--)
        {
            AddItem(lst[i]);
        }
        // Waiting for end of frame lets the layout include the new items. A value of 0 is the
        // bottom of a vertical ScrollRect.
        StartCoroutine(OnUpdateScroll(0));
    }

    private void AddItem(ChatData data)
    {
        GameObject go;
        // Ownership is decided only by matching the sender name against the player's nickname.
        if (data.name == PlayerMgr.Instance.Player.Profile.NickName)
        {
            go = GameObjectUtil.CreateItem(goMyItem, tfContainer);
        }
        else
        {
            go = GameObjectUtil.CreateItem(goOtherItem, tfContainer);
        }

        go.transform.Find("NameTxt").GetComponent<Text>().text = data.name;
        go.transform.Find("InfoTxt").GetComponent<Text>().text = data.msg;
    }

    private void OnSend()
    {
        if (string.IsNullOrEmpty(editor.text))
        {
            return;
        }
        Dbase data = new Dbase();
        data.Add("msg", editor.text);
        GameSession.Instance.SendAsyn((int)CMDCode.ChatCross, data);
        // The list isn't touched here. It changes only when ChatMgr calls RefreshMsg.
        editor.text = string.Empty;
    }

    private void RefreshMsg(ChatData data)
    {
        if (!gameObject.activeSelf) return;

        ShowData();
    }

    IEnumerator OnUpdateScroll(float normalizedPos)
    {
        yield return new WaitForEndOfFrame();
        scrollrect.verticalNormalizedPosition = normalizedPos;
    }

    private void OnBackBtn()
    {
        gameObject.SetActive(false);
    }
}
