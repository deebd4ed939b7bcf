/*
 * Sends HTTP requests through HttpWebRequest and wraps each outcome in a LabeledTarget: on success
 * the response text goes in Label, and on failure a FaultInfo goes in Fault. Get methods create a
 * plain request for the URL and read the whole response. Post methods first get a configured
 * request and its body bytes from a builder, write those bytes to the request stream, and only
 * then read the response. Every public synchronous method catches any exception and hands it to
 * one of several error mappers, which log it and build the fault differently for WebExceptions and
 * other exceptions. The async methods only forward their arguments to shared fetch helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

public partial class HttpWebRequestClient : ApiClientBase
{
	/// <summary>
	/// Forwards the URL unchanged to FetchAsync. FetchBatchAsync, FetchPageAsync and
	/// FetchStatusAsync make the same call, so they behave the same for the same URL.
	/// </summary>
	public Task<LabeledTarget> FetchRecordAsync(string url)
	{
		return FetchAsync(url);
	}

	/// <summary>
	/// Passes url and headers unchanged to FetchWithHeadersAsync. The dictionary is not read here,
	/// so a null or empty one reaches that helper as given.
	/// </summary>
	public Task<LabeledTarget> PostRecordAsync(string url, Dictionary<string, string> headers)
	{
		return FetchWithHeadersAsync(url, headers);
	}

	public Task<LabeledTarget> FetchBatchAsync(string url)
	{
		return FetchAsync(url);
	}

	/// <summary>
	/// Builds a request whose body comes from BuildRecordBody rather than JSON serialization. The
	/// body is returned through the out parameter so the caller can write it after the request is
	/// configured.
	/// </summary>
	private HttpWebRequest CreateRecordRequest(string url, Dictionary<string, string> headers, out byte[] body)
	{
		HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
		// BuildRecordBody enumerates headers, so a null dictionary throws here, before any request
		// property is set.
		body = this.BuildRecordBody(headers);
		// The user agent is a fixed prefix followed by MapSettingsController.AppVersion. The
		// listed characters are trimmed from both ends of AppVersion, then every occurrence of one
		// character is replaced by another.
		httpWebRequest.UserAgent = "Read setting \"{0}\" from user config. Value was \"{1}\"." + MapSettingsController.AppVersion.Trim("8".ToCharArray()).Replace('æ', '§');
		httpWebRequest.Method = "Unknown ToolsSubMenu";
		httpWebRequest.ContentType = "ShowPlaceableDebugInfo";
		// ContentLength must equal the number of bytes later written to the request stream. The
		// Post methods meet this by writing the whole array in one call.
		httpWebRequest.ContentLength = body.Length;
		return httpWebRequest;
	}

	/// <summary>
	/// Same shape as CreateRecordRequest, but the body is headers serialized by
	/// SerializeToJsonBytes, and only one control character is trimmed from AppVersion.
	/// </summary>
	private HttpWebRequest CreateChangesRequest(string url, Dictionary<string, string> headers, out byte[] body)
	{
		HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
		body = this.SerializeToJsonBytes(headers);
		string appVersion = MapSettingsController.AppVersion;
		char[] array = new char[1];
		array[0] = '\u001e';
		httpWebRequest.UserAgent = "TogglesTo" + appVersion.Trim(array).Replace('í', '[');
		httpWebRequest.Method = "ImagePath";
		httpWebRequest.ContentType = "ImagePath";
		httpWebRequest.ContentLength = body.Length;
		return httpWebRequest;
	}

	public LabeledTarget PostRecord(string url, Dictionary<string, string> headers)
	{
		LabeledTarget result;
		try
		{
			byte[] array;
			// The builder fills array with the body bytes whose length it already set as
			// ContentLength.
			HttpWebRequest httpWebRequest = this.CreateChangesRequest(url, headers, out array);
			// The using block closes the request stream before GetResponse is called, so the full
			// body is written before the response is requested.
			using (Stream requestStream = httpWebRequest.GetRequestStream())
			{
				requestStream.Write(array, 0, array.Length);
			}
			// GetResponse throws WebException for a non-success status, so this line only runs on
			// success. The body is then read to the end with StreamReader's default UTF-8
			// decoding.
			string s = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = s;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			// Failures here go through ToFailedResponse. PostChanges uses the same request builder
			// but maps failures through HandleError, so the two can report one failure
			// differently.
			result = this.ToFailedResponse(ex);
		}
		return result;
	}

	public LabeledTarget PostRawRecord(string url, Dictionary<string, string> headers)
	{
		LabeledTarget result;
		try
		{
			byte[] array;
			// BuildJsonPostRequest supplies the request here. Otherwise the write-then-read order
			// matches PostRecord.
			HttpWebRequest httpWebRequest = this.BuildJsonPostRequest(url, headers, out array);
			using (Stream requestStream = httpWebRequest.GetRequestStream())
			{
				requestStream.Write(array, 0, array.Length);
			}
			string text = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()).ReadToEnd();
			result = new LabeledTarget
			{
				Label = text
			};
		}
		catch (Exception ex)
		{
			result = this.ToFailedResponse(ex);
		}
		return result;
	}

	public LabeledTarget GetSettings(string url)
	{
		LabeledTarget result;
		try
		{
			// No method, headers or body are set, so the request keeps the default method of the
			// type WebRequest.Create chooses for the URL scheme.
			string s = new StreamReader(WebRequest.Create(url).GetResponse().GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = s;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			// GetSettings and GetAccount map failures through ToErrorResponse, which gives code
			// -79 for non-web exceptions.
			result = this.ToErrorResponse(ex);
		}
		return result;
	}

	/// <summary>
	/// Logs the exception first. A WebException is handed to ParseWebErrorParen to build the fault;
	/// any other exception becomes a FaultInfo holding its message, the exception itself and code
	/// 71.
	/// </summary>
	private LabeledTarget ToErrorResult(Exception exception)
	{
		DebugLogger.LogExceptionReport(exception);
		// The as cast yields null for any other exception type, which selects the else branch
		// instead of throwing.
		WebException ex = exception as WebException;
		LabeledTarget result;
		if (ex != null)
		{
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Fault = this.ParseWebErrorParen(ex);
			result = labeledTarget;
		}
		else
		{
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Fault = new FaultInfo(exception.Message, exception, 71);
			result = labeledTarget;
		}
		return result;
	}

	/// <summary>
	/// Builds a JSON-bodied request like CreateChangesRequest, with its own user-agent prefix, trim
	/// and replacement characters, and different method and content-type values.
	/// </summary>
	private HttpWebRequest CreateBatchRequest(string url, Dictionary<string, string> headers, out byte[] body)
	{
		HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
		body = this.SerializeToJsonBytes(headers);
		// Trim removes any run of either listed character from both ends of AppVersion. Replace
		// then swaps every occurrence of the first character for the second.
		string s = "FilterClearAllowed" + MapSettingsController.AppVersion.Trim(new char[2]
		{
			'ü',
			'X'
		}).Replace('´', 'è');
		httpWebRequest.UserAgent = s;
		httpWebRequest.Method = "Artist";
		httpWebRequest.ContentType = "_ClampHoriz";
		httpWebRequest.ContentLength = body.Length;
		return httpWebRequest;
	}

	/// <summary>
	/// Another forwarder to FetchWithHeadersAsync, like PostRecordAsync.
	/// </summary>
	public Task<LabeledTarget> PostRecordFormAsync(string url, Dictionary<string, string> headers)
	{
		return FetchWithHeadersAsync(url, headers);
	}

	public LabeledTarget PostSignedRecord(string url, Dictionary<string, string> headers)
	{
		LabeledTarget result;
		try
		{
			byte[] array;
			HttpWebRequest httpWebRequest = this.BuildJsonPostRequest(url, headers, out array);
			using (Stream requestStream = httpWebRequest.GetRequestStream())
			{
				requestStream.Write(array, 0, array.Length);
			}
			string text = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = text;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			// Same flow as PostRawRecord, except errors go to ToErrorResult, so non-web exceptions
			// carry code 71.
			result = this.ToErrorResult(ex);
		}
		return result;
	}

	public Task<LabeledTarget> FetchPageAsync(string url)
	{
		return FetchAsync(url);
	}

	public Task<LabeledTarget> FetchStatusAsync(string url)
	{
		return FetchAsync(url);
	}

	public LabeledTarget PostBatch(string url, Dictionary<string, string> headers)
	{
		LabeledTarget result;
		try
		{
			byte[] array;
			// The request and body come from BuildRequestWithDefaults. The write and read order
			// matches the other Post methods.
			HttpWebRequest httpWebRequest = this.BuildRequestWithDefaults(url, headers, out array);
			using (Stream requestStream = httpWebRequest.GetRequestStream())
			{
				requestStream.Write(array, 0, array.Length);
			}
			string s = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = s;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			result = this.ToFailedResponse(ex);
		}
		return result;
	}

	/// <summary>
	/// Same branching as ToErrorResult, but non-web exceptions get code -84.
	/// </summary>
	private LabeledTarget ToFailedResult(Exception exception)
	{
		DebugLogger.LogExceptionReport(exception);
		WebException ex = exception as WebException;
		LabeledTarget result;
		if (ex != null)
		{
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Fault = this.ParseWebErrorParen(ex);
			result = labeledTarget;
		}
		else
		{
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Fault = new FaultInfo(exception.Message, exception, -84);
			result = labeledTarget;
		}
		return result;
	}

	public LabeledTarget GetProfile(string url)
	{
		LabeledTarget result;
		try
		{
			string s = new StreamReader(WebRequest.Create(url).GetResponse().GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = s;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			// GetProfile, GetCatalog and GetSchedule map failures through HandleError.
			result = this.HandleError(ex);
		}
		return result;
	}

	/// <summary>
	/// Reads a status code and message out of WebException.Message. The text starts at the first
	/// occurrence of the search character, the code comes from parsing the first three characters
	/// of that text, and the message starts at a marker character with one character trimmed from
	/// its ends.
	/// </summary>
	private FaultInfo ParseWebError(WebException webException)
	{
		FaultInfo faultInfo;
		// This default code is kept whenever int.Parse is not reached or fails.
		int code = 83;
		string error = null;
		string text = null;
		try
		{
			// When the character is absent, IndexOf returns -1 and Substring(-1) throws
			// ArgumentOutOfRangeException. Control then goes to the catch with text still null.
			text = webException.Message.Substring(webException.Message.IndexOf('l'));
			// If text has fewer than three characters, Substring throws
			// ArgumentOutOfRangeException; if those characters do not form an integer, int.Parse
			// throws FormatException. Either way code stays 83.
			code = int.Parse(text.Substring(0, 3));
			error = text.Substring(text.IndexOf('´')).Trim(new char[]
			{
				'¥'
			});
		}
		catch (Exception ex)
		{
			DebugLogger.LogExceptionReport(ex);
			// The fallback order is error, then text, then the whole message. Example: a message
			// lacking the search character leaves text null, so the fault holds the full message
			// and code 83.
			error = (error ?? text ?? webException.Message);
		}
		finally
		{
			// The finally block builds the fault on both paths, so the returned FaultInfo pairs
			// whatever code and error were reached with the original exception.
			faultInfo = new FaultInfo(error, webException, code);
		}
		return faultInfo;
	}

	public Task<LabeledTarget> PostBatchAsync(string url, Dictionary<string, string> headers)
	{
		return FetchWithHeadersAsync(url, headers);
	}

	/// <summary>
	/// Each pair becomes key + separator + value + suffix. The pieces are joined with another
	/// literal and wrapped in a prefix and trailing literal. Example: for {a:1, b:2} the result is
	/// P + a S 1 T + J + b S 2 T + Q, where P, S, T, J and Q are the literals below. An empty
	/// dictionary gives just P + Q.
	/// </summary>
	private byte[] BuildCacheBody(Dictionary<string, string> headers)
	{
		List<string> list = new List<string>();
		// Dictionary enumeration order is unspecified, so the order of pairs in the body follows
		// whatever order the dictionary yields.
		foreach (KeyValuePair<string, string> keyValuePair in headers)
		{
			list.Add(keyValuePair.Key + "{0}/DungeonBuilder" + keyValuePair.Value + "_AlphaTex_ST");
		}
		string s = "There seems to be more than one masked shader in the project with the same display name, and it's preventing the mask from being properly applied." + string.Join("Couldn't find a cache file. It should be located here: ", list) + "en-GB";
		// Encoding.ASCII turns each non-ASCII character into '?', so such keys or values are not
		// sent as written. The byte count always equals the character count.
		return Encoding.ASCII.GetBytes(s);
	}

	public LabeledTarget GetAccount(string url)
	{
		LabeledTarget result;
		try
		{
			string s = new StreamReader(WebRequest.Create(url).GetResponse().GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = s;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			// Uses ToErrorResponse, like GetSettings.
			result = this.ToErrorResponse(ex);
		}
		return result;
	}

	public LabeledTarget PostChanges(string url, Dictionary<string, string> headers)
	{
		LabeledTarget result;
		try
		{
			byte[] array;
			HttpWebRequest httpWebRequest = this.CreateChangesRequest(url, headers, out array);
			using (Stream requestStream = httpWebRequest.GetRequestStream())
			{
				requestStream.Write(array, 0, array.Length);
			}
			string s = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = s;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			result = this.HandleError(ex);
		}
		return result;
	}

	/// <summary>
	/// Same layout as BuildCacheBody with different literals. CreateRecordRequest uses it for its
	/// body.
	/// </summary>
	private byte[] BuildRecordBody(Dictionary<string, string> headers)
	{
		List<string> list = new List<string>();
		foreach (KeyValuePair<string, string> keyValuePair in headers)
		{
			list.Add(keyValuePair.Key + "Cursors/Mac/ArrowMinus" + keyValuePair.Value + "MinutesBetweenAutoSaves");
		}
		string s = "The argument \"additionalActionGroupValues\" must contain at least one Placeable when \"type\" is UndoRedoActionType.Move" + string.Join("Cursors/Normal/ArrowPlus", list) + "ImagePath";
		return Encoding.ASCII.GetBytes(s);
	}

	public Task<LabeledTarget> PostEncodedBatchAsync(string url, Dictionary<string, string> headers)
	{
		return FetchWithHeadersAsync(url, headers);
	}

	public LabeledTarget GetStatus(string url)
	{
		LabeledTarget result;
		try
		{
			string s = new StreamReader(WebRequest.Create(url).GetResponse().GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = s;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			// GetStatus, GetManifest, GetRoster and GetInventory map failures through
			// ToErrorResult, which gives code 71 for non-web exceptions.
			result = this.ToErrorResult(ex);
		}
		return result;
	}

	public Task<LabeledTarget> PostChangesAsync(string url, Dictionary<string, string> headers)
	{
		return FetchWithHeadersAsync(url, headers);
	}

	public LabeledTarget GetCatalog(string url)
	{
		LabeledTarget result;
		try
		{
			string s = new StreamReader(WebRequest.Create(url).GetResponse().GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = s;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			result = this.HandleError(ex);
		}
		return result;
	}

	public LabeledTarget PostEncodedBatch(string url, Dictionary<string, string> headers)
	{
		LabeledTarget result;
		try
		{
			byte[] array;
			// Same request builder and error mapper as PostRawRecord, so the two behave the same
			// for equal arguments.
			HttpWebRequest httpWebRequest = this.BuildJsonPostRequest(url, headers, out array);
			using (Stream requestStream = httpWebRequest.GetRequestStream())
			{
				requestStream.Write(array, 0, array.Length);
			}
			string text = new StreamReader(((HttpWebResponse)httpWebRequest.GetResponse()).GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = text;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			result = this.ToFailedResponse(ex);
		}
		return result;
	}

	/// <summary>
	/// Same join-and-wrap layout as the other body builders. With no pairs, only the two outer
	/// literals are encoded.
	/// </summary>
	private byte[] BuildSortedBody(Dictionary<string, string> headers)
	{
		List<string> list = new List<string>();
		foreach (KeyValuePair<string, string> keyValuePair in headers)
		{
			list.Add(keyValuePair.Key + "UseDarkFogOfWar" + keyValuePair.Value + "#7FB4FF");
		}
		string s = "#" + string.Join("SortingName", list) + "None";
		return Encoding.ASCII.GetBytes(s);
	}

	public Task<LabeledTarget> PostSignedRecordAsync(string url, Dictionary<string, string> headers)
	{
		return FetchWithHeadersAsync(url, headers);
	}

	/// <summary>
	/// Same layout again; here each pair ends with a double quote.
	/// </summary>
	private byte[] BuildTargetBody(Dictionary<string, string> headers)
	{
		List<string> list = new List<string>();
		foreach (KeyValuePair<string, string> keyValuePair in headers)
		{
			list.Add(keyValuePair.Key + "ImageScale" + keyValuePair.Value + "\"");
		}
		string s = "sh.xoxo" + string.Join("The argument \"targets\" must contain at least one Placeable", list) + "Material ID: ";
		return Encoding.ASCII.GetBytes(s);
	}

	public LabeledTarget GetManifest(string url)
	{
		LabeledTarget result;
		try
		{
			string text = new StreamReader(WebRequest.Create(url).GetResponse().GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = text;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			result = this.ToErrorResult(ex);
		}
		return result;
	}

	public LabeledTarget GetSchedule(string url)
	{
		LabeledTarget result;
		try
		{
			string s = new StreamReader(WebRequest.Create(url).GetResponse().GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = s;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			result = this.HandleError(ex);
		}
		return result;
	}

	public LabeledTarget GetRoster(string url)
	{
		LabeledTarget result;
		try
		{
			string text = new StreamReader(WebRequest.Create(url).GetResponse().GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = text;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			result = this.ToErrorResult(ex);
		}
		return result;
	}

	public LabeledTarget GetLedger(string url)
	{
		LabeledTarget result;
		try
		{
			string text = new StreamReader(WebRequest.Create(url).GetResponse().GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = text;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			// GetLedger and GetSummary map failures through ToFailedResponse.
			result = this.ToFailedResponse(ex);
		}
		return result;
	}

	public LabeledTarget GetSummary(string url)
	{
		LabeledTarget result;
		try
		{
			string text = new StreamReader(WebRequest.Create(url).GetResponse().GetResponseStream()).ReadToEnd();
			result = new LabeledTarget
			{
				Label = text
			};
		}
		catch (Exception ex)
		{
			result = this.ToFailedResponse(ex);
		}
		return result;
	}

	public LabeledTarget GetInventory(string url)
	{
		LabeledTarget result;
		try
		{
			string s = new StreamReader(WebRequest.Create(url).GetResponse().GetResponseStream()).ReadToEnd();
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Label = s;
			result = labeledTarget;
		}
		catch (Exception ex)
		{
			result = this.ToErrorResult(ex);
		}
		return result;
	}

	/// <summary>
	/// The braces in the prefix are concatenated literally, not filled in, because string.Format is
	/// never called on it.
	/// </summary>
	private byte[] BuildSettingBody(Dictionary<string, string> headers)
	{
		List<string> list = new List<string>();
		foreach (KeyValuePair<string, string> keyValuePair in headers)
		{
			list.Add(keyValuePair.Key + "Setting" + keyValuePair.Value + "error");
		}
		string s = "Read setting \"{0}\" from system config. Value was \"{1}\"." + string.Join("c ", list) + " ";
		return Encoding.ASCII.GetBytes(s);
	}

	/// <summary>
	/// Builds the body with BuildCacheBody. The user-agent prefix here is the same literal that
	/// BuildCacheBody uses as its join separator.
	/// </summary>
	private HttpWebRequest CreateCacheRequest(string url, Dictionary<string, string> headers, out byte[] body)
	{
		HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
		body = this.BuildCacheBody(headers);
		string s = "Couldn't find a cache file. It should be located here: " + MapSettingsController.AppVersion.Trim(new char[]
		{
			'È'
		}).Replace('d', 'B');
		httpWebRequest.UserAgent = s;
		httpWebRequest.Method = " }";
		httpWebRequest.ContentType = "LoadPlayModeOnStartup";
		httpWebRequest.ContentLength = body.Length;
		return httpWebRequest;
	}

	/// <summary>
	/// Same branching as ToErrorResult, but non-web exceptions get code -79.
	/// </summary>
	private LabeledTarget ToErrorResponse(Exception exception)
	{
		DebugLogger.LogExceptionReport(exception);
		WebException ex = exception as WebException;
		LabeledTarget result;
		if (ex != null)
		{
			LabeledTarget labeledTarget = new LabeledTarget();
			labeledTarget.Fault = this.ParseWebErrorParen(ex);
			result = labeledTarget;
		}
		else
		{
			result = new LabeledTarget
			{
				Fault = new FaultInfo(exception.Message, exception, -79)
			};
		}
		return result;
	}

	/// <summary>
	/// Matches the RemoteCertificateValidationCallback signature and returns true when there are no
	/// policy errors. The equality test means only RemoteCertificateChainErrors on its own starts
	/// the rebuild path. If it is combined with another flag, such as a name mismatch, the method
	/// returns false.
	/// </summary>
	private static bool ValidateServerCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
	{
		bool result = sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors)
		{
			// Starts from true. Any failed rebuild below sets false, and later iterations never
			// reset it. If ChainStatus is empty or holds only RevocationStatusUnknown entries, no
			// rebuild runs and the result stays true.
			result = true;
			for (int i = 0; i < chain.ChainStatus.Length; i++)
			{
				if (chain.ChainStatus[i].Status != System.Security.Cryptography.X509Certificates.X509ChainStatusFlags.RevocationStatusUnknown)
				{
					// The policy is set to skip revocation checking with no verification flags,
					// then the chain is rebuilt. This repeats, with the same settings, for each
					// status entry that is not RevocationStatusUnknown.
					chain.ChainPolicy.RevocationFlag = System.Security.Cryptography.X509Certificates.X509RevocationFlag.EndCertificateOnly;
					chain.ChainPolicy.RevocationMode = System.Security.Cryptography.X509Certificates.X509RevocationMode.NoCheck;
					chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 0, 0);
					chain.ChainPolicy.VerificationFlags = System.Security.Cryptography.X509Certificates.X509VerificationFlags.NoFlag;
					// The explicit cast throws InvalidCastException when the certificate is a
					// plain X509Certificate rather than an X509Certificate2.
					if (!chain.Build((System.Security.Cryptography.X509Certificates.X509Certificate2)certificate))
					{
						result = false;
					}
				}
			}
		}
		return result;
	}
}
