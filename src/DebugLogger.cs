/*
 * Sends messages to the Unity console with a "¤" header naming their kind.
 * MarkLight.Utils.SuppressLogging is kept true except while one of these calls is writing: each
 * call clears it, logs, then sets it back to true, even when nothing was logged.
 */
using System;

public class DebugLogger {

    /// <summary>
    /// A static constructor runs before the class is first used, so suppression is already on
    /// before any logging method runs.
    /// </summary>
    static DebugLogger() {
        MarkLight.Utils.SuppressLogging = true;
    }

    public static void LogExceptionReport(Exception ex) {
        MarkLight.Utils.SuppressLogging = false;

        // A null exception writes nothing, but the flag is still restored.
        if (ex != null) {
            UnityEngine.Debug.LogError($"¤ EXCEPTION ({ex.GetType().ToString()}):\n{ex.Message}\n\nInner Exception: {ex.InnerException}\n\nStackTrace: {ex.StackTrace}\n\n");
        }

        MarkLight.Utils.SuppressLogging = true;
    }
    
    /// <summary>
    /// This writes exactly the same text as LogErrorFormatted.
    /// </summary>
    public static void LogErrorFormattedBlock(string strMessage) {
        MarkLight.Utils.SuppressLogging = false;

        if(strMessage != null)
            UnityEngine.Debug.LogError($"¤ ERROR:\n{strMessage}\n\n");

        MarkLight.Utils.SuppressLogging = true;
    }

    public static void LogErrorFormatted(string strMessage) {
        MarkLight.Utils.SuppressLogging = false;

        if(strMessage != null)
            UnityEngine.Debug.LogError($"¤ ERROR:\n{strMessage}\n\n");

        MarkLight.Utils.SuppressLogging = true;
    }

    /// <summary>
    /// The info and warning variants differ only in their header and Unity log level.
    /// </summary>
    public static void LogInfoFormattedBlock(string strMessage) {
        MarkLight.Utils.SuppressLogging = false;

        if(strMessage != null)
            UnityEngine.Debug.Log($"¤ INFO:\n{strMessage}\n\n");

        MarkLight.Utils.SuppressLogging = true;
    }

    public static void LogWarningFormattedBlock(string strMessage) {
        MarkLight.Utils.SuppressLogging = false;

        if(strMessage != null)
            UnityEngine.Debug.LogWarning($"¤ WARNING:\n{strMessage}\n\n");

        MarkLight.Utils.SuppressLogging = true;
    }
}
