/// <summary>
/// 界面层级：DlgMgr.ShowDlg 把界面放到 UICanvasGroup 的对应画布下。
/// </summary>
public enum DlgGroup
{
    Bottom,
    CurBottom,
    Normal,
    Middle,
    Top,
}
