// Stand-in for the engine's web requests (UnityWebRequest, WWW, WWWForm): real HTTP via HttpWebRequest on a background thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    internal sealed class HttpCall
    {
        public long code;
        public string version = "1.1", reason, failure;
        public byte[] body;

        public static void Start(string url, string method, byte[] data, string contentType, List<KeyValuePair<string, string>> headers, int timeoutSeconds, Action<HttpCall> done)
        {
            new Thread(() => { var c = new HttpCall(); c.Run(url, method, data, contentType, headers, timeoutSeconds); done(c); }) { IsBackground = true }.Start();
        }

        void Run(string url, string method, byte[] data, string contentType, List<KeyValuePair<string, string>> headers, int timeoutSeconds)
        {
            try
            {
                var req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = method;
                req.ServicePoint.Expect100Continue = false;
                // A timeout of zero or less keeps HttpWebRequest's own limits of 100 seconds for
                // the response and 300 seconds for reads and writes, unlike Unity, where a timeout
                // of zero means the request never times out.
                if (timeoutSeconds > 0) req.Timeout = req.ReadWriteTimeout = timeoutSeconds * 1000;
                if (contentType != null) req.ContentType = contentType;
                foreach (var h in headers)
                {
                    switch (h.Key.ToLowerInvariant())
                    {
                        case "user-agent": req.UserAgent = h.Value; break;
                        case "content-type": req.ContentType = h.Value; break;
                        case "accept": req.Accept = h.Value; break;
                        default: req.Headers[h.Key] = h.Value; break;
                    }
                }
                if (data != null || method != "GET")
                {
                    data = data ?? new byte[0];
                    req.ContentLength = data.Length;
                    using (var s = req.GetRequestStream()) s.Write(data, 0, data.Length);
                }
                HttpWebResponse resp;
                try { resp = (HttpWebResponse)req.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse r) { resp = r; }
                using (resp)
                using (var s = resp.GetResponseStream())
                {
                    code = (int)resp.StatusCode;
                    reason = resp.StatusDescription;
                    version = resp.ProtocolVersion.ToString();
                    var ms = new MemoryStream();
                    s.CopyTo(ms);
                    body = ms.ToArray();
                }
            }
            catch (WebException e)
            {
                failure = e.Status == WebExceptionStatus.Timeout ? "Request timeout"
                    : e.Status == WebExceptionStatus.NameResolutionFailure ? "Cannot resolve destination host"
                    : e.Status == WebExceptionStatus.ConnectFailure ? "Cannot connect to destination host"
                    : e.Message;
            }
            catch (Exception e) { failure = e.Message; }
        }

        public static byte[] Encode(IEnumerable<KeyValuePair<string, string>> fields) =>
            Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));

        public static string Text(byte[] b)
        {
            if (b == null) return "";
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public byte[] data => HttpCall.Encode(fields);
    }

    public class WWW
    {
        volatile bool done;
        HttpCall call;

        public WWW(string url, byte[] postData, Hashtable headers)
        {
            var list = new List<KeyValuePair<string, string>>();
            if (headers != null)
                foreach (DictionaryEntry h in headers) list.Add(new KeyValuePair<string, string>(h.Key.ToString(), h.Value?.ToString()));
            HttpCall.Start(url, postData != null ? "POST" : "GET", postData, postData != null ? "application/x-www-form-urlencoded" : null, list, 0,
                c => { call = c; done = true; });
        }

        public bool isDone => done;
        public string error => !done ? null : call.failure ?? (call.code >= 400 ? call.code + " " + call.reason : null);
        public string text => done ? HttpCall.Text(call.body) : "";
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => HttpCall.Text(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        volatile bool done;

        public UnityWebRequest(string url) { this.url = url; }
        public string url { get; set; }
        public string method { get; set; } = "GET";
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => done;
        public string error { get; private set; }
        public Result result { get; private set; }
        public long responseCode { get; private set; }

        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        public static UnityWebRequest Get(string url) => new UnityWebRequest(url) { downloadHandler = new DownloadHandlerBuffer() };

        public static UnityWebRequest Post(string url, Dictionary<string, string> formFields) => new UnityWebRequest(url)
        {
            method = "POST",
            uploadHandler = new UploadHandlerRaw(HttpCall.Encode(formFields)) { contentType = "application/x-www-form-urlencoded" },
            downloadHandler = new DownloadHandlerBuffer(),
        };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            string contentType = uploadHandler == null ? null : uploadHandler.contentType ?? "application/octet-stream";
            // This callback runs on the worker thread, so responseCode, error, result and the
            // download data are written there and isDone turns true off the main thread, unlike
            // Unity, which completes requests on the main thread.
            HttpCall.Start(url, method, uploadHandler?.data, contentType, headers.ToList(), timeout, c =>
            {
                responseCode = c.code;
                if (downloadHandler != null) downloadHandler.data = c.body;
                if (c.failure != null) { error = c.failure; result = Result.ConnectionError; }
                else if (c.code >= 400) { error = "HTTP/" + c.version + " " + c.code + " " + c.reason; result = Result.ProtocolError; }
                else result = Result.Success;
                done = true;
                op.Finish();
            });
            return op;
        }
    }
}
