/*
 * Holds two UI drag handlers: DragCtrl moves its object by the pointer's offset from where the
 * drag began, and DropCtrl passes on the object the event system reports as dragged onto it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 拖动：物体跟着手指移动，松手时通知 onEndDrag（由调用方决定放回原位还是留下）。
/// </summary>
public class DragCtrl : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Action onEndDrag;

    private Vector3 startPos;
    private Vector2 startPointer;

    public void OnBeginDrag(PointerEventData eventData)
    {
        startPos = transform.localPosition;
        startPointer = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector2 pos = eventData.position;
        // The pointer's movement in screen pixels is added straight to the local position, so z
        // stays where the drag began.
        transform.localPosition = startPos + new Vector3(pos.x - startPointer.x, pos.y - startPointer.y, 0);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (onEndDrag != null)
            onEndDrag();
    }
}

/// <summary>
/// 放下：别的物体被拖到这里松手时，把被拖的物体交给 onBatHeroDrop。
/// </summary>
public class DropCtrl : MonoBehaviour, IDropHandler
{
    public Action<GameObject> onBatHeroDrop;

    public void OnDrop(PointerEventData eventData)
    {
        // A drop with no dragged object, or with no callback set, is ignored.
        if (onBatHeroDrop != null && eventData.pointerDrag != null)
            onBatHeroDrop(eventData.pointerDrag);
    }
}
