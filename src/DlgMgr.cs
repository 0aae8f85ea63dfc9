/*
 * Shows and hides UI dialogs that are loaded from prefabs under Resources "Prefabs/". DlgMgr keeps
 * one instance per dialog name, places it under one of five layer canvases chosen by DlgGroup, and
 * reuses that instance on later shows. UICanvasGroup.Awake assigns the canvas transforms, and this
 * has to happen before any ShowDlg call that relies on a group rather than an explicit parent.
 * DlgBase gives dialogs a show/hide that can keep the object active.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// When a CanvasGroup sits on the same object, hiding makes the dialog transparent and
/// non-clickable while it stays active. Without one, Hide falls back to deactivating the object.
/// </summary>
public class DlgBase : MonoBehaviour
{
    private CanvasGroup cg;
    private Transform trans;

    protected virtual void Awake()
    {
        cg = GetComponent<CanvasGroup>();
        trans = GetComponent<Transform>();
    }

    public virtual void Show()
    {
        if (null != cg)
        {
            cg.alpha = 1;
            cg.blocksRaycasts = true;
        }
    }

    public virtual void Hide()
    {
        if (null != cg)
        {
            cg.alpha = 0;
            cg.blocksRaycasts = false;
        }
        else
        {
            Close();
        }
    }

    public virtual void Close()
    {
        gameObject.SetActive(false);
    }
}

public class DlgMgr
{
    private const string path = "Prefabs/";
    /// <summary>
    /// The shared instance is created eagerly, and its canvas properties stay null until something
    /// assigns them.
    /// </summary>
    public static DlgMgr Instance = new DlgMgr();

    /// <summary>
    /// Maps a dialog name to its one instantiated object. An entry is added on the first successful
    /// load and kept while the dialog is hidden, so later shows reuse the same object.
    /// </summary>
    private Dictionary<string, GameObject> dlgDic = new Dictionary<string, GameObject>();

    public Transform BottomCanvas { get; set; }
    public Transform CurBottomCanvas { get; set; }
    public Transform NormalCanvas { get; set; }
    public Transform MiddleCanvas { get; set; }
    public Transform TopCanvas { get; set; }

    public void Init()
    {
    }

    public void Destroy()
    {
        // Only the cached references are forgotten here; the dialog objects themselves are not
        // destroyed.
        dlgDic.Clear();
    }

    public GameObject ShowDlg(string name, DlgGroup group = DlgGroup.Middle, Transform parent = null)
    {
        // An explicit parent overrides the group. Any group value not matched below, Top included,
        // lands on TopCanvas.
        if (null == parent)
        {
            if (group == DlgGroup.Bottom)
            {
                parent = BottomCanvas;
            }
            else if (group == DlgGroup.CurBottom)
            {
                parent = CurBottomCanvas;
            }
            else if (group == DlgGroup.Normal)
            {
                parent = NormalCanvas;
            }
            else if (group == DlgGroup.Middle)
            {
                parent = MiddleCanvas;
            }
            else
            {
                parent = TopCanvas;
            }
        }

        GameObject dlg = null;
        if (dlgDic.TryGetValue(name, out dlg))
        {
            dlg.SetActive(true);
            // A cached dialog is normalized again, which re-parents it. A dialog shown with a
            // different group therefore moves to that canvas and is reset to the origin.
            Normalize(dlg, parent);
        }
        else
        {
            dlg = LoadDlg(name, parent);
            if (null == dlg)
            {
                // A missing prefab is not cached, so the next call tries Resources.Load again.
                return null;
            }
            dlgDic[name] = dlg;
        }
        // Making it the last sibling draws this dialog above the others on the same canvas.
        dlg.transform.SetAsLastSibling();
        return dlg;
    }

    public void HideDlg(string name)
    {
        GameObject obj = null;
        if (dlgDic.TryGetValue(name, out obj))
        {
            obj.SetActive(false);
        }
    }

    public GameObject FindDlg(string name)
    {
        GameObject obj = null;
        dlgDic.TryGetValue(name, out obj);
        return obj;
    }

    /// <summary>
    /// Names the instance exactly as requested, which drops Unity's "(Clone)" suffix. It does not
    /// put the result into dlgDic, so a direct call bypasses the cache.
    /// </summary>
    public GameObject LoadDlg(string name, Transform parent)
    {
        GameObject prefab = Resources.Load<GameObject>(path + name);
        if (null == prefab)
        {
            return null;
        }
        GameObject obj = GameObject.Instantiate<GameObject>(prefab);
        obj.name = name;
        obj.SetActive(true);
        Normalize(obj, parent);
        return obj;
    }

    public void MoveToCanvas(string name, DlgGroup group)
    {
        Transform p = null;
        if (group == DlgGroup.Bottom)
        {
            p = BottomCanvas;
        }
        else if (group == DlgGroup.CurBottom)
        {
            p = CurBottomCanvas;
        }
        else if (group == DlgGroup.Normal)
        {
            p = NormalCanvas;
        }
        else if (group == DlgGroup.Middle)
        {
            p = MiddleCanvas;
        }
        else
        {
            p = TopCanvas;
        }

        // Nothing happens if the chosen canvas is unassigned or the dialog was never cached.
        // SetParent here keeps the world position, unlike Normalize.
        if (null != p)
        {
            GameObject obj = FindDlg(name);
            if (null != obj)
            {
                obj.transform.SetParent(p);
            }
        }
    }

    private void Normalize(GameObject go, Transform parent)
    {
        // 设置正常缩放参数
        Transform trans = go.transform;
        // The local transform is reset after parenting, so the dialog sits at the parent's origin
        // with unit scale whatever its previous world transform was.
        trans.SetParent(parent);
        trans.localScale = Vector3.one;
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;

        if (parent == BottomCanvas ||
            parent == CurBottomCanvas ||
            parent == NormalCanvas ||
            parent == MiddleCanvas ||
            parent == TopCanvas)
        {
            //sizeDelta在直接设置parent时并不会复制到主画布尺寸，需要填充下
            RectTransform rectTrans = trans.GetComponent<RectTransform>();
            // With anchors stretched to the parent, zero offset and zero sizeDelta make the dialog
            // fill the layer canvas. This step runs only for the five layer canvases, and it needs
            // a RectTransform on the dialog root.
            rectTrans.anchoredPosition = Vector2.zero;
            rectTrans.sizeDelta = Vector2.zero;
        }
    }
}
