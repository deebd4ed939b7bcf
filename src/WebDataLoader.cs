/*
 * Fetches text over HTTP in two ways. The blocking path builds a legacy WWW request and polls it
 * until it finishes. The async path POSTs encoded form fields with UnityWebRequest. Both send the
 * same User-Agent header. Each returns a LabeledTarget that holds either the response text in
 * Label or a FaultInfo parsed from the error text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public partial class WebDataLoader : ApiClientBase {
    public override LabeledTarget Fetch(string url) {
        return RequestTextSync(url, null);
    }

    private static Hashtable BuildUserAgentHeaders() {
        var headers = new Hashtable();
        // The version has its spaces trimmed and its dots changed to underscores, so "1.2.3 "
        // becomes the header value "DungeonBuilder/1_2_3".
        string version = MapSettingsController.AppVersion.Trim(new char[1]{' '});
        version = version.Replace('.', '_');
        headers.Add("User-Agent", "DungeonBuilder/"+version);
        return headers;
    }

    public LabeledTarget GetDataSync(string url) {
        return RunSyncFormRequest(url, null);
    }

    private FaultInfo ParseErrorLine(string errorText) {
        // If the error text has no space, Substring throws before TryParse runs, so the code stays
        // -1337 and the message falls back to the whole text. Otherwise "404 Not Found" gives 404
        // and "Not Found", and a non-numeric prefix gives 0.
        int code = -1337;
        string message = null;
        try {
            Int32.TryParse(errorText.Substring(0, errorText.IndexOf(' ')), out code);
            message = errorText.Substring(errorText.IndexOf(' ') + 1).Trim(new char[1] { '\r' });
        }
        catch(System.Exception exception) {
            DebugLogger.LogExceptionReport(exception);
            message = message ?? errorText;
        }
        return new FaultInfo(message, null, code);
    }

    public override LabeledTarget FetchWithHeaders(string url, Dictionary<string, string> parameters) {
        return PostFormSync(url, parameters);
    }

    public LabeledTarget LoadTextSync(string url) {
        return RequestTextSync(url, null);
    }

    private LabeledTarget RequestTextSync(string url, Dictionary<string, string> formFields) {
        DebugLogger.LogInfoFormattedBlock("Handling synchronous WWW request on: "+url);
        WWW www = new WWW(url, EncodeFormFields(formFields), BuildUserAgentHeaders());
        // This blocks the calling thread, polling every 50 ms until the request completes.
        while (!www.isDone) {
            System.Threading.Thread.Sleep(50);
        }
        if (string.IsNullOrEmpty(www.error)) {
            return new LabeledTarget() {Label = www.text};
        } else {
            DebugLogger.LogErrorFormattedBlock("WWW Error: "+www.error);
            return new LabeledTarget() {Fault = ParseErrorLine(www.error)};
        }
    }

    private async Task<LabeledTarget> RequestFormAsync(string url, Dictionary<string, string> formFields) {
        UnityWebRequest request = new UnityWebRequest(url) {
            uploadHandler = new UploadHandlerRaw(EncodeFormFields(formFields)),
            downloadHandler = new DownloadHandlerBuffer(),
            method = "POST",
        };
        // The Hashtable entries are untyped, so each key and value is cast to string before being
        // set as a request header.
        foreach(DictionaryEntry header in BuildUserAgentHeaders()) {
            request.SetRequestHeader((string)header.Key, (string)header.Value);
        }
        await request.SendWebRequest();
        if(request.result == UnityWebRequest.Result.Success) {
            DebugLogger.LogInfoFormattedBlock("WWW.text:");
            DebugLogger.LogInfoFormattedBlock(request.downloadHandler.text);
            return new LabeledTarget() {Label = request.downloadHandler.text};
        }
        else {
            DebugLogger.LogErrorFormattedBlock("WWW Error:");
            DebugLogger.LogInfoFormattedBlock(request.error);
            // The error text is parsed the same way as on the blocking path, so both paths report
            // the same fault shape.
            return new LabeledTarget() {Fault = ParseErrorLine(request.error)};
        }
    }
}
