/*
 * Two kinds of flag share PlayerPrefs under separate prefixes, "known_" and "time_", so one key
 * can be used for both. The dot methods look for the dot only among the control's direct children
 * and create it only when asked to show it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 红点辅助：玩家"看过"的标记（CheckKnown/SetKnown）和每日标记（SetTime）存在 PlayerPrefs 里，下次启动还在；
/// 红点本身是控件下名为 "redpoint" 的子物体，没有时按需创建。
/// </summary>
public class RedPointHelper
{
    public static readonly RedPointHelper Instance = new RedPointHelper();

    private const string DotName = "redpoint";

    public bool CheckKnown(string key)
    {
        return PlayerPrefs.HasKey("known_" + key);
    }

    public void SetKnown(string key)
    {
        // Only the key's presence is checked, so the value stored does not matter.
        PlayerPrefs.SetString("known_" + key, "1");
    }

    /// <summary>
    /// Stamps today under key; CheckTime tells whether the stamp is today's.
    /// </summary>
    public void SetTime(string key)
    {
        PlayerPrefs.SetString("time_" + key, Today());
    }

    public bool CheckTime(string key)
    {
        // A key that was never stamped reads as empty and so is not today.
        return PlayerPrefs.GetString("time_" + key) == Today();
    }

    private static string Today()
    {
        // The local calendar date as eight digits, so a stamp stops matching at local midnight.
        return DateTime.Today.ToString("yyyyMMdd");
    }

    public void ShowRedPoint(Transform t)
    {
        Dot(t, true).SetActive(true);
    }

    public void HideRedPoint(Transform t)
    {
        GameObject dot = Dot(t, false);
        if (dot != null)
            dot.SetActive(false);
    }

    public bool HasRedPoint(Transform t)
    {
        GameObject dot = Dot(t, false);
        return dot != null && dot.activeSelf;
    }

    /// <summary>
    /// Shows or hides the dot, placed at offset from the control's centre.
    /// </summary>
    public void SetRedPointActive(Transform t, bool active, Vector2 offset)
    {
        // Hiding never creates a dot, and hiding a control that has none does nothing.
        GameObject dot = Dot(t, active);
        if (dot == null)
            return;
        dot.GetComponent<RectTransform>().anchoredPosition = offset;
        dot.SetActive(active);
    }

    private static GameObject Dot(Transform t, bool create)
    {
        Transform dot = t.Find(DotName);
        if (dot != null)
            return dot.gameObject;
        if (!create)
            return null;
        GameObject go = new GameObject(DotName);
        go.AddComponent<Image>().sprite = Resources.Load<Sprite>("UI/" + DotName);
        // Passing false keeps the new dot's local position at the control's centre; the Image
        // gives it the RectTransform that SetRedPointActive moves.
        go.transform.SetParent(t, false);
        return go;
    }
}
