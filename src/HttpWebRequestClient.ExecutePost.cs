/*
 * Sends a POST through an HttpWebRequest, uploads a byte body and returns the whole reply text in
 * the Label of a new LabeledTarget. A builder helper, BuildJsonPostRequest or
 * CreateChangesRequest, supplies both the request and the body, the body through an out parameter.
 * Every method keeps the same order: build, write and close the request stream, then await the
 * response and read it to the end. The methods differ in which builder they call and in which
 * helper turns a caught exception into the returned LabeledTarget: ToFailedResponse,
 * ToErrorResponse, ToFailedResult or HandleError.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;

public partial class HttpWebRequestClient : ApiClientBase
{
    /// <summary>
    /// Posts the body from BuildJsonPostRequest and stores the reply text in Label. Any
    /// failure returns the result of ToFailedResponse instead of throwing.
    /// </summary>
    private async Task<LabeledTarget> ExecuteJsonPost(string url, Dictionary<string, string> headers)
    {
        // The try also covers building the request, so an exception from BuildJsonPostRequest is
        // handed to ToFailedResponse just like a network error.
        try
        {
            byte[] body;
            // body has no value until the builder assigns it through out, and the write below
            // uploads exactly that array.
            var request = BuildJsonPostRequest(url, headers, out body);
            // Disposing the request stream at the end of this using block finishes the upload, and
            // GetResponseAsync is called only after that.
            using (Stream requestStream = await request.GetRequestStreamAsync())
            {
                // Writes the whole array from offset 0. A zero-length body writes nothing, but the
                // request is still sent.
                requestStream.Write(body, 0, body.Length);
            }

            // GetResponseAsync throws a WebException for HTTP error statuses such as 404 or 500,
            // so those replies go to the catch and not into Label. The cast to HttpWebResponse
            // throws if the response is some other WebResponse type. ReadToEnd holds the entire
            // reply in one string.
            string responseText = new StreamReader(((HttpWebResponse)await request.GetResponseAsync()).GetResponseStream()).ReadToEnd();
            var target = new LabeledTarget();
            target.Label = responseText;
            return target;
        }
        catch (Exception exception)
        {
            // Nothing is rethrown, so callers always get a LabeledTarget and must tell failure
            // apart by what ToFailedResponse returns.
            return ToFailedResponse(exception);
        }
    }

    /// <summary>
    /// Takes the same steps as ExecuteJsonPost.
    /// </summary>
    private async Task<LabeledTarget> ExecuteJsonPostCopy(string url, Dictionary<string, string> headers)
    {
        try
        {
            byte[] body;
            // The same builder as ExecuteJsonPost, so the same url and headers give the same
            // request and body.
            var request = BuildJsonPostRequest(url, headers, out body);
            using (Stream requestStream = await request.GetRequestStreamAsync())
            {
                requestStream.Write(body, 0, body.Length);
            }

            string responseText = new StreamReader(((HttpWebResponse)await request.GetResponseAsync()).GetResponseStream()).ReadToEnd();
            var target = new LabeledTarget();
            target.Label = responseText;
            return target;
        }
        catch (Exception exception)
        {
            // Failures go through ToFailedResponse here as well.
            return ToFailedResponse(exception);
        }
    }

    /// <summary>
    /// Takes the same steps as ExecuteJsonPost.
    /// </summary>
    private async Task<LabeledTarget> ExecutePlainJsonPost(string url, Dictionary<string, string> headers)
    {
        try
        {
            byte[] body;
            var request = BuildJsonPostRequest(url, headers, out body);
            using (Stream requestStream = await request.GetRequestStreamAsync())
            {
                requestStream.Write(body, 0, body.Length);
            }

            string responseText = new StreamReader(((HttpWebResponse)await request.GetResponseAsync()).GetResponseStream()).ReadToEnd();
            var target = new LabeledTarget();
            target.Label = responseText;
            return target;
        }
        catch (Exception exception)
        {
            return ToFailedResponse(exception);
        }
    }

    /// <summary>
    /// Builds, uploads and reads the reply like ExecuteJsonPost. The difference is in the catch,
    /// which passes the exception to ToErrorResponse.
    /// </summary>
    private async Task<LabeledTarget> ExecuteJsonPostToErrorResponse(string url, Dictionary<string, string> headers)
    {
        try
        {
            byte[] body;
            var request = BuildJsonPostRequest(url, headers, out body);
            using (Stream requestStream = await request.GetRequestStreamAsync())
            {
                requestStream.Write(body, 0, body.Length);
            }

            string responseText = new StreamReader(((HttpWebResponse)await request.GetResponseAsync()).GetResponseStream()).ReadToEnd();
            var target = new LabeledTarget();
            target.Label = responseText;
            return target;
        }
        catch (Exception exception)
        {
            // Whatever ToErrorResponse builds from the exception becomes the awaited result;
            // nothing is rethrown.
            return ToErrorResponse(exception);
        }
    }

    /// <summary>
    /// Follows ExecuteJsonPost except for the catch, where ToFailedResult maps the exception.
    /// </summary>
    private async Task<LabeledTarget> ExecuteJsonPostToFailedResult(string url, Dictionary<string, string> headers)
    {
        try
        {
            byte[] body;
            var request = BuildJsonPostRequest(url, headers, out body);
            using (Stream requestStream = await request.GetRequestStreamAsync())
            {
                requestStream.Write(body, 0, body.Length);
            }

            string responseText = new StreamReader(((HttpWebResponse)await request.GetResponseAsync()).GetResponseStream()).ReadToEnd();
            var target = new LabeledTarget();
            target.Label = responseText;
            return target;
        }
        catch (Exception exception)
        {
            // ToFailedResult's return value takes the place of a thrown exception.
            return ToFailedResult(exception);
        }
    }

    /// <summary>
    /// Shares CreateChangesRequest with ExecuteChangesPostHandleError.
    /// </summary>
    private async Task<LabeledTarget> ExecuteChangesPost(string url, Dictionary<string, string> headers)
    {
        try
        {
            byte[] body;
            // CreateChangesRequest takes the place of BuildJsonPostRequest. It has to assign body
            // through out, because the write below uploads whatever array it gives back.
            var request = CreateChangesRequest(url, headers, out body);
            using (Stream requestStream = await request.GetRequestStreamAsync())
            {
                requestStream.Write(body, 0, body.Length);
            }

            // The reply is read in full, the same way as in the JSON variants, even though the
            // statement spans two lines.
            string responseText = new StreamReader(((HttpWebResponse)await request.GetResponseAsync())
                                .GetResponseStream()).ReadToEnd();
            var target = new LabeledTarget();
            target.Label = responseText;
            return target;
        }
        catch (Exception exception)
        {
            // Errors from CreateChangesRequest and from the network both go to ToFailedResponse.
            return ToFailedResponse(exception);
        }
    }

    /// <summary>
    /// Gives the same result as ExecuteJsonPost for the same input; errors also go to
    /// ToFailedResponse.
    /// </summary>
    private async Task<LabeledTarget> ExecuteJsonPostInitializer(string url, Dictionary<string, string> headers)
    {
        try
        {
            byte[] body;
            var request = BuildJsonPostRequest(url, headers, out body);
            using (Stream requestStream = await request.GetRequestStreamAsync())
            {
                requestStream.Write(body, 0, body.Length);
            }

            string responseText = new StreamReader(((HttpWebResponse)await request.GetResponseAsync()).GetResponseStream()).ReadToEnd();
            // Unlike the other variants, this sets Label in an object initializer.
            return new LabeledTarget { Label = responseText };
        }
        catch (Exception exception)
        {
            return ToFailedResponse(exception);
        }
    }

    /// <summary>
    /// Follows ExecuteJsonPost step for step, with the same builder and the same error mapping.
    /// </summary>
    private async Task<LabeledTarget> ExecuteJsonPostAlt(string url, Dictionary<string, string> headers)
    {
        try
        {
            byte[] body;
            var request = BuildJsonPostRequest(url, headers, out body);
            using (Stream requestStream = await request.GetRequestStreamAsync())
            {
                requestStream.Write(body, 0, body.Length);
            }

            string responseText = new StreamReader(((HttpWebResponse)await request.GetResponseAsync())
                                .GetResponseStream()).ReadToEnd();
            var target = new LabeledTarget();
            target.Label = responseText;
            return target;
        }
        catch (Exception exception)
        {
            return ToFailedResponse(exception);
        }
    }

    /// <summary>
    /// Shares CreateChangesRequest with ExecuteChangesPost but maps errors with HandleError.
    /// </summary>
    private async Task<LabeledTarget> ExecuteChangesPostHandleError(string url, Dictionary<string, string> headers)
    {
        // The try also covers CreateChangesRequest, so a failure while building the request
        // reaches HandleError too.
        try
        {
            byte[] body;
            var request = CreateChangesRequest(url, headers, out body);
            using (Stream requestStream = await request.GetRequestStreamAsync())
            {
                requestStream.Write(body, 0, body.Length);
            }

            // An HTTP error status raises here instead of producing text, so only successful
            // replies reach Label.
            string responseText =
                new StreamReader(((HttpWebResponse)await request.GetResponseAsync()).GetResponseStream())
                .ReadToEnd();
            var target = new LabeledTarget();
            target.Label = responseText;
            return target;
        }
        catch (Exception exception)
        {
            // HandleError decides what the caller gets for every failure in this method, including
            // exceptions raised while building the request.
            return HandleError(exception);
        }
    }
}
