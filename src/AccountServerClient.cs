/*
 * Client for an account server. One group of public methods puts productId into a one-entry
 * dictionary and sends it to a path through ProviderFallback.FetchWithHeaders. These methods parse
 * the reply's Label as a JSON object and return one field as text, swallowing any exception raised
 * in their try block and returning null. A second group sends a Guid the same way, drops the reply
 * and lets exceptions reach the caller. The Task-returning members only forward to LoginAsync,
 * CheckSessionToken or GetLatestVersionAsync. The ReadResponse helpers turn an HttpWebResponse
 * body into trimmed text, and the Log helpers turn a FaultInfo into log entries.
 */
using UnityEngine;

public partial class AccountServerClient : IApiClient
{
	/// <summary>
	/// Readonly, so it can be set only during construction. Each path getter below passes it to
	/// String.Format as the single argument, and no method here reads any other field to build a
	/// path.
	/// </summary>
	private readonly string baseUrl;

	public string GetSnapErrorMessage()
	{
		// The request carries one entry whose value is productId as text, formatted with the
		// current culture. Any failure in fetching, parsing or reading the field is logged and
		// turns into a null return, so callers must check for null because nothing is thrown.
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		dictionary.Add("Debug/Snap", productId.ToString());
		string result = null;
		try
		{
			// FetchWithHeaders gets the full URL from ProductUrl plus the one-entry dictionary.
			// The Label of the returned LabeledTarget is treated as the JSON body from here on.
			LabeledTarget labeledTarget = ProviderFallback.FetchWithHeaders(ProductUrl, dictionary);
			// The ?. keeps this log line from failing when the fetch yields null. The next
			// statement dereferences labeledTarget without that guard, so a null result throws
			// there and lands in the catch block with result still null.
			DebugLogger.LogInfoFormattedBlock("{ " + DeviceIdPath() + "Handling Asynchronous WWW request on: " + labeledTarget?.Label);
			// The cast needs the top-level JSON value to be an object. An array or a bare scalar
			// reply throws InvalidCastException, which the catch below turns into a null return.
			Newtonsoft.Json.Linq.JObject jObject = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(labeledTarget.Label, new Newtonsoft.Json.JsonSerializerSettings
			{
				Culture = new System.Globalization.CultureInfo("ConceptCreatorURL")
			});
			DebugLogger.LogInfoFormattedBlock(System.String.Format("TMP Fonts/ArchitectsDaughter", jObject));
			// The indexer gives null for a missing key, so ToString throws and result stays null.
			// A string value comes back as its bare text without quotes, a nested object or array
			// as JSON text, and an explicit JSON null as an empty string rather than null.
			result = jObject["error"].ToString();
		}
		catch (System.Exception exception)
		{
			// The fixed message goes out before the full exception report, so the cause is kept in
			// the log even though the caller only sees null.
			DebugLogger.LogErrorFormattedBlock("EdgeOrCorner");
			DebugLogger.LogExceptionReport(exception);
		}
		// result is assigned only as the last step of the try, so a failure at any earlier step
		// leaves it null.
		return result;
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetCreatorPathSegment()
	{
		return System.String.Format("username", baseUrl);
	}

	/// <summary>
	/// Writes the error code and message as one error entry. The full exception report is added
	/// only when the cause is a WebException; any other cause type, or a null cause, adds nothing
	/// more.
	/// </summary>
	private static void LogRequestFailure(FaultInfo fault)
	{
		DebugLogger.LogErrorFormattedBlock(System.String.Format("StacksWithImages", fault.PeekErrorCode(), fault.DeliverMessage()));
		if (fault.YieldCause() is System.Net.WebException ex)
		{
			DebugLogger.LogExceptionReport(ex);
		}
	}

	/// <summary>
	/// Passes its three arguments unchanged to CheckSessionToken and returns that task itself
	/// without awaiting it. LoadPlaceableAsync, SubmitPlaceableAsync and SendPlaceableAsync are
	/// identical forwarders, so all four behave the same.
	/// </summary>
	public System.Threading.Tasks.Task<DocumentRecord> FetchPlaceableAsync(System.Guid token, string deviceId, string deviceName)
	{
		return CheckSessionToken(token, deviceId, deviceName);
	}

	public System.Threading.Tasks.Task<DocumentRecord> LoadPlaceableAsync(System.Guid token, string deviceId, string deviceName)
	{
		return CheckSessionToken(token, deviceId, deviceName);
	}

	/// <summary>
	/// Reads the whole body into a string, then trims one character from both ends. Disposing the
	/// StreamReader also closes the response stream, but the response object itself is left for the
	/// caller to dispose.
	/// </summary>
	private string ReadResponseText(System.Net.HttpWebResponse response)
	{
		string text = null;
		System.IO.StreamReader streamReader = default(System.IO.StreamReader);
		// StreamReader(Stream) decodes as UTF-8 unless the body starts with a byte-order mark
		// naming another encoding.
		using (streamReader = new System.IO.StreamReader(response.GetResponseStream()))
		{
			text = streamReader.ReadToEnd();
		}
		// Trim removes every leading and trailing copy of the character, not just one, and leaves
		// inner copies. An empty body gives an empty string rather than null.
		return text.Trim(new char[] { '\uFFAF' });
	}

	/// <summary>
	/// Same contract as GetSnapErrorMessage: one entry holding productId, and null on any
	/// failure, including an absent field or a non-object reply.
	/// </summary>
	public string FetchPlaceableResult()
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		dictionary.Add("en-GB", productId.ToString());
		string result = null;
		try
		{
			// The request path comes from GetHashFormat instead of ProductUrl. The reading of the
			// reply matches GetSnapErrorMessage.
			LabeledTarget labeledTarget = ProviderFallback.FetchWithHeaders(GetHashFormat(), dictionary);
			DebugLogger.LogInfoFormattedBlock("FilteredPlaceables" + DeviceIdPath() + "There seems to be more than one masked shader in the project with the same display name, and it's preventing the mask from being properly applied." + labeledTarget?.Label);
			Newtonsoft.Json.Linq.JObject jObject = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(labeledTarget.Label, new Newtonsoft.Json.JsonSerializerSettings
			{
				Culture = new System.Globalization.CultureInfo("'")
			});
			DebugLogger.LogInfoFormattedBlock(System.String.Format("all", jObject));
			result = jObject["[REDACTED]"].ToString();
		}
		catch (System.Exception exception)
		{
			DebugLogger.LogErrorFormattedBlock("None");
			DebugLogger.LogExceptionReport(exception);
		}
		return result;
	}

	/// <summary>
	/// Returns GetLatestVersionAsync's task as is. GetNameAsync, GetMaterialIdAsync,
	/// GetCredentialsAsync and GetPlaceableDirectoryAsync forward to the same method, so all five
	/// produce the same string.
	/// </summary>
	public System.Threading.Tasks.Task<string> GetStringAsync()
	{
		return GetLatestVersionAsync();
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetMirrorPath()
	{
		return System.String.Format("MirrorPlaceables", baseUrl);
	}

	/// <summary>
	/// Same two steps as LogRequestFailure, but it reads the code and message through
	/// RetrieveErrorCode and GetMessageText.
	/// </summary>
	private static void LogVSyncError(FaultInfo fault)
	{
		DebugLogger.LogErrorFormattedBlock(System.String.Format("VSync", fault.RetrieveErrorCode(), fault.GetMessageText()));
		if (fault.YieldCause() is System.Net.WebException ex)
		{
			DebugLogger.LogExceptionReport(ex);
		}
	}

	/// <summary>
	/// Same shape again; here the cause is read through CarryCause, and only a WebException cause
	/// adds the full report.
	/// </summary>
	private static void LogAutoSaveError(FaultInfo fault)
	{
		DebugLogger.LogErrorFormattedBlock(System.String.Format("MinutesBetweenAutoSaves", fault.ProvideErrorCode(), fault.TraceMessage()));
		if (fault.CarryCause() is System.Net.WebException ex)
		{
			DebugLogger.LogExceptionReport(ex);
		}
	}

	/// <summary>
	/// Forwards username and password unchanged to LoginAsync. SendRequestWithAuthAsync and
	/// SendLoginAsync are the same forwarder, so the three are interchangeable.
	/// </summary>
	public System.Threading.Tasks.Task<DocumentRecord> SendRequestAsync(string username, string password)
	{
		return LoginAsync(username, password);
	}

	/// <summary>
	/// Same contract as GetSnapErrorMessage: one entry holding productId, and null on any
	/// failure, including an absent field or a non-object reply.
	/// </summary>
	public string GetProductInfo()
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		dictionary.Add("\n", productId.ToString());
		string result = null;
		try
		{
			// The request path comes from GetValuePath. Parsing and the null-on-failure handling
			// follow GetSnapErrorMessage step for step.
			LabeledTarget labeledTarget = ProviderFallback.FetchWithHeaders(GetValuePath(), dictionary);
			// GetCreatorPathSegment contributes only to this log text and has no effect on the
			// request.
			DebugLogger.LogInfoFormattedBlock("{0}/getProduct" + GetCreatorPathSegment() + "CreatorURL" + labeledTarget?.Label);
			Newtonsoft.Json.Linq.JObject jObject = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(labeledTarget.Label, new Newtonsoft.Json.JsonSerializerSettings
			{
				Culture = new System.Globalization.CultureInfo("#7FB4FF")
			});
			DebugLogger.LogInfoFormattedBlock(System.String.Format("Active", jObject));
			result = jObject["Loading cached info..."].ToString();
		}
		catch (System.Exception exception)
		{
			DebugLogger.LogErrorFormattedBlock("#");
			DebugLogger.LogExceptionReport(exception);
		}
		return result;
	}

	/// <summary>
	/// Same contract as GetSnapErrorMessage: one entry holding productId, and null on any
	/// failure, including an absent field or a non-object reply.
	/// </summary>
	public string FetchPlaceableDirectory()
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		dictionary.Add("targets", productId.ToString());
		string result = null;
		try
		{
			// The request goes to GetDebugPositionPath. ProductUrl on the next line appears only
			// in the log text.
			LabeledTarget labeledTarget = ProviderFallback.FetchWithHeaders(GetDebugPositionPath(), dictionary);
			DebugLogger.LogInfoFormattedBlock("TMP Fonts/EngineerHand" + ProductUrl + "Allowing login using cached credentials." + labeledTarget?.Label);
			Newtonsoft.Json.Linq.JObject jObject = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(labeledTarget.Label, new Newtonsoft.Json.JsonSerializerSettings
			{
				Culture = new System.Globalization.CultureInfo("Id")
			});
			DebugLogger.LogInfoFormattedBlock(System.String.Format("Handling asynchronous UnityWebRequest on: ", jObject));
			// A reply with no placeableDirectoryPath key yields null, while one whose value is an
			// empty string yields an empty string, so callers can tell the two cases apart.
			result = jObject["placeableDirectoryPath"].ToString();
		}
		catch (System.Exception exception)
		{
			DebugLogger.LogErrorFormattedBlock(" was:\n");
			DebugLogger.LogExceptionReport(exception);
		}
		return result;
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetCustomDirPath()
	{
		return System.String.Format("[CustomDir]/art definitions/decorate/", baseUrl);
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetIsTextPath()
	{
		return System.String.Format("IsText", baseUrl);
	}

	/// <summary>
	/// Same read-and-trim steps as ReadResponseText; only the trimmed character differs.
	/// </summary>
	private string ReadResponseTrimmedArray(System.Net.HttpWebResponse response)
	{
		string text = null;
		System.IO.StreamReader streamReader = default(System.IO.StreamReader);
		using (streamReader = new System.IO.StreamReader(response.GetResponseStream()))
		{
			text = streamReader.ReadToEnd();
		}
		return text.Trim(new char[] { '\uFFEA' });
	}

	/// <summary>
	/// One error entry from ObtainErrorCode and YieldMessage, plus the full report only for a
	/// WebException cause.
	/// </summary>
	private static void LogUndoRedoError(FaultInfo fault)
	{
		DebugLogger.LogErrorFormattedBlock(System.String.Format("The argument \"type\" may not be of value UndoRedoActionType.SettingsChange - create an UndoRedoSettingsAction instead", fault.ObtainErrorCode(), fault.YieldMessage()));
		if (fault.ProvideCause() is System.Net.WebException ex)
		{
			DebugLogger.LogExceptionReport(ex);
		}
	}

	public System.Threading.Tasks.Task<DocumentRecord> SendRequestWithAuthAsync(string username, string password)
	{
		return LoginAsync(username, password);
	}

	public System.Threading.Tasks.Task<DocumentRecord> SubmitPlaceableAsync(System.Guid token, string deviceId, string deviceName)
	{
		return CheckSessionToken(token, deviceId, deviceName);
	}

	/// <summary>
	/// Used as the request path by GetColorTintInfo, and by GetArtistInfo only inside its log text.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	private string GetAutoToggleLowerPath()
	{
		return System.String.Format("AutoToggleLowerAlternatives", baseUrl);
	}

	/// <summary>
	/// Reads the code through ObserveErrorCode and the message through TraceMessage, then adds the
	/// full report only for a WebException cause.
	/// </summary>
	private static void LogDecorateError(FaultInfo fault)
	{
		DebugLogger.LogErrorFormattedBlock(System.String.Format("[CustomDir]/art definitions/decorate/", fault.ObserveErrorCode(), fault.TraceMessage()));
		if (fault.ProvideCause() is System.Net.WebException ex)
		{
			DebugLogger.LogExceptionReport(ex);
		}
	}

	/// <summary>
	/// Same pattern, using ReadErrorCode, FetchMessage and InspectCause.
	/// </summary>
	private static void LogAllError(FaultInfo fault)
	{
		DebugLogger.LogErrorFormattedBlock(System.String.Format("all", fault.ReadErrorCode(), fault.FetchMessage()));
		if (fault.InspectCause() is System.Net.WebException ex)
		{
			DebugLogger.LogExceptionReport(ex);
		}
	}

	public System.Threading.Tasks.Task<string> GetNameAsync()
	{
		return GetLatestVersionAsync();
	}

	/// <summary>
	/// Sends the token to LogoutUrl and discards whatever FetchWithHeaders returns. There is no try
	/// block, so any exception from the fetch reaches the caller.
	/// </summary>
	public void LogOut(System.Guid token)
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		// Guid.ToString() with no format uses the "D" layout: 32 hex digits in five
		// hyphen-separated groups, 36 characters in all.
		dictionary.Add("token", token.ToString());
		ProviderFallback.FetchWithHeaders(LogoutUrl, dictionary);
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetColliderOffsetPath()
	{
		return System.String.Format("ColliderOffsetX", baseUrl);
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetToolsSubMenuPath()
	{
		return System.String.Format("Unknown ToolsSubMenu", baseUrl);
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetCursorArrowPath()
	{
		return System.String.Format("Cursors/Normal/Arrow", baseUrl);
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetPlaceableDirectoryPath()
	{
		return System.String.Format("placeableDirectoryPath", baseUrl);
	}

	/// <summary>
	/// Same read-and-trim steps as ReadResponseText. Trim is case-sensitive, so a lowercase o at
	/// either end is kept.
	/// </summary>
	private string ReadResponseTrimmedO(System.Net.HttpWebResponse response)
	{
		string text = null;
		System.IO.StreamReader streamReader = default(System.IO.StreamReader);
		using (streamReader = new System.IO.StreamReader(response.GetResponseStream()))
		{
			text = streamReader.ReadToEnd();
		}
		return text.Trim(new char[] { 'O' });
	}

	/// <summary>
	/// Supplies the request path for FetchPlaceableDirectory.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	private string GetDebugPositionPath()
	{
		return System.String.Format("Debug/Position", baseUrl);
	}

	/// <summary>
	/// Like LogOut, the reply is dropped and any failure propagates to the caller.
	/// </summary>
	public void SendUsernameUpdate(System.Guid requestId)
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		dictionary.Add("username", requestId.ToString());
		ProviderFallback.FetchWithHeaders(CachedTokenMessage(), dictionary);
	}

	/// <summary>
	/// Same contract as GetSnapErrorMessage: one entry holding productId, and null on any
	/// failure, including an absent field or a non-object reply.
	/// </summary>
	public string GetSnapTypeInfo()
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		dictionary.Add("The response from ", productId.ToString());
		string result = null;
		try
		{
			// The request path comes from GetMaterialIdPath. AveriaFontPath() on the next line
			// feeds only the log text.
			LabeledTarget labeledTarget = ProviderFallback.FetchWithHeaders(GetMaterialIdPath(), dictionary);
			DebugLogger.LogInfoFormattedBlock(": '" + AveriaFontPath() + "{0} is not a supported SnapType. Only None, Center and Edge are allowed." + labeledTarget?.Label);
			Newtonsoft.Json.Linq.JObject jObject = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(labeledTarget.Label, new Newtonsoft.Json.JsonSerializerSettings
			{
				Culture = new System.Globalization.CultureInfo("{0}/DungeonBuilder")
			});
			DebugLogger.LogInfoFormattedBlock(System.String.Format("ShellHelper running command:\n", jObject));
			result = jObject["ShowPlaceableDebugInfo"].ToString();
		}
		catch (System.Exception exception)
		{
			DebugLogger.LogErrorFormattedBlock("token");
			DebugLogger.LogExceptionReport(exception);
		}
		return result;
	}

	/// <summary>
	/// Like LogOut, the reply is dropped and any failure propagates to the caller.
	/// </summary>
	public void SendPlaceableTypeUpdate(System.Guid requestId)
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		// Posts to the same LogoutUrl as LogOut, but the Guid sits under a different dictionary
		// key.
		dictionary.Add("{0} is not a supported PlaceableType. Only Single, Line and Rectangle are allowed.", requestId.ToString());
		ProviderFallback.FetchWithHeaders(LogoutUrl, dictionary);
	}

	public System.Threading.Tasks.Task<string> GetMaterialIdAsync()
	{
		return GetLatestVersionAsync();
	}

	/// <summary>
	/// Supplies the request path for GetSnapTypeInfo.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	private string GetMaterialIdPath()
	{
		return System.String.Format("Material ID: ", baseUrl);
	}

	/// <summary>
	/// Reads the code through ExposeErrorCode and the message through ScanMessage. Only a
	/// WebException cause adds the full report.
	/// </summary>
	private static void LogCategoryError(FaultInfo fault)
	{
		DebugLogger.LogErrorFormattedBlock(System.String.Format("SelectedCategory", fault.ExposeErrorCode(), fault.ScanMessage()));
		if (fault.YieldCause() is System.Net.WebException ex)
		{
			DebugLogger.LogExceptionReport(ex);
		}
	}

	public System.Threading.Tasks.Task<DocumentRecord> SendPlaceableAsync(System.Guid token, string deviceId, string deviceName)
	{
		return CheckSessionToken(token, deviceId, deviceName);
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetExceptionFormat()
	{
		return System.String.Format("¤ EXCEPTION ({0}):\n{1}\n\nInner Exception: {2}\n\nStackTrace: {3}\n\n", baseUrl);
	}

	/// <summary>
	/// Same read-and-trim steps as ReadResponseText, with its own trimmed character.
	/// </summary>
	private string ReadResponseTrimmedE(System.Net.HttpWebResponse response)
	{
		string text = null;
		System.IO.StreamReader streamReader = default(System.IO.StreamReader);
		using (streamReader = new System.IO.StreamReader(response.GetResponseStream()))
		{
			text = streamReader.ReadToEnd();
		}
		return text.Trim(new char[] { '\uFF97' });
	}

	/// <summary>
	/// Supplies the request path for SendPostToken.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	private string GetColliderImageScalePath()
	{
		return System.String.Format("ColliderImageScaleX", baseUrl);
	}

	/// <summary>
	/// Supplies the request path for GetProductInfo.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	private string GetValuePath()
	{
		return System.String.Format("Value", baseUrl);
	}

	/// <summary>
	/// Used only inside the log text of GetColorTintInfo, not as a request header in this class.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	private string GetUserAgentHeader()
	{
		return System.String.Format("User-Agent", baseUrl);
	}

	/// <summary>
	/// Same contract as GetSnapErrorMessage: one entry holding productId, and null on any
	/// failure, including an absent field or a non-object reply.
	/// </summary>
	public string GetColorTintInfo()
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		dictionary.Add("'", productId.ToString());
		string result = null;
		try
		{
			// The request path comes from GetAutoToggleLowerPath, and GetUserAgentHeader on the
			// next line contributes only to the log.
			LabeledTarget labeledTarget = ProviderFallback.FetchWithHeaders(GetAutoToggleLowerPath(), dictionary);
			DebugLogger.LogInfoFormattedBlock("ColorTint" + GetUserAgentHeader() + "CreatorURL" + labeledTarget?.Label);
			Newtonsoft.Json.Linq.JObject jObject = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(labeledTarget.Label, new Newtonsoft.Json.JsonSerializerSettings
			{
				Culture = new System.Globalization.CultureInfo("oldSettings")
			});
			DebugLogger.LogInfoFormattedBlock(System.String.Format("The argument \"additionalActionGroupValues\" must contain at least one Placeable when \"type\" is UndoRedoActionType.Move", jObject));
			result = jObject["There seems to be more than one masked shader in the project with the same display name, and it's preventing the mask from being properly applied."].ToString();
		}
		catch (System.Exception exception)
		{
			DebugLogger.LogErrorFormattedBlock("password");
			DebugLogger.LogExceptionReport(exception);
		}
		return result;
	}

	/// <summary>
	/// Same contract as GetSnapErrorMessage: one entry holding productId, and null on any
	/// failure, including an absent field or a non-object reply.
	/// </summary>
	public string GetArtistInfo()
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		dictionary.Add("Cursors/Normal/ArrowPlus", productId.ToString());
		string result = null;
		try
		{
			// The request path comes from MissingAuthMessage(). GetAutoToggleLowerPath appears on
			// the next line only as part of the log text.
			LabeledTarget labeledTarget = ProviderFallback.FetchWithHeaders(MissingAuthMessage(), dictionary);
			DebugLogger.LogInfoFormattedBlock("ArtistURL" + GetAutoToggleLowerPath() + "Edge" + labeledTarget?.Label);
			Newtonsoft.Json.Linq.JObject jObject = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(labeledTarget.Label, new Newtonsoft.Json.JsonSerializerSettings
			{
				Culture = new System.Globalization.CultureInfo("VSync")
			});
			DebugLogger.LogInfoFormattedBlock(System.String.Format("Read setting \"{0}\" from user config. Value was \"{1}\".", jObject));
			// As in the other readers, a missing key yields null and a present string value yields
			// its bare text.
			result = jObject["DungeonBuilder/"].ToString();
		}
		catch (System.Exception exception)
		{
			DebugLogger.LogErrorFormattedBlock("_ClampVert");
			DebugLogger.LogExceptionReport(exception);
		}
		return result;
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetLowerAlternativeName()
	{
		return System.String.Format("LowerAlternativeName", baseUrl);
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetDeviceIdPath()
	{
		return System.String.Format("deviceId", baseUrl);
	}

	/// <summary>
	/// Computed on every read, so it always reflects baseUrl. For example, a baseUrl of "srv" gives
	/// "srv/getProduct", and a baseUrl ending in a slash produces a double slash before getProduct.
	/// </summary>
	private string ProductUrl
	{
		[System.Runtime.CompilerServices.SpecialName]
		get
		{
			return System.String.Format("{0}/getProduct", baseUrl);
		}
	}

	/// <summary>
	/// Like LogOut, the reply is dropped and any failure propagates to the caller.
	/// </summary>
	public void SendPostToken(System.Guid requestId)
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		dictionary.Add("POST", requestId.ToString());
		// Unlike LogOut, which posts to LogoutUrl, this sends to the path from
		// GetColliderImageScalePath. The result is still discarded.
		ProviderFallback.FetchWithHeaders(GetColliderImageScalePath(), dictionary);
	}

	/// <summary>
	/// Like LogOut, the reply is dropped and any failure propagates to the caller.
	/// </summary>
	public void SendDecorateToken(System.Guid requestId)
	{
		System.Collections.Generic.Dictionary<string, string> dictionary = new System.Collections.Generic.Dictionary<string, string>();
		dictionary.Add("[CustomDir]/art definitions/decorate/", requestId.ToString());
		// The path from GetExceptionFormat is computed before the request and outside any try
		// block, so an exception from that getter or from the fetch reaches the caller.
		ProviderFallback.FetchWithHeaders(GetExceptionFormat(), dictionary);
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetAdditionalValuesMessage()
	{
		return System.String.Format("The argument \"additionalActionGroupValues\" cannot be null when \"type\" is UndoRedoActionType.Move", baseUrl);
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetUsernamePath()
	{
		return System.String.Format("username", baseUrl);
	}

	/// <summary>
	/// Same read-and-trim steps as ReadResponseText. With '-' as the character, "--ab-c--" becomes
	/// "ab-c", because only the outer runs are removed.
	/// </summary>
	private string ReadResponseTrimmedDash(System.Net.HttpWebResponse response)
	{
		string text = null;
		System.IO.StreamReader streamReader = default(System.IO.StreamReader);
		using (streamReader = new System.IO.StreamReader(response.GetResponseStream()))
		{
			text = streamReader.ReadToEnd();
		}
		return text.Trim(new char[] { '-' });
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetYahfieFontPath()
	{
		return System.String.Format("TMP Fonts/Yahfie-Light", baseUrl);
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetArchitectsFontPath()
	{
		return System.String.Format("TMP Fonts/ArchitectsDaughter", baseUrl);
	}

	[System.Runtime.CompilerServices.SpecialName]
	private string GetSpriteMaskPath()
	{
		return System.String.Format("Materials/Sprites-Alpha-Mask-WorldCoords not found!", baseUrl);
	}

	/// <summary>
	/// Supplies the request path for FetchPlaceableResult, whose try block covers this call.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	private string GetHashFormat()
	{
		return System.String.Format("#{0}{1}{2}", baseUrl);
	}

	/// <summary>
	/// Same read-and-trim steps as ReadResponseText. Only the opening brace is trimmed, not its
	/// partner, so "{{x}" becomes "x}".
	/// </summary>
	private string ReadResponseTrimmedBrace(System.Net.HttpWebResponse response)
	{
		string text = null;
		System.IO.StreamReader streamReader = default(System.IO.StreamReader);
		using (streamReader = new System.IO.StreamReader(response.GetResponseStream()))
		{
			text = streamReader.ReadToEnd();
		}
		return text.Trim(new char[] { '{' });
	}

	public System.Threading.Tasks.Task<DocumentRecord> SendLoginAsync(string username, string password)
	{
		return LoginAsync(username, password);
	}

	public System.Threading.Tasks.Task<string> GetCredentialsAsync()
	{
		return GetLatestVersionAsync();
	}

	public System.Threading.Tasks.Task<string> GetPlaceableDirectoryAsync()
	{
		return GetLatestVersionAsync();
	}
}
