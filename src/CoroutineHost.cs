/*
 * Runs Unity coroutines for code that is not a MonoBehaviour. On first use it creates a GameObject
 * with an empty MonoBehaviour and starts each routine on it. The Runner getter builds a new helper
 * whenever either reference tests null.
 */
using System.Collections;
using UnityEngine;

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
            // Unity's overloaded null check also treats destroyed objects as null, so a destroyed
            // helper gets recreated here.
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
        // Both fields are now set, so this getter call returns the new runner instead of creating
        // another one.
        return Runner;
    }

    private class CoroutineRunner : MonoBehaviour
    {
    }
}
