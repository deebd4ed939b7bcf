using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Content, viewport and scrollbars are stored by reference, so those objects must still exist when
/// restoring.
/// </summary>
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

public class CoroutineHost
{
    private static GameObject coroutineHelper;
    private static CoroutineRunner runner;

    public static void StartOnRunner(IEnumerator routine)
    {
        Runner.StartCoroutine(routine);
    }

    public static void StartOnRunnerTwo(IEnumerator routine)
    {
        Runner.StartCoroutine(routine);
    }

    private static CoroutineRunner Runner
    {
        get
        {
            // Unity's overloaded null check treats a destroyed object as null, so a helper removed
            // by Destroy or a scene unload is rebuilt on the next call.
            if (coroutineHelper != null && runner != null)
            {
                return runner;
            }

            return createNewCoroutineHelper();
        }

        set { runner = value; }
    }

    private static CoroutineRunner createNewCoroutineHelper()
    {
        coroutineHelper = new("Coroutine Helper");
        coroutineHelper.isStatic = true;
        Runner = coroutineHelper.AddComponent<CoroutineRunner>();
        // Both fields are set by now, so this read returns the new component without recursing.
        return Runner;
    }

    private class CoroutineRunner : MonoBehaviour
    {
    }
}
