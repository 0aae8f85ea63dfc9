/*
 * Scene component that hands five of its canvases to DlgMgr in Awake, so dialogs can be parented
 * by layer. It also registers a handler that deactivates every child of the middle and top
 * canvases on a jump to Main. Its Awake has to run before any DlgMgr.ShowDlg call that relies on
 * the layer canvases.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICanvasGroup : MonoBehaviour
{
    public Canvas BottomCanvas;
    public Canvas CurBottomCanvas;
    public Canvas NormalCanvas;
    public Canvas MiddleCanvas;
    public Canvas TopCanvas;
    public Canvas MapCanvas;
    public Canvas MapBottomCanvas;

    void Awake()
    {
        DlgMgr.Instance.BottomCanvas = BottomCanvas.transform;
        DlgMgr.Instance.CurBottomCanvas = CurBottomCanvas.transform;
        DlgMgr.Instance.NormalCanvas = NormalCanvas.transform;
        DlgMgr.Instance.MiddleCanvas = MiddleCanvas.transform;
        DlgMgr.Instance.TopCanvas = TopCanvas.transform;

        JumpMgr.Instance.Register((int)JumpMgr.JumpType.Main, ClearDlg);
    }

    private void ClearDlg()
    {
        // Children are deactivated rather than destroyed, so DlgMgr's cached dialogs stay valid
        // and come back on the next ShowDlg.
        foreach (Transform child in MiddleCanvas.transform)
        {
            child.gameObject.SetActive(false);
        }
        foreach (Transform child in TopCanvas.transform)
        {
            child.gameObject.SetActive(false);
        }
    }

    private void ScreenAdapter()
    {
        int width = 750;
        int height = 1334;
        // The reference aspect is height over width of a 750x1334 layout, about 1.78. A screen
        // with a ratio at or above it matches width (0), and a wider screen matches height (1).
        float adapterScale = (float)height / width;

        int screenWidth = Screen.width;
        int screenHeight = Screen.height;
        float curScale = (float)screenHeight / screenWidth;

        BottomCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curScale >= adapterScale ? 0 : 1;
        CurBottomCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curScale >= adapterScale ? 0 : 1;
        NormalCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curScale >= adapterScale ? 0 : 1;
        MiddleCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curScale >= adapterScale ? 0 : 1;
        TopCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curScale >= adapterScale ? 0 : 1;
        MapCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curScale >= adapterScale ? 0 : 1;
        MapBottomCanvas.GetComponent<CanvasScaler>().matchWidthOrHeight = curScale >= adapterScale ? 0 : 1;
    }
}
