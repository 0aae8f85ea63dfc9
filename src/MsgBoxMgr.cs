/*
 * Tips are loaded straight onto the top canvas and destroyed by a timer. Boxes are shown through
 * DlgMgr in the top group and filled by Show, which binds the OK button and, when the prefab has
 * one, the cancel button.
 */
using System;
using System.Collections;
using Swift;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tips and message boxes over everything, on the top canvas. A tip goes away by itself after a
/// few seconds; a box stays until one of its buttons is clicked.
/// </summary>
public class MsgBoxMgr : SingleInstance<MsgBoxMgr>
{
    private const float TipSeconds = 3f;

    public void ShowTipMessage(string msg)
    {
        GameObject tip = DlgMgr.Instance.LoadDlg("MsgBox/TipMessage", DlgMgr.Instance.TopCanvas);
        tip.GetComponent<UICtrlPair>().GetCtrlComponent<Text>("txtMsg").text = msg;
        // The wait runs as a coroutine started on NetworkBehaviour.Instance.
        NetworkBehaviour.Instance.StartCoroutine(DestroyLater(tip));
    }

    private IEnumerator DestroyLater(GameObject tip)
    {
        yield return new WaitForSeconds(TipSeconds);
        GameObject.Destroy(tip);
    }

    public void ShowOKMessage(string title, string msg, Action onOk = null)
    {
        Show("MsgBox/OKMessage", title, msg, onOk, null);
    }

    public void ShowOKCancelMessage(string title, string msg, Action onOk, Action onCancel = null)
    {
        Show("MsgBox/OKCancelMessage", title, msg, onOk, onCancel);
    }

    public void ShowInputMessage(string title, Action<string> onOk)
    {
        UICtrlPair pair = null;
        // pair is read inside the OK handler only when OK is clicked, after Show has returned and
        // set it; the field's text is then passed to onOk.
        pair = Show("MsgBox/InputMessage", title, null, () => onOk(pair.GetCtrlComponent<InputField>("ipfInput").text), null);
        // The input is cleared each time the box is shown.
        pair.GetCtrlComponent<InputField>("ipfInput").text = string.Empty;
    }

    private UICtrlPair Show(string name, string title, string msg, Action onOk, Action onCancel)
    {
        GameObject box = DlgMgr.Instance.ShowDlg(name, DlgGroup.Top);
        var pair = box.GetComponent<UICtrlPair>();
        pair.GetCtrlComponent<Text>("txtTitle").text = title;
        if (msg != null)
            pair.GetCtrlComponent<Text>("txtMsg").text = msg;
        Bind(pair.GetCtrlComponent<Button>("btnOK"), box, onOk);
        // Boxes without a btnCancel child bind only OK.
        if (box.transform.Find("btnCancel") != null)
            Bind(pair.GetCtrlComponent<Button>("btnCancel"), box, onCancel);
        return pair;
    }

    private static void Bind(Button btn, GameObject box, Action action)
    {
        // Earlier listeners are removed, so a click runs only the action of the latest call.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            // The box is hidden before the action runs, and a null action only hides it.
            box.SetActive(false);
            if (action != null)
                action();
        });
    }
}
