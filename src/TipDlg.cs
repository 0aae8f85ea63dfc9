/*
 * Fills a tip panel's title and text and moves the panel to the anchor's summed position. A click
 * on the background button hides the whole object.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 说明浮窗：标题和内容，摆在点到的控件旁边；点任意处关闭。
/// </summary>
public class TipDlg : MonoBehaviour
{
    private Transform tfPanel;
    private Text txtTitle;
    private Text txtContent;

    void Awake()
    {
        UICtrlPair pair = GetComponent<UICtrlPair>();
        tfPanel = pair.GetCtrlComponent<Transform>("Panel");
        txtTitle = pair.GetCtrlComponent<Text>("txtTitle");
        txtContent = pair.GetCtrlComponent<Text>("txtContent");
        pair.GetCtrlComponent<Button>("BG").onClick.AddListener(() => gameObject.SetActive(false));
    }

    public void SetData(string title, string content, Transform anchor)
    {
        txtTitle.text = title;
        txtContent.text = content;
        // the anchor's place on the screen: its offsets up to the canvases' root
        Vector3 pos = Vector3.zero;
        // Adds each localPosition from the anchor up through every parent, without applying those
        // parents' scale or rotation.
        for (Transform t = anchor; t != null; t = t.parent)
        {
            pos += t.localPosition;
        }
        tfPanel.localPosition = pos;
    }
}
