/*
 * Sends HTTP GET and POST requests through HttpWebRequest, both blocking and Task-based, and puts
 * the full response body text in a LabeledTarget's Label. The POST methods get a prepared request
 * and its body bytes from BuildJsonPostRequest. They write those bytes to the request stream and
 * then read the whole response. Every public method catches any exception and returns a
 * LabeledTarget from a failure helper instead of throwing. HandleError and ParseWebException turn
 * exceptions into a FaultInfo with a numeric code. The private builders set the user agent,
 * method, content type and length on a new request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using UnityEngine;

public partial class HttpWebRequestClient : ApiClientBase
{
  public LabeledTarget PostSync(string url, Dictionary<string, string> parameters)
  {
    try
    {
      HttpWebRequest request;
      byte[] formArray;
      // The request and its body bytes come back together, and the bytes must be written before
      // the response is requested.
      request = BuildJsonPostRequest(url, parameters, out formArray);

      string responseString;
      // Disposing the request stream here completes the body, so the GetResponse call below sees
      // the full payload.
      using (var stream = request.GetRequestStream())
        stream.Write(formArray, 0, formArray.Length);

      // A non-success HTTP status makes GetResponse throw a WebException, which is handled in the
      // catch rather than read as a body.
      responseString = new StreamReader(((HttpWebResponse)request.GetResponse()).GetResponseStream()).ReadToEnd();

      LabeledTarget result = new LabeledTarget();
      result.Label = responseString;
      return result;
    }
    catch (Exception ex)
    {
      return ToFailedResponse(ex);
    }
  }

  public LabeledTarget GetSync(string url)
  {
    try
    {
      // A GET has no body, so the response is requested straight after the request is created.
      StreamReader reader = new StreamReader(((HttpWebRequest)WebRequest.Create(url)).GetResponse().GetResponseStream());
      string text = reader.ReadToEnd();

      LabeledTarget result = new LabeledTarget();
      result.Label = text;
      return result;
    }
    catch (Exception ex)
    {
      return ToFailedResult(ex);
    }
  }

  async public Task<LabeledTarget> PostAsync(
            string url, Dictionary<string, string> parameters)
  {
    try
    {
      HttpWebRequest request;
      byte[] formArray;
      request = BuildJsonPostRequest(url, parameters, out formArray);

      // This follows the same order as PostSync, but the stream is opened asynchronously and the
      // write itself stays synchronous.
      using (var stream = await request.GetRequestStreamAsync())
        stream.Write(formArray, 0, formArray.Length);

      HttpWebResponse response = (HttpWebResponse)await request.GetResponseAsync();

      string responseString;
      // The using disposes the reader, which also closes the response stream.
      using (var reader = new StreamReader(response.GetResponseStream()))
        responseString = reader.ReadToEnd();

      return new LabeledTarget { Label = responseString };
    }
    catch (Exception ex)
    {
      // Errors here go through HandleError, which logs them and builds the Fault.
      return HandleError(ex);
    }
  }

  /// <summary>
  /// Has the shape of a RemoteCertificateValidationCallback. It returns true when no policy errors
  /// are reported, and false if any rebuilt chain fails.
  /// </summary>
  private static bool ValidateCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
  {
    bool isOk = true;

    // If there are errors in the certificate chain, look at each error to
    // determine the cause.
    if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
    {
      // If ChainStatus is empty, the loop does nothing and the method returns true even though
      // errors were reported.
      for (int i = 0; i < chain.ChainStatus.Length; i++)
      {
        // Only an entry whose Status exactly equals the three flags combined skips the rebuild.
        // Any other value triggers it, including a single one of those flags on its own.
        if (chain.ChainStatus[i].Status != (System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.UntrustedRoot | System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.NotValidForUsage | System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.NotTimeValid))
        {
          chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.EndCertificateOnly;
          // The revocation check for the rebuild runs online against the end certificate only. It
          // waits up to 1 h 1 min 1 s for URL retrieval.
          chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.Online;
          chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(1, 1, 1);
          // The complement of these four ignore flags switches on every other
          // X509VerificationFlags bit.
          chain.ChainPolicy.VerificationFlags = ~(System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreInvalidName | System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreWrongUsage | System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreInvalidBasicConstraints | System.Security.Cryptography.X509Certificates.X509VerificationFlags.IgnoreCtlNotTimeValid);

          // Build runs once for each qualifying status entry. If certificate is not an
          // X509Certificate2, the cast throws out of the callback.
          bool chainIsValid = chain.Build((X509Certificate2)certificate);
          if (!chainIsValid)
          {
            isOk = false;
          }
        }
      }
    }
    return isOk;
  }

  async public Task<LabeledTarget> GetAsync(string url)
  {
    try
    {
      HttpWebResponse response = (HttpWebResponse)await WebRequest.Create(url).GetResponseAsync();

      string text = new StreamReader(response.GetResponseStream()).ReadToEnd();
      return new LabeledTarget { Label = text };
    }
    catch (Exception ex)
    {
      return ToFailedResponse(ex);
    }
  }

  public LabeledTarget PostRaw(string url, Dictionary<string, string> parameters)
  {
    try
    {
      HttpWebRequest request;
      byte[] formArray;
      request = BuildJsonPostRequest(url, parameters, out formArray);

      string responseString;
      using (var stream = request.GetRequestStream())
        stream.Write(formArray, 0, formArray.Length);

      HttpWebResponse response = (HttpWebResponse)request.GetResponse();

      responseString = new StreamReader(response.GetResponseStream()).ReadToEnd();

      return new LabeledTarget { Label = responseString };
    }
    catch (Exception ex)
    {
      return ToFailedResponse(ex);
    }
  }

  /// <summary>
  /// Logs the exception first. A WebException becomes a Fault parsed by ParseWebErrorParen, and any
  /// other exception becomes a Fault carrying its message and the code -97.
  /// </summary>
  private LabeledTarget HandleError(Exception e)
  {
    DebugLogger.LogExceptionReport(e);

    if (e is WebException)
    {
      return new LabeledTarget()
      {
        Fault = ParseWebErrorParen((WebException)e)
      };
    }
    LabeledTarget result = new LabeledTarget();
    result.Fault = new FaultInfo(e.Message, e, -97);
    return result;
  }

  async public Task<LabeledTarget> GetAsyncRaw(string url)
  {
    try
    {
      WebResponse response = await WebRequest.Create(url).GetResponseAsync();

      string text = new StreamReader(response.GetResponseStream()).ReadToEnd();
      return new LabeledTarget { Label = text };
    }
    catch (Exception ex)
    {
      return ToFailedResponse(ex);
    }
  }

  public LabeledTarget GetRaw(string url)
  {
    try
    {
      StreamReader reader = new StreamReader(((HttpWebRequest)WebRequest.Create(url)).GetResponse().GetResponseStream());
      string text = reader.ReadToEnd();

      LabeledTarget result = new LabeledTarget();
      result.Label = text;
      return result;
    }
    catch (Exception ex)
    {
      return ToFailedResponse(ex);
    }
  }

  private HttpWebRequest BuildPostRequest(string url, Dictionary<string, string> parameters, out byte[] formObject)
  {
    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
    formObject = SerializeToJsonBytes(parameters);

    // The version has its leading and trailing 'u' trimmed and the inner ones turned into dots, so
    // "u1u2u" becomes "1.2" before it is appended to the prefix.
    request.UserAgent = string.Concat("_ClampVert", Application.version.Trim('u').Replace('u', '.'));
    request.Method = "TMP Fonts/Feltpen";
    request.ContentType = "JointSideAngle";
    // ContentLength is taken from the serialized bytes, so the caller must write exactly
    // formObject.Length bytes.
    request.ContentLength = formObject.Length;

    return request;
  }

  async public Task<LabeledTarget> GetAsyncBody(string url)
  {
    try
    {
      var request = (HttpWebRequest)WebRequest.Create(url);
      WebResponse response = await request.GetResponseAsync();

      string text = new StreamReader(response.GetResponseStream()).ReadToEnd();
      return new LabeledTarget { Label = text };
    }
    catch (Exception ex)
    {
      return ToFailedResponse(ex);
    }
  }

  /// <summary>
  /// Tries to read a three-character status code and the text after the first '(' from the
  /// exception message. statusCode stays -2 if parsing fails.
  /// </summary>
  private FaultInfo ParseWebException(WebException webException)
  {
    FaultInfo result = default(FaultInfo);

    int statusCode = -2;
    string description = null;
    string statusPart = null;

    try
    {
      // IndexOf returns -1 when there is no ':', and Substring(-1) then throws, which sends
      // control to the catch.
      statusPart = webException.Message.Substring(webException.Message.IndexOf(':'));
      statusCode = int.Parse(statusPart.Substring(0, 3));

      string afterParen = statusPart.Substring(statusPart.IndexOf('(') + 1);
      char[] trimChars = { ')' };
      // Only closing parentheses are trimmed from the ends, so any text after the ')' keeps it in
      // place.
      description = afterParen.Trim(trimChars);
    }
    catch (Exception ex)
    {
      DebugLogger.LogExceptionReport(ex);

      // The description falls back to the parsed description first, then to the status fragment,
      // then to the whole message.
      description = description ?? statusPart ?? webException.Message;
    }
    finally
    {
      // The finally builds the FaultInfo on both the success and failure paths from whatever
      // values were set.
      result = new FaultInfo(description, webException, statusCode);
    }
    return result;
  }

  private HttpWebRequest BuildRequestWithDefaults(string url, Dictionary<string, string> parameters, out byte[] formArray)
  {
    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
    // The body comes from BuildTargetBody, and ContentLength is set to its byte count below.
    formArray = BuildTargetBody(parameters);

    request.UserAgent = string.Concat("MinutesBetweenAutoSaves", Application.version.Trim('u').Replace('u', '.'));
    request.Method = "DungeonBuilder/";
    request.ContentType = "TMP Fonts/BilboSwashCaps-Regular";
    request.ContentLength = formArray.Length;
    return request;
  }
}
