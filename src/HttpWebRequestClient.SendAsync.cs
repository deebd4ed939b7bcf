/*
 * Six public async methods each send a POST with HttpWebRequest and return the whole response text
 * as the Label of a new LabeledTarget. Each gets a request and its body bytes from a builder
 * (BuildJsonPostRequest, CreateChangesRequest or CreateCacheRequest). It writes the body to the
 * request stream and closes that stream, then awaits the response and reads it to the end. The
 * order matters: the body must be fully written before GetResponseAsync is called. Any exception
 * is caught and passed to an error mapper, and each method picks its own mapper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
public partial class HttpWebRequestClient : ApiClientBase {
    /// <summary>
    /// Returns the raw response text untouched in Label, with no parsing beyond reading it as a
    /// string.
    /// </summary>
    public async Task<LabeledTarget> SendAndParseAsync(string Url, Dictionary<string, string> Headers) {
        try {
            // The builder hands back the body through the out parameter, so the same bytes it
            // prepared are the ones written below.
            var request = BuildJsonPostRequest(Url, Headers, out byte[] body);

            // This writes the POST data
            using (var requestStream = await request.GetRequestStreamAsync())
                requestStream.Write(body, 0, body.Length);

            // The response is only awaited after the using block has closed the request stream;
            // asking for it while the stream is open would leave the body incomplete.
            var response = await request.GetResponseAsync() as HttpWebResponse;
            // StreamReader(Stream) decodes as UTF-8 unless the stream starts with a byte order
            // mark that names another encoding.
            var reader = new StreamReader(response.GetResponseStream());

            // Get response, in this case we know result is text
            var text = reader.ReadToEnd();
            var result = new LabeledTarget();
            result.Label = text; // Transform http response
            return result;
        }
        catch (Exception ex) {
            // For HTTP error statuses GetResponseAsync throws WebException, so those statuses end
            // up here as well as network and builder failures.
            return ToErrorResult(ex);
        }
    }

    public async Task<LabeledTarget> SendAndParseBodyAsync(string Url, Dictionary<string, string> Headers) {
        try {
            // Same flow as SendAndParseAsync; only the request builder differs.
            var request = CreateChangesRequest(Url, Headers, out byte[] body);

            // This writes the POST data
            using (var requestStream = await request.GetRequestStreamAsync())
                requestStream.Write(body, 0, body.Length);

            var response = await request.GetResponseAsync() as HttpWebResponse;
            var reader = new StreamReader(response.GetResponseStream());

            // Get response, in this case we know result is text
            var text = reader.ReadToEnd();
            var result = new LabeledTarget();
            result.Label = text; // Transform http response
            return result;
        }
        catch (Exception ex) {
            // Failures here go to ToFailedResult rather than ToErrorResult.
            return ToFailedResult(ex);
        }
    }

    public async Task<LabeledTarget> SendWhenNotStartedAsync(string Url, Dictionary<string, string> Headers) {
        try {
            var request = BuildJsonPostRequest(Url, Headers, out byte[] body);

            // This writes the POST data
            using (var requestStream = await request.GetRequestStreamAsync())
                requestStream.Write(body, 0, body.Length);

            var response = await request.GetResponseAsync() as HttpWebResponse;
            var reader = new StreamReader(response.GetResponseStream());
            var text = reader.ReadToEnd();
            var result = new LabeledTarget();
            result.Label = text; // Transform http response
            return result;
        }
        catch (Exception ex) {
            // ToFailedResponse is the same mapper used by SendAndMapResponseAsync and
            // SendAndMapBodyAsync.
            return ToFailedResponse(ex);
        }
    }

    public async Task<LabeledTarget> SendAndMapResponseAsync(string Url, Dictionary<string, string> Headers) {
        try {
            // CreateCacheRequest supplies both the request and the body for this call.
            var request = CreateCacheRequest(Url, Headers, out byte[] body);

            // This writes the POST data
            using (var requestStream = await request.GetRequestStreamAsync())
                requestStream.Write(body, 0, body.Length);

            var response = await request.GetResponseAsync() as HttpWebResponse;
            var reader = new StreamReader(response.GetResponseStream());

            // Get response, in this case we know result is text
            var text = reader.ReadToEnd();
            // The object initializer gives the same result as setting Label after construction in
            // the methods above.
            return new LabeledTarget { Label = text }; // Transform http response
        }
        catch (Exception ex) {
            return ToFailedResponse(ex);
        }
    }

    public async Task<LabeledTarget> SendAndMapBodyAsync(string Url, Dictionary<string, string> Headers) {
        try {
            var request = BuildJsonPostRequest(Url, Headers, out byte[] body);

            // This writes the POST data
            using (var requestStream = await request.GetRequestStreamAsync())
                requestStream.Write(body, 0, body.Length);

            var response = await request.GetResponseAsync() as HttpWebResponse;
            var reader = new StreamReader(response.GetResponseStream());

            // Get response, in this case we know result is text
            var text = reader.ReadToEnd();
            return new LabeledTarget { Label = text }; // Transform http response
        }
        catch (Exception ex) {
            return ToFailedResponse(ex);
        }
    }

    public async Task<LabeledTarget> SendAndMapAsync(string Url, Dictionary<string, string> Headers) {
        try {
            var request = BuildJsonPostRequest(Url, Headers, out byte[] body);

            // This writes the POST data
            using (var requestStream = await request.GetRequestStreamAsync())
                requestStream.Write(body, 0, body.Length);

            var response = await request.GetResponseAsync() as HttpWebResponse;
            var reader = new StreamReader(response.GetResponseStream());
            var text = reader.ReadToEnd();
            return new LabeledTarget { Label = text }; // Transform http response
        }
        catch (Exception ex) {
            // HandleError is the mapper only this method uses.
            return HandleError(ex);
        }
    }
}
