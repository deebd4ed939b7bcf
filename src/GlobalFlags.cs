/*
 * Holds one static readiness flag shared across the whole process.
 */
using UnityEngine;

public class GlobalFlags
{
    public static bool IsReady;
}
