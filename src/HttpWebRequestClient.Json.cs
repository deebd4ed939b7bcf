/*
 * Sends form-like field dictionaries as JSON POST bodies, or issues plain GETs, through
 * HttpWebRequest and wraps the whole response text in a LabeledTarget's Label. Every public call
 * catches any exception and returns ToErrorResponse or ToFailedResponse instead of throwing. The
 * JSON senders share BuildJsonPostRequest, which serializes the body and sets the headers. The
 * static constructor enables TLS 1.0–1.2 and installs a certificate callback on
 * ServicePointManager. ParseWebErrorParen reads text from the first '(' in an error message:
 * "(404) Not Found" gives 404 and "Not Found". If parsing fails, it logs, keeps status 400 and
 * falls back to the raw message.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
public partial class HttpWebRequestClient:ApiClientBase{
/// <summary>
/// The body comes back through the out parameter because callers must write it to the request
/// stream themselves. The version has spaces trimmed and dots replaced, so "1.2.3" gives the
/// User-Agent "DungeonBuilder/1_2_3".
/// </summary>
private HttpWebRequest BuildJsonPostRequest(string url,Dictionary<string,string>fields    ,out byte[]body)
{var request = (HttpWebRequest)WebRequest.Create(url);body=SerializeToJsonBytes(fields);request.UserAgent="DungeonBuilder/"+MapSettingsController.AppVersion.Trim(' ').Replace('.','_');
// ContentLength is set from the serialized bytes, so callers must write exactly body.Length bytes
// before requesting the response.
request.Method="POST";request.ContentType="application/json";request.ContentLength=body.LongLength;return request;}
/// <summary>
/// Writes the body and disposes the request stream before GetResponse, then reads the entire
/// response into Label.
/// </summary>
public LabeledTarget SendJsonPost(string url,Dictionary<string,string>fields)
{try{byte[]body;var request=BuildJsonPostRequest(url,fields,out body)    ;using(var stream=request.GetRequestStream())stream.Write(body,0    ,body.Length);var responseFromServer=new StreamReader((request.GetResponse()as HttpWebResponse).GetResponseStream()    ).ReadToEnd();var resp=new LabeledTarget();resp.Label = responseFromServer;return resp;}catch(Exception error){return ToErrorResponse(error);}}
/// <summary>
/// Example: {a:"x", b:"y"} gives "{ "a": "x", "b": "y" }" in UTF-8; an empty dictionary gives "{  }".
/// </summary>
private byte[ ]SerializeToJsonBytes(Dictionary<string,string>fields    )
{var entries=new List<string>();foreach(var field in fields)entries.Add(Newtonsoft.Json.JsonConvert.ToString(field.Key)+": "+Newtonsoft.Json.JsonConvert.ToString(field.Value)    );var postData="{ "+String
.Join(", ",entries)+" }";return Encoding.UTF8.GetBytes(postData);}public async Task<LabeledTarget>SendPostAsync(string url,Dictionary<string,string>fields    )
{try {byte[]body;var request=BuildJsonPostRequest(url,fields,out body)    ;using(var stream=await request.GetRequestStreamAsync(    )    )await stream.WriteAsync(body,0,body.Length);var
 responseFromServer=new StreamReader((await request.GetResponseAsync()as HttpWebResponse).GetResponseStream()).ReadToEnd();var resp=new LabeledTarget();resp.Label = responseFromServer;return resp;    }catch(Exception error){return ToErrorResponse(error);}}private FaultInfo ParseWebErrorParen
(WebException webError){var fault=default(FaultInfo);int statusCode=400;string message=null;string statusText=null;try{ statusText=webError.Message.Substring(webError.Message.
IndexOf('('));statusCode=int.Parse(statusText.Substring(1,3));message=statusText.Substring(statusText.IndexOf(' ')+1).Trim('\r');}catch(Exception parseError){DebugLogger.LogExceptionReport(parseError
);message=message??statusText??webError.Message;}finally{fault=new FaultInfo(message,webError,statusCode);}return fault;}static HttpWebRequestClient()
{ServicePointManager.SecurityProtocol=SecurityProtocolType.Tls|SecurityProtocolType.Tls11|SecurityProtocolType.Tls12;
// ServicePointManager settings are process-wide, so this protocol list and callback affect every
// HttpWebRequest in the app, not just this class.
ServicePointManager.ServerCertificateValidationCallback=ValidateCertChainOnline;}
/// <summary>
/// Same flow as SendJsonPost, but the request and body come from CreateBatchRequest and failures
/// map through ToFailedResponse.
/// </summary>
public LabeledTarget SendPlaceableSync(string url,Dictionary<string,string>fields)
{try{byte[]body;var request=CreateBatchRequest(url,fields,out body)    ;using(var stream=request.GetRequestStream())stream.Write(body,0    ,body.Length)
;var responseFromServer=new StreamReader((request.GetResponse()as HttpWebResponse).GetResponseStream()).ReadToEnd();var resp=new LabeledTarget();resp.Label = responseFromServer
;return resp;}catch(Exception error){return ToFailedResponse(error)    ;}}public LabeledTarget SendJsonRaw(string url,Dictionary<string,string>fields    )
{try{byte[]body;var request=BuildJsonPostRequest(url,fields,out body);using(var stream=request.GetRequestStream())stream.Write(body,0
,body.Length)    ;var responseFromServer=new StreamReader((request.GetResponse()as HttpWebResponse).GetResponseStream()).ReadToEnd();var resp=new LabeledTarget(    
)    {Label=responseFromServer};return resp;    }catch(Exception error){return ToFailedResponse(error);}}
/// <summary>
/// No method is set, so this is a GET. Only the response is awaited, and the body is read with a
/// synchronous ReadToEnd.
/// </summary>
public async Task<LabeledTarget>GetStringAsync(string url)
{try{var responseFromServer=new StreamReader((await((HttpWebRequest)WebRequest.Create(url)).    GetResponseAsync()).GetResponseStream()).ReadToEnd(    );var resp=new LabeledTarget();
// Blocking GET that returns the full response text.
resp.Label = responseFromServer;return resp;}catch(Exception error){return ToFailedResponse(error);}}public LabeledTarget FetchSync(string url)
{try{var senRes=new StreamReader((HttpWebRequest.Create(url)as HttpWebRequest).GetResponse().GetResponseStream()).ReadToEnd()    ;var resp=new LabeledTarget(    )    ;
// Does the same as FetchSync: a blocking GET with the response text in Label and exceptions mapped
// through ToFailedResponse.
resp.Label = senRes;return resp;}catch(Exception error){return ToFailedResponse(error);}}public LabeledTarget LoadSync(string url)
{try{var senRes=new StreamReader((HttpWebRequest.Create(url)as HttpWebRequest).GetResponse().GetResponseStream()).ReadToEnd();var resp=new LabeledTarget()    ;
resp.Label = senRes;return resp;}catch(Exception error){return ToFailedResponse(error);}}}
