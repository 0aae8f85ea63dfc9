/*
 * Drag receiver that reacts only while a drag is in progress. It passes the current position to an
 * optional callback, and the Vector3-to-Vector2 conversion drops z.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragReceiveLayer : MonoBehaviour, IEventHandler
{
    public System.Action<Vector2> Action_OnDraggingIcon;

    public void OnDragStarted(Vector3 pt)
    {

    }

    public void OnDragging(Vector3 from, Vector3 now)
    {
        if (Action_OnDraggingIcon == null)
            return;
        Action_OnDraggingIcon(now);
    }
    public void DoDragEnded(Vector3 from, Vector3 to)
    {

    }
}
