/*
 * Sends GET or form POST requests through UnityWebRequest and wraps either the response body
 * (Label) or a parsed FaultInfo (Fault) in a LabeledTarget. The public fetch methods only build
 * the request and hand it to SendSync, which blocks until done, or SendAsync, which returns a
 * task. Both senders first apply ConfigureRequest's shared timeout and User-Agent, and both route
 * errors through ParseError rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

public class ApiClient : ApiClientBase
{
    private void ConfigureRequest(UnityWebRequest request)
    {
        // Timeout is in seconds and applies to every request sent by this class.
        request.timeout = 5;
        var version = MapSettingsController.AppVersion;
        // Only spaces are trimmed, then dots become underscores; for example " 1.4.2" yields the
        // header "DungeonBuilder/1_4_2".
        var userAgentVersion = version.Trim(' ').Replace('.', '_');
        request.SetRequestHeader("User-Agent", "DungeonBuilder/" + userAgentVersion);
    }

    Task<LabeledTarget> SendAsync(UnityWebRequest request)
    {
        var completion = new System.Threading.Tasks.TaskCompletionSource<LabeledTarget>();
        DebugLogger.LogInfoFormattedBlock("Handling asynchronous UnityWebRequest on: " + request.url);
        ConfigureRequest(request);
        var operation = request.SendWebRequest();
        // Failures never fault the task. Both outcomes complete it, with error details in Fault.
        operation.completed += asyncOperation =>
        {
            if (string.IsNullOrEmpty(request.error))
            {
                completion.SetResult(new LabeledTarget() { Label = request.downloadHandler.text });
            }
            else
            {
                DebugLogger.LogErrorFormattedBlock("UnityWebRequest Error: " + request.error);
                completion.SetResult(new LabeledTarget() { Fault = ParseError(request) });
            }
        };

        return completion.Task;
    }

    public override LabeledTarget Fetch(string url)
    {
        var request = UnityWebRequest.Get(url);
        return SendSync(request);
    }

    public override LabeledTarget FetchWithHeaders(string url, Dictionary<string, string> form)
    {
        var request = UnityWebRequest.Post(url, form);
        return SendSync(request);
    }

    public override Task<LabeledTarget> FetchAsync(string url)
    {
        var request = UnityWebRequest.Get(url);
        return SendAsync(request);
    }

    public override Task<LabeledTarget> FetchWithHeadersAsync(string url, Dictionary<string, string> form)
    {
        var request = UnityWebRequest.Post(url, form);
        return SendAsync(request);
    }

    LabeledTarget SendSync(UnityWebRequest request)
    {
        DebugLogger.LogInfoFormattedBlock("Handling synchronous UnityWebRequest on: " + request.url);
        ConfigureRequest(request);
        request.SendWebRequest();
        // Blocks the calling thread, checking every 50 ms until Unity marks the request done;
        // there is no separate deadline here beyond the request timeout.
        while (!request.isDone)
        {
            System.Threading.Thread.Sleep(50);
        }

        if (string.IsNullOrEmpty(request.error))
        {
            return new LabeledTarget() { Label = request.downloadHandler.text };
        }
        else
        {
            DebugLogger.LogErrorFormattedBlock("UnityWebRequest Error: " + request.error);
            return new LabeledTarget() { Fault = ParseError(request) };
        }
    }

    FaultInfo ParseError(UnityWebRequest request)
    {
        string message = null;
        string statusText = null;
        // Kept only if an exception is thrown before responseCode is read.
        int statusCode = -1337;
        try
        {
            // Each Substring drops text up to and including the first space; for an error "A B C",
            // statusText is "B C" and message is "C". With no space, IndexOf gives -1, so the
            // whole string is kept.
            statusText = request.error.Substring(request.error.IndexOf(' ') + 1);
            statusCode = (int)request.responseCode;
            message = statusText.Substring(statusText.IndexOf(' ') + 1).Trim('\r');
        }
        catch (Exception e)
        {
            DebugLogger.LogExceptionReport(e);
            // Falls back to the most-parsed text reached before the exception, then the raw error.
            message = message ?? statusText ?? request.error;
        }

        var fault = new FaultInfo(message, null, statusCode);
        return fault;
    }
}
