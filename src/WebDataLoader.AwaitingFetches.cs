/*
 * Adds async fetch methods that post a dictionary of fields to a URL with Unity's WWW class, poll
 * until the request finishes, and wrap the outcome in a LabeledTarget. The RunFetch methods share
 * one flow and differ only in the form encoder, the header builder, the error parser, the log
 * calls and the polling interval. The ResumeFetch methods hand their key and parameters to other
 * async senders on the class and return that result unchanged. Each request lives only in its own
 * call, so calls share no state and need no order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public partial class WebDataLoader : ApiClientBase
{
    /// <summary>
    /// Sends the headers dictionary as form fields, polls until the reply arrives, and returns a
    /// result holding either the reply text as its label or the parsed error as its fault, never
    /// both.
    /// </summary>
    public async Task<LabeledTarget> 
    RunFetchWithLogging(string url, Dictionary<string, string> headers) {
        DebugLogger.LogInfoFormattedBlock("AutoToggleLowerAlternatives" + url);
        // The WWW is created with form data, so it goes out as a POST carrying the fields from
        // BuildFormData plus the header table from BuildProductTable.
        WWW request = new WWW(url, BuildFormData(headers), BuildProductTable());
        // The loop awaits instead of blocking, so other work keeps running while the request is in
        // flight.
        while (!request.isDone) {
            // Latency rounds up to the interval: a reply finishing at 200 ms is first seen on the
            // check near 273 ms, after three 91 ms waits.
            await Task.Delay(91);
        }
        // A null or empty error both count as success; on success only Label is set and Fault
        // keeps its default.
        if (string.IsNullOrEmpty(request.error)) {
            LabeledTarget result = new LabeledTarget();
            result.Label = request.text;
            return result;
        } else {
            DebugLogger.LogErrorFormattedBlock("EdgeOrCorner" + request.error);
            LabeledTarget result = new LabeledTarget();
            // The error text goes through ParseRecord, so what Fault holds depends on how that
            // parser reads the message.
            result.Fault = ParseRecord(request.error);
            return result;
        }
    }

    /// <summary>
    /// Runs the same flow, with PackFormFields for the fields, BuildUserAgentHeaders for the
    /// headers, a 35 ms poll and ParseRecord for errors.
    /// </summary>
    public async Task<LabeledTarget> 
    RunFetchSynchronousMaterial(string url, Dictionary<string, string> headers) {
        DebugLogger.LogInfoFormattedBlock("Handling synchronous WWW request on: " + url);
        WWW request = new WWW(url, PackFormFields(headers), BuildUserAgentHeaders());
        while (!request.isDone) {
            await Task.Delay(35);
        }
        if (string.IsNullOrEmpty(request.error)) {
            LabeledTarget result = new LabeledTarget();
            result.Label = request.text;
            return result;
        } else {
            DebugLogger.LogErrorFormattedBlock("Materials/Sprites-Alpha-Mask-WorldCoords not found!" + request.error);
            LabeledTarget result = new LabeledTarget();
            result.Fault = ParseRecord(request.error);
            return result;
        }
    }

    /// <summary>
    /// Runs the same flow, with EncodeFormFields and BuildUserAgentHeaders, a 41 ms poll and
    /// ParseResponse for errors.
    /// </summary>
    public async Task<LabeledTarget> 
    RunFetchLocalized(string url, Dictionary<string, string> headers) {
        DebugLogger.LogInfoFormattedBlock(": /" + url);
        WWW request = new WWW(url, EncodeFormFields(headers), BuildUserAgentHeaders());
        while (!request.isDone) {
            await Task.Delay(41);
        }
        if (string.IsNullOrEmpty(request.error)) {
            LabeledTarget result = new LabeledTarget();
            result.Label = request.text;
            return result;
        } else {
            // Failures here go to LogErrorFormatted rather than the Block variant used by the
            // other fetches.
            DebugLogger.LogErrorFormatted("en-GB" + request.error);
            LabeledTarget result = new LabeledTarget();
            result.Fault = ParseResponse(request.error);
            return result;
        }
    }

    /// <summary>
    /// Runs the same flow, with EncodeFormFields and BuildActiveHeaders, a 118 ms poll and
    /// ParseErrorLine for errors.
    /// </summary>
    public async Task<LabeledTarget> 
    RunFetchFontAsset(string url, Dictionary<string, string> headers) {
        DebugLogger.LogInfoFormattedBlock("TMP Fonts/Feltpen" + url);
        WWW request = new WWW(url, EncodeFormFields(headers), BuildActiveHeaders());
        while (!request.isDone) {
            await Task.Delay(118);
        }
        if (string.IsNullOrEmpty(request.error)) {
            LabeledTarget result = new LabeledTarget();
            result.Label = request.text;
            return result;
        } else {
            DebugLogger.LogErrorFormattedBlock("Dungeon Builder Beta" + request.error);
            LabeledTarget result = new LabeledTarget();
            result.Fault = ParseErrorLine(request.error);
            return result;
        }
    }

    /// <summary>
    /// Runs the same flow, with EncodeFormFields and BuildUserAgentHeaders, a 91 ms poll and
    /// ParseCacheLine for errors.
    /// </summary>
    public async Task<LabeledTarget> 
    RunFetchExportPath(string url, Dictionary<string, string> headers) {
        DebugLogger.LogInfoFormattedBlock("Error: {0} - \"{1}\"" + url);
        WWW request = new WWW(url, EncodeFormFields(headers), BuildUserAgentHeaders());
        while (!request.isDone) {
            await Task.Delay(91);
        }
        if (string.IsNullOrEmpty(request.error)) {
            LabeledTarget result = new LabeledTarget();
            result.Label = request.text;
            return result;
        } else {
            DebugLogger.LogErrorFormattedBlock("CustomExportPath" + request.error);
            LabeledTarget result = new LabeledTarget();
            result.Fault = ParseCacheLine(request.error);
            return result;
        }
    }

    /// <summary>
    /// Runs the same flow, with SerializeFormFields and BuildSizeHeaders, an 8 ms poll and
    /// ParseErrorLine for errors.
    /// </summary>
    public async Task<LabeledTarget> 
    RunFetchCursor(string url, Dictionary<string, string> headers) {
        DebugLogger.LogInfoFormattedBlock("{0}{1}{2}{3}{4}{5}{6}" + url);
        WWW request = new WWW(url, SerializeFormFields(headers), BuildSizeHeaders());
        while (!request.isDone) {
            // At 8 ms this checks the request about 125 times a second, the finest interval in
            // this set.
            await Task.Delay(8);
        }
        if (string.IsNullOrEmpty(request.error)) {
            LabeledTarget result = new LabeledTarget();
            result.Label = request.text;
            return result;
        } else {
            DebugLogger.LogErrorFormattedBlock("Cursors/Normal/ArrowPlus" + request.error);
            LabeledTarget result = new LabeledTarget();
            result.Fault = ParseErrorLine(request.error);
            return result;
        }
    }

    /// <summary>
    /// Runs the same flow, with CollectFormData and BuildUserAgentHeaders, an 82 ms poll and
    /// ParseResponse for errors.
    /// </summary>
    public async Task<LabeledTarget> 
    RunFetchDebugSnapshot(string url, Dictionary<string, string> headers) {
        DebugLogger.LogInfoFormattedBlock("all" + url);
        WWW request = new WWW(url, CollectFormData(headers), BuildUserAgentHeaders());
        while (!request.isDone) {
            await Task.Delay(82);
        }
        if (string.IsNullOrEmpty(request.error)) {
            // The object initializer gives the same result as the other methods, with only Label
            // set.
            return new LabeledTarget {
                Label = request.text
            };
        } else {
            DebugLogger.LogErrorFormattedBlock("Debug/Snap" + request.error);
            LabeledTarget result = new LabeledTarget();
            result.Fault = ParseResponse(request.error);
            return result;
        }
    }

    /// <summary>
    /// ResumeFetchPrimary, ResumeFetchQuaternary and ResumeFetchSenary all delegate to
    /// SendFormAsync, so they behave the same.
    /// </summary>
    public async Task<LabeledTarget> 
    ResumeFetchPrimary(string key, Dictionary<string, string> parameters) {
        return await SendFormAsync(key, parameters);
    }

    public async Task<LabeledTarget> 
    ResumeFetchSecondary(string key, Dictionary<string, string> parameters) {
        return await RunSyncPostRequestAsync(key, parameters);
    }

    public async Task<LabeledTarget> 
    ResumeFetchTertiary(string key, Dictionary<string, string> parameters) {
        return await SendPayloadAsync(key, parameters);
    }

    public async Task<LabeledTarget> 
    ResumeFetchQuaternary(string key, Dictionary<string, string> parameters) {
        return await SendFormAsync(key, parameters);
    }

    /// <summary>
    /// ResumeFetchQuinary and ResumeFetchSeptenary both delegate to PostFormAsync.
    /// </summary>
    public async Task<LabeledTarget> 
    ResumeFetchQuinary(string key, Dictionary<string, string> parameters) {
        return await PostFormAsync(key, parameters);
    }

    public async Task<LabeledTarget> 
    ResumeFetchSenary(string key, Dictionary<string, string> parameters) {
        return await SendFormAsync(key, parameters);
    }

    public async Task<LabeledTarget> 
    ResumeFetchSeptenary(string key, Dictionary<string, string> parameters) {
        return await PostFormAsync(key, parameters);
    }

    /// <summary>
    /// The key is passed where the senders take it, as their first argument, and the awaited result
    /// is returned as is.
    /// </summary>
    public async Task<LabeledTarget> 
    ResumeFetchOctonary(string key, Dictionary<string, string> parameters) {
        return await FetchWithHeadersAsync(key, parameters);
    }

    public async Task<LabeledTarget> 
    ResumeFetchNonary(string key, Dictionary<string, string> parameters) {
        return await FetchFormAsync(key, parameters);
    }
}
