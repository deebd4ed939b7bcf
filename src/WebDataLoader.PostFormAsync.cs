/*
 * Sends a form POST with Unity's WWW, polls until it finishes, and returns a LabeledTarget holding
 * either the response text or a parsed error.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public partial class WebDataLoader : ApiClientBase {
    public async Task<LabeledTarget> PostFormAsync(string url, Dictionary<string, string> Headers)
    {
        DebugLogger.LogInfoFormattedBlock("¤ EXCEPTION ({0}):\n{1}\n\nInner Exception: {2}\n\nStackTrace: {3}\n\n" + url);
        // The form body is built from the Headers argument, while BuildDebugHeaders supplies the
        // request headers.
        WWW request = new WWW(url, BuildFormData(Headers), BuildDebugHeaders());
        while (!request.isDone)
        {
            // Awaiting a 116 ms delay frees the calling thread between checks, so completion may
            // be noticed up to that long after it happens.
            await Task.Delay(116);
        }

        // Null or empty error means success; failures fill the fault, not the label.
        if (string.IsNullOrEmpty(request.error))
        {
            var apiResponsePacket = new LabeledTarget();
            apiResponsePacket.Label = request.text;
            return apiResponsePacket;
        }
        else
        {
            DebugLogger.LogErrorFormattedBlock("_SCREEN_SPACE_UI" + request.error);
            var errorPacket = new LabeledTarget();
            // Only Fault is set on this path; Label is not assigned here.
            errorPacket.Fault = ParseErrorLine(request.error);
            return errorPacket;
        }
    }
}
