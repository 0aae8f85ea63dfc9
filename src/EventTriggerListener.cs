/*
 * Each pointer callback that the EventSystem delivers to this component is passed on unchanged to
 * the matching UnityEvent, so listeners registered through Get receive the same PointerEventData.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// 给任意控件（文字、图片）加点击、按下、抬起事件：EventTriggerListener.Get(go).onPointerClick.AddListener(...)。
/// </summary>
public class EventTriggerListener : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public UnityEvent<PointerEventData> onPointerClick = new UnityEvent<PointerEventData>();
    public UnityEvent<PointerEventData> onPointerDown = new UnityEvent<PointerEventData>();
    public UnityEvent<PointerEventData> onPointerUp = new UnityEvent<PointerEventData>();

    /// <summary>
    /// Reuses an existing component, so repeated calls on one GameObject share the same listeners
    /// instead of adding a second component.
    /// </summary>
    public static EventTriggerListener Get(GameObject go)
    {
        EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
        if (listener == null)
        {
            listener = go.AddComponent<EventTriggerListener>();
        }
        return listener;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        onPointerClick.Invoke(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        onPointerDown.Invoke(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        onPointerUp.Invoke(eventData);
    }
}
