/*
 * Copies a ScrollRect's scrolling settings and its content, viewport and scrollbar references when
 * constructed. Later changes to the ScrollRect's settings do not reach the snapshot, but the
 * references point at the same Unity objects, so changes made to those objects show through.
 */
using UnityEngine;
using UnityEngine.UI;

public struct ScrollRectSnapshot
{
    public RectTransform Content;
    public bool Horizontal;
    public bool Vertical;
    public ScrollRect.MovementType MovementType;
    public bool Inertia;
    public float DecelerationRate;
    public float ScrollSensitivity;
    public RectTransform Viewport;
    public Scrollbar HorizontalScrollbar;
    public Scrollbar VerticalScrollbar;

    /// <summary>
    /// A null scrollRect throws NullReferenceException on the first read.
    /// </summary>
    public ScrollRectSnapshot(ScrollRect scrollRect)
    {
        Content = scrollRect.content;
        Horizontal = scrollRect.horizontal;
        Vertical = scrollRect.vertical;
        MovementType = scrollRect.movementType;
        Inertia = scrollRect.inertia;
        DecelerationRate = scrollRect.decelerationRate;
        ScrollSensitivity = scrollRect.scrollSensitivity;
        Viewport = scrollRect.viewport;
        HorizontalScrollbar = scrollRect.horizontalScrollbar;
        VerticalScrollbar = scrollRect.verticalScrollbar;
    }
}
