using UnityEngine;

/// <summary>
/// Receives a drag over a layer: where it started, each move (from the start to now) and where it
/// ended.
/// </summary>
public interface IEventHandler
{
    void OnDragStarted(Vector3 pt);
    void OnDragging(Vector3 from, Vector3 now);
    void DoDragEnded(Vector3 from, Vector3 to);
}
