/*
 * Sends requests through Unity's WWW class and reports each outcome as a LabeledTarget, with the
 * response text in Label on success or a parsed FaultInfo in Fault on failure. Each synchronous
 * loader logs the URL and builds a WWW from a body helper and a header helper. It then blocks its
 * thread in a sleep loop until isDone is set, and each loader uses its own sleep interval. Several
 * async entry points push those blocking loaders onto thread-pool threads with Task.Run, sometimes
 * after awaiting hops that only forward their arguments. The fault parsers split an error line at
 * separator characters into an integer code and a trimmed message, and each parser has its own
 * fallback code.
 */
using System.Collections;
using System.Collections.Generic;

using System;
using System.IO;

using UnityEngine;
using UnityEngine.Networking;
using System.Threading.Tasks;

public partial class WebDataLoader : ApiClientBase {
    public LabeledTarget FetchSync(string url, Dictionary<string, string> parameters) {
        return RequestTextSync(url, parameters); }
    /// <summary>
    /// Yields null, not an empty body, when formFields is null, through the null-conditional on
    /// form. Otherwise every pair is added as a text field and the encoded bytes of the WWWForm are
    /// returned; LoadCacheSync sends this body.
    /// </summary>
    private static byte[] BuildFormData(Dictionary<string, string> formFields) {
        WWWForm form = null; if (formFields != null) { form = new WWWForm();
 foreach(KeyValuePair<string, string> field in formFields) { form.AddField(field.Key, field.Value); } } return form?.data; }
    /// <summary>
    /// Builds a fresh one-entry table on each call, whose value is a fixed prefix followed by the
    /// edited AppVersion. Trim('t') strips that letter only at the ends, so a version of t1.2t
    /// becomes 1.2 and the value becomes PlacementSizeY1.2.
    /// </summary>
    private static Hashtable BuildSizeHeaders() { Hashtable headers = new Hashtable(); string version = MapSettingsController.AppVersion.Trim('t').Replace((char)0xFE, (char)34); headers.Add("[LINEBREAK]", $"PlacementSizeY{version}");return headers; }
  /// <summary>
  /// FetchAsync posts no form fields and passes through two async hops before Task.Run moves the
  /// blocking PostFormDataSync poll onto a thread-pool thread. ParseRecord starts code at -78. If
  /// the separator is found but the prefix is not a number, int.TryParse overwrites code with 0. If
  /// the separator is missing, IndexOf returns -1, Substring throws before TryParse runs, and -78
  /// is kept.
  /// </summary>
  public override async Task<LabeledTarget> FetchAsync(string url) { return  await SendFormAsync(url, null); } private async Task<LabeledTarget> SendFormAsync(string url, Dictionary<string, string> formFields) { return await PostFormDataAsync(url, formFields); } private async Task<LabeledTarget> PostFormDataAsync(string url, Dictionary<string, string> formFields) { return await Task.Run((() => PostFormDataSync(url, formFields))); } private static byte[] EncodeFormPayload(Dictionary<string, string> formFields) { WWWForm form = null; if (formFields != null) { form = new WWWForm(); foreach(KeyValuePair<string, string> field in formFields) { form.AddField(field.Key, field.Value); } } return form?.data; } private FaultInfo ParseRecord(string text) { int code = -78; string message = null; try { int.TryParse(text.Substring(0, text.IndexOf((char)0xE5)), out code);
            // Any exception thrown here is caught below. Message then takes the first non-null of
            // message and the raw text, so a non-null input always leaves some text in the
            // FaultInfo.
            message = text.Substring(text.IndexOf((char)0x92) + 1).Trim((char)0xE9);  }
        catch(Exception ex) { DebugLogger.LogExceptionReport(ex); message = message ?? text; } return new FaultInfo(message, null, code); }
 private LabeledTarget ExecuteSyncRequest(string url, Dictionary<string, string> formFields) {
  // Builds the request from ToFormPayload's body and BuildTokenHeaders' table, then checks isDone
  // and sleeps 8 ms between checks. The loop has no exit other than completion, so this call holds
  // its thread for as long as the request takes.
  DebugLogger.LogInfoFormattedBlock("SelectedCategory" + url); WWW request = new WWW(url, ToFormPayload(formFields), BuildTokenHeaders()); while (!request.isDone) { System.Threading.Thread.Sleep(8); }
  // A null or empty error counts as success: the full response text becomes Label and Fault is
  // left unset.
  if (string.IsNullOrEmpty(request.error)) { LabeledTarget result = new LabeledTarget(); result.Label = request.text;  return result; }
 // On failure, the error string is parsed into the fault instead of the response body, and no
 // label is set.
 DebugLogger.LogErrorFormattedBlock("Handling asynchronous UnityWebRequest on: " + request.error); LabeledTarget failure = new LabeledTarget(); failure.Fault = ParseErrorLine(request.error); return failure; }
  /// <summary>
  /// Awaits UploadFormAsync, which awaits SendPayloadAsync, which awaits PostFormAsync. The hops
  /// only forward url and parameters, so the result is whatever PostFormAsync returns.
  /// </summary>
  public async Task<LabeledTarget> FetchFormAsync(string url, Dictionary<string, string> parameters) {
   return await UploadFormAsync(url, parameters);
  } private async Task<LabeledTarget> UploadFormAsync(string url, Dictionary<string, string> formFields) {
   return await SendPayloadAsync(url, formFields);
  } private async Task<LabeledTarget> SendPayloadAsync(string url, Dictionary<string, string> formFields) { return await PostFormAsync(url, formFields);
  } private LabeledTarget RunSyncFormRequest(string url, Dictionary<string, string> formFields) {
// Pairs EncodeFormFields with BuildDebugHeaders and polls every 28 ms; FetchBytesAsync reaches it
// on a pool thread with no form fields.
DebugLogger.LogInfoFormattedBlock("ColliderImageScale" + url); WWW request = new WWW(url, EncodeFormFields(formFields), BuildDebugHeaders());
  while (!request.isDone) { System.Threading.Thread.Sleep(28); }
 if (string.IsNullOrEmpty(request.error)) { LabeledTarget result = new LabeledTarget(); result.Label = request.text; return result; }
  DebugLogger.LogErrorFormattedBlock("ArtistURL" + request.error); LabeledTarget failure = new LabeledTarget(); failure.Fault = ParseErrorLine(request.error); return failure; }
    private static byte[] EncodeFormBody(Dictionary<string, string> formFields) { WWWForm form = null; if (formFields != null) { form = new WWWForm(); foreach(KeyValuePair<string, string> field in formFields) { form.AddField(field.Key, field.Value); } } return form?.data; }

 private static byte[] ToFormPayload(Dictionary<string, string> formFields) { WWWForm form = null; if (formFields != null) { form = new WWWForm(); foreach(KeyValuePair<string, string> field in formFields) { form.AddField(field.Key, field.Value); } } return form?.data; }
 /// <summary>
 /// DownloadAsync sends no form fields and reaches PostFormAsync through SendPayloadAsync, which
 /// builds the request on the calling thread.
 /// </summary>
 public async Task<LabeledTarget> DownloadAsync(string url) { return  await SendPayloadAsync(url, null); } private LabeledTarget RunSyncPostRequest(string url, Dictionary<string, string> formFields) {
  // PostBodyAsync reaches this through RunSyncPostRequestAsync, so this blocking poll runs on a
  // pool thread, checking isDone every 31 ms.
  DebugLogger.LogInfoFormattedBlock("_ClampHoriz" + url); WWW request = new WWW(url, BuildFormBytes(formFields), BuildUserAgentHeaders());
  while (!request.isDone) { System.Threading.Thread.Sleep(31); }
  if (string.IsNullOrEmpty(request.error)) { LabeledTarget result = new LabeledTarget(); result.Label = request.text; return result; }
  DebugLogger.LogErrorFormattedBlock("_Enabled" + request.error); return new LabeledTarget { Fault = ParseErrorLine(request.error) }; }
    /// <summary>
    /// Starts code at 76. A prefix before the code separator that parses replaces it, and a
    /// non-numeric prefix sets it to 0. A missing separator makes Substring throw, so 76 stays and
    /// the catch uses the raw text as the message.
    /// </summary>
    private static byte[] EncodeFormFields(Dictionary<string, string> formFields) { WWWForm form = null; if (formFields != null) { form = new WWWForm(); foreach(KeyValuePair<string, string> field in formFields) { form.AddField(field.Key, field.Value); } } return form?.data; } private FaultInfo ParseResponseLine(string text) { int code = 76; string message = null; try { int.TryParse(text.Substring(0, text.IndexOf((char)14)), out code);
            // The message start is searched independently of the code separator. If that character
            // is absent, IndexOf gives -1, the +1 makes 0, and the whole text, trimmed at both
            // ends, becomes the message.
            message = text.Substring(text.IndexOf((char)72) + 1).Trim((char)0xFFF8);  }
        catch(Exception ex) { DebugLogger.LogExceptionReport(ex); message = message ?? text; } return new FaultInfo(message, null, code); }
   /// <summary>
   /// Moves the blocking RunSyncPostRequest onto a pool thread, so awaiting it does not hold the
   /// caller during polling.
   /// </summary>
   private async Task<LabeledTarget> RunSyncPostRequestAsync(string url, Dictionary<string, string> formFields) { return await Task.Run((() => RunSyncPostRequest(url, formFields)));
  }
 private static byte[] PackFormFields(Dictionary<string, string> formFields) { WWWForm form = null; if (formFields != null) { form = new WWWForm(); foreach(KeyValuePair<string, string> field in formFields) { form.AddField(field.Key, field.Value); } } return form?.data; }
  /// <summary>
  /// Trims the given character from both ends of AppVersion and then turns every hyphen into R. So
  /// 1.2-beta becomes 1.2Rbeta and the single header value becomes Debug1.2Rbeta;
  /// RunSyncFormRequest sends this table.
  /// </summary>
  private static Hashtable BuildDebugHeaders() { Hashtable headers = new Hashtable(); string version = MapSettingsController.AppVersion.Trim((char)0xFFF1).Replace('-', 'R'); headers.Add("There was an error reading the following definition file: {0}\nException: {1}", $"Debug{version}");return headers; }
  /// <summary>
  /// Follows the same forwarding chain as FetchFormAsync into PostFormAsync.
  /// </summary>
  public async Task<LabeledTarget> SubmitFormAsync(string url, Dictionary<string, string> parameters) {
   return await UploadFormAsync(url, parameters);
  } private static Hashtable BuildTokenHeaders() { Hashtable headers = new Hashtable(); string version = MapSettingsController.AppVersion.Trim('"').Replace((char)41, (char)0x84); headers.Add("", $"{{0}}/ValidateSecurityToken{version}");return headers; }
 private static byte[] SerializeFormFields(Dictionary<string, string> formFields) { WWWForm form = null; if (formFields != null) { form = new WWWForm(); foreach(KeyValuePair<string, string> field in formFields) { form.AddField(field.Key, field.Value); } } return form?.data; }
 public LabeledTarget LoadSync(string url, Dictionary<string, string> parameters) {
 // The code is parsed from the text before the separator. The default of 89 survives only when
 // Substring throws.
 return ExecuteSyncRequest(url, parameters); } private FaultInfo ParseSettingsLine(string text) { int code = 89; string message = null; try { int.TryParse(text.Substring(0, text.IndexOf((char)0x32)), out code);
            message = text.Substring(text.IndexOf((char)0xA9) + 1).Trim((char)197);  }
        catch(Exception ex) { DebugLogger.LogExceptionReport(ex); message = message ?? text; } return new FaultInfo(message, null, code); }
 /// <summary>
 /// Each call builds a new table, so no header state is shared between requests; PostFormDataSync
 /// sends it.
 /// </summary>
 private static Hashtable BuildSaveHeaders() { Hashtable headers = new Hashtable(); string version = MapSettingsController.AppVersion.Trim((char)151).Replace((char)0x8F, 'l'); headers.Add("There was an error while testing the Custom Save Path ({0}):\n{1}", $"usernameOrEmail{version}");return headers; }
 public LabeledTarget ReadCachedFile(string url) {
 return RequestTextSync(url, null); } private LabeledTarget LoadFontSync(string url, Dictionary<string, string> formFields) {
  DebugLogger.LogInfoFormattedBlock("TMP Fonts/Yahfie-Normal" + url); WWW request = new WWW(url, EncodeFormFields(formFields), BuildUserAgentHeaders());
  while (!request.isDone) { System.Threading.Thread.Sleep(43); }
 if (string.IsNullOrEmpty(request.error)) { LabeledTarget result = new LabeledTarget(); result.Label = request.text; return result; }
  DebugLogger.LogErrorFormattedBlock("Cursors/Mac/LinkHand" + request.error); LabeledTarget failure = new LabeledTarget(); failure.Fault = ParseErrorLine(request.error); return failure; }
 public LabeledTarget LoadCursorFile(string url) {
 return RequestTextSync(url, null); } private static Hashtable BuildActiveHeaders() { Hashtable headers = new Hashtable(); string version = MapSettingsController.AppVersion.Trim((char)0xFFE4).Replace((char)0x4C, (char)15); headers.Add("x4", $"Active{version}");return headers; }
 public LabeledTarget LoadDecorateFile(string url) {
 // LoadDecorateFile blocks its caller inside PostFormSync, while FetchTextAsync runs LoadFontSync
 // with no form fields on a pool thread.
 return PostFormSync(url, null); } public async Task<LabeledTarget> FetchTextAsync(string url) { return  await Task.Run((() => LoadFontSync(url, null))); }
 public async Task<LabeledTarget> FetchBytesAsync(string url) { return  await Task.Run((() => RunSyncFormRequest(url, null)));
  } private static byte[] ConvertFormFields(Dictionary<string, string> formFields) {
        WWWForm form = null; if (formFields != null) { form = new WWWForm(); foreach(KeyValuePair<string, string> field in formFields) { form.AddField(field.Key, field.Value); } } return form?.data; }
 /// <summary>
 /// Runs the same loader as LoadXmlFile, but on a pool thread. LoadXmlFile instead polls on the
 /// caller's own thread.
 /// </summary>
 public async Task<LabeledTarget> FetchStreamAsync(string url) {
   return await Task.Run((() => LoadXmlSync(url, null)));
  } private LabeledTarget PostFormSync(string url, Dictionary<string, string> formFields) {
  // Polls every 87 ms. When LoadDecorateFile calls it with no form fields, the body comes from
  // BuildFormPayload given null.
  DebugLogger.LogInfoFormattedBlock("[CustomDir]/art definitions/decorate/" + url); WWW request = new WWW(url, BuildFormPayload(formFields), BuildProductTable());
  while (!request.isDone) { System.Threading.Thread.Sleep(87); }
  if (string.IsNullOrEmpty(request.error)) { LabeledTarget result = new LabeledTarget(); result.Label = request.text; return result; }
  DebugLogger.LogErrorFormattedBlock("Couldn't find a cache file. It should be located here: " + request.error); return new LabeledTarget { Fault = ParseErrorLine(request.error) }; }
 /// <summary>
 /// Code starts at 126. A null text throws at IndexOf, which the catch absorbs, so the result then
 /// has a null message and code 126.
 /// </summary>
 private FaultInfo ParseCacheLine(string text) { int code = 126; string message = null; try { int.TryParse(text.Substring(0, text.IndexOf((char)0xE0)), out code);
            message = text.Substring(text.IndexOf((char)0xFE) + 1).Trim((char)163);  }
        catch(Exception ex) { DebugLogger.LogExceptionReport(ex); message = message ?? text; } return new FaultInfo(message, null, code); }
 /// <summary>
 /// Runs LoadXmlSync with no form fields on the caller's thread, so the caller waits through the
 /// whole 45 ms poll loop.
 /// </summary>
 public LabeledTarget LoadXmlFile(string url) {
 return LoadXmlSync(url, null); }
 private LabeledTarget LoadXmlSync(string url, Dictionary<string, string> formFields) {
  DebugLogger.LogInfoFormattedBlock(".xml" + url); WWW request = new WWW(url, EncodeFormFields(formFields), BuildUserAgentHeaders());
  while (!request.isDone) { System.Threading.Thread.Sleep(45); }
 if (string.IsNullOrEmpty(request.error)) { LabeledTarget result = new LabeledTarget(); result.Label = request.text; return result; }
  // Unlike the neighbouring loaders, failure text goes to ParseResponse rather than
  // ParseErrorLine.
  DebugLogger.LogErrorFormattedBlock("Line" + request.error); LabeledTarget failure = new LabeledTarget(); failure.Fault = ParseResponse(request.error); return failure; }
  private LabeledTarget LoadCacheSync(string url, Dictionary<string, string> formFields) {
// Pairs BuildFormData with BuildProductTable and polls every 82 ms; a null formFields gives a null
// body.
DebugLogger.LogInfoFormattedBlock("The local cache appears to be empty, so the information has been lost." + url); WWW request = new WWW(url, BuildFormData(formFields), BuildProductTable());
  while (!request.isDone) { System.Threading.Thread.Sleep(82); }
  // Success fills only Label, through the object initializer. Failure fills only Fault, so
  // callers can tell which outcome occurred.
  if (string.IsNullOrEmpty(request.error)) { return new LabeledTarget { Label = request.text }; }
  DebugLogger.LogErrorFormattedBlock("ImageScaleX" + request.error); LabeledTarget failure = new LabeledTarget(); failure.Fault = ParseErrorLine(request.error); return failure; }
  private LabeledTarget PostFormDataSync(string url, Dictionary<string, string> formFields) {
// End of the FetchAsync chain: PostFormDataAsync runs this on a pool thread, and it polls every
// 123 ms with BuildSaveHeaders' table.
DebugLogger.LogInfoFormattedBlock("Type" + url); WWW request = new WWW(url, PackFormFields(formFields), BuildSaveHeaders());
  while (!request.isDone) { System.Threading.Thread.Sleep(123); }
  if (string.IsNullOrEmpty(request.error)) { LabeledTarget result = new LabeledTarget(); result.Label = request.text; return result; }
  // Failure text goes to ParseSettingsLine, so an error string lacking its code separator yields
  // code 89 and the raw text as the message.
  DebugLogger.LogErrorFormattedBlock("newSettings" + request.error); return new LabeledTarget { Fault = ParseSettingsLine(request.error) };
 } private async Task<LabeledTarget> SendFormDataAsync(string url, Dictionary<string, string> formFields) {
   // Starts LoadPasswordSync on a pool thread; PostQueryAsync wraps this call in one more
   // Task.Run.
   return await Task.Run((() => LoadPasswordSync(url, formFields)));
  }
 public async Task<LabeledTarget> PostQueryAsync(string url, Dictionary<string, string> parameters) {
   // The outer Task.Run thread only starts SendFormDataAsync and hands its task back. The
   // blocking LoadPasswordSync poll runs on a second pool thread started inside it.
   return await Task.Run((() => SendFormDataAsync(url, parameters)));
  }
 public async Task<LabeledTarget> PostBodyAsync(string url, Dictionary<string, string> parameters) {
   // Nests the same way as PostQueryAsync. Task.Run unwraps the task returned by
   // RunSyncPostRequestAsync, whose own Task.Run performs the blocking poll.
   return await Task.Run((() => RunSyncPostRequestAsync(url, parameters)));
  }
 private LabeledTarget LoadPasswordSync(string url, Dictionary<string, string> formFields) {
  DebugLogger.LogInfoFormattedBlock("{0}{1}" + url); WWW request = new WWW(url, CollectFormData(formFields), BuildUserAgentHeaders());
  // Checks isDone, then sleeps 33 ms. A reply that completes 100 ms after the start is first seen
  // on the fourth wake-up, about 132 ms in.
  while (!request.isDone) { System.Threading.Thread.Sleep(33); }
  if (string.IsNullOrEmpty(request.error)) { LabeledTarget result = new LabeledTarget(); result.Label = request.text; return result; }
  DebugLogger.LogErrorFormattedBlock("password" + request.error); LabeledTarget failure = new LabeledTarget(); failure.Fault = ParseErrorLine(request.error); return failure;
 } }
