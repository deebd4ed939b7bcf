/*
 * Wraps HttpWebRequest calls behind ApiClientBase overrides, each returning a LabeledTarget whose
 * Label holds the whole response body as text. The plain fetches send a request built by
 * WebRequest.Create. The header variants instead get a prepared request and body bytes from
 * CreateChangesRequest and send those bytes first. Every method catches any exception and returns
 * a LabeledTarget carrying a Fault instead of throwing. A static certificate callback decides
 * whether a TLS server certificate is accepted, rebuilding the chain with online revocation
 * checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

public partial class HttpWebRequestClient : ApiClientBase
{
    public override LabeledTarget Fetch(string url)
    {
        try
        {
            // Reads the full body synchronously; a non-success status makes GetResponse throw a
            // WebException, which the catch below turns into a result.
            string result = new StreamReader(((HttpWebRequest)WebRequest.Create(url)).GetResponse().GetResponseStream()).ReadToEnd();

            LabeledTarget response = new LabeledTarget();
            response.Label = result;

            return response;
        }
        catch (Exception ex)
        {
            return ToErrorResult(ex);
        }
    }

    public override async Task<LabeledTarget> FetchWithHeadersAsync(string url, Dictionary<string, string> headers)
    {
        try
        {
            byte[] bytes;
            HttpWebRequest webRequest = CreateChangesRequest(url, headers, out bytes);

            // The using disposes the request stream, so the body is complete before
            // GetResponseAsync is awaited.
            using (Stream requestStream = await webRequest.GetRequestStreamAsync())
                requestStream.Write(bytes, 0, bytes.Length);

            string responseText = await new StreamReader((await webRequest.GetResponseAsync()).GetResponseStream()).ReadToEndAsync();

            LabeledTarget response = new LabeledTarget();
            response.Label = responseText;

            return response;
        }
        catch (Exception ex)
        {
            return ToFailedResponse(ex);
        }
    }

    public override async Task<LabeledTarget> FetchAsync(string url)
    {
        try
        {
            string result = await new StreamReader((await ((HttpWebRequest)WebRequest.Create(url)).GetResponseAsync()).GetResponseStream()).ReadToEndAsync();

            LabeledTarget response = new LabeledTarget();
            response.Label = result;

            return response;
        }
        catch (Exception ex)
        {
            return ToFailedResponse(ex);
        }
    }

    public override LabeledTarget FetchWithHeaders(string url, Dictionary<string, string> headers)
    {
        try
        {
            byte[] bytes;
            HttpWebRequest webreq = CreateChangesRequest(url, headers, out bytes);

            using (Stream requestStream = webreq.GetRequestStream())
                requestStream.Write(bytes, 0, bytes.Length);

            string responseText = new StreamReader(((HttpWebResponse)webreq.GetResponse()).GetResponseStream()).ReadToEnd();

            LabeledTarget response = new LabeledTarget();
            response.Label = responseText;

            return response;
        }
        catch (Exception ex)
        {
            return ToFailedResult(ex);
        }
    }

    /// <summary>
    /// The exception report is logged first in both cases. A WebException is converted by
    /// ParseWebErrorParen; any other exception becomes a FaultInfo with its message, the exception
    /// itself and the fixed code -123.
    /// </summary>
    private LabeledTarget ToFailedResponse(Exception ex)
    {
        DebugLogger.LogExceptionReport(ex);
        if (ex is WebException webEx)
            return new LabeledTarget { Fault = ParseWebErrorParen(webEx) };
        else
            return new LabeledTarget { Fault = new FaultInfo(ex.Message, ex, -123) };
    }

    #region Certificate Callbacks
    private static bool ValidateCertChainOnline(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors sslPolicyErrors)
    {
        bool shouldReturnTrue = true;

        // Accepts at once when the platform found no policy errors; a name mismatch or a missing
        // certificate is rejected outright below.
        if (sslPolicyErrors == SslPolicyErrors.None)
            return true;

        if ((sslPolicyErrors & (SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable)) != 0)
            return false;

        // For every status entry other than RevocationStatusUnknown, the chain is rebuilt with
        // online revocation for the whole chain and a one-minute fetch timeout, ignoring unknown
        // revocation of authority and end certificates. One failed build makes the result false.
        // With an empty ChainStatus the loop does nothing and true is returned.
        for (int i = 0; i < chain.ChainStatus.Length; i++)
        {
            if (chain.ChainStatus[i].Status == X509ChainStatusFlags.RevocationStatusUnknown)
                continue;

            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
            chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 1, 0);
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown | X509VerificationFlags.IgnoreEndRevocationUnknown;
            bool chainIsValid = chain.Build((X509Certificate2)cert);

            if (!chainIsValid)
                shouldReturnTrue = false;
        }
        return shouldReturnTrue;
    }
    #endregion
}
