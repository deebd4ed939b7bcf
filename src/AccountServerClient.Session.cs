/*
 * Checks a session token with the account server by passing the token, device id and device name
 * to ProviderFallback.FetchWithHeadersAsync, then maps the reply to a DocumentRecord holding a
 * LoginResult. A reply without a fault is read as JSON: if its error value is not null the result
 * is Retry, with the payload as Label; otherwise it is Pending. A failed request is logged and its
 * error code decides the result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class AccountServerClient : IApiClient {

	public async Task<DocumentRecord> CheckSessionToken(Guid token, string deviceId, string deviceName)
	{
		DebugLogger.LogInfoFormattedBlock(string.Format("Ready to check session in. DeviceId is {0} - DeviceName is: {1}", deviceId, deviceName));
		LabeledTarget labeledTarget = await ProviderFallback.FetchWithHeadersAsync(TokenValidationUrl, new Dictionary<string, string>
		{
			{ "token", token.ToString() },
			{ "deviceId", deviceId },
			{ "deviceName", deviceName }
		});
		// With no fault, Label holds the reply body; otherwise Fault carries the failed request's
		// fault.
		if (labeledTarget.HasNoFault)
		{
			// The en-GB culture governs how culture-sensitive values in the reply are read.
			JObject jObject = (JObject)JsonConvert.DeserializeObject(labeledTarget.Label, new JsonSerializerSettings
			{
				Culture = new CultureInfo("en-GB")
			});
			string error = ((jObject != null) ? jObject["error"].ToString() : null);
			string payload = ((jObject != null) ? jObject["payload"].ToString() : null);
			if (error != null)
			{
				DocumentRecord documentRecord = new DocumentRecord(LoginResult.Retry);
				documentRecord.Label = payload;
				return documentRecord;
			}
			return new DocumentRecord(LoginResult.Pending);
		}
		FaultInfo fault = labeledTarget.Fault;
		AccountServerClient.LogError(fault);
		// Any error code other than 404, 400 or 408 leaves this default in place.
		LoginResult outcome = LoginResult.Active;
		switch (fault.ErrorCode)
		{
		case 404:
			outcome = LoginResult.Expired;
			break;
		case 400:
			outcome = LoginResult.Invalid;
			break;
		case 408:
			outcome = LoginResult.Cancelled;
			break;
		}
		return new DocumentRecord(outcome);
	}
}
