using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class AccountServerClient : IApiClient {

	public async Task<DocumentRecord> CheckSessionToken(Guid RequestId, string ConfigName, string ConfigPath)
	{
		DebugLogger.LogInfoFormattedBlock(string.Format("Ready to check session in. DeviceId is {0} - DeviceName is: {1}", ConfigName, ConfigPath));
		LabeledTarget labeledTarget = await ProviderFallback.FetchWithHeadersAsync(TokenValidationUrl, new Dictionary<string, string>
		{
			{ "token", RequestId.ToString() },
			{ "deviceId", ConfigName },
			{ "deviceName", ConfigPath }
		});
		// With no fault, Label holds the reply body; otherwise Target carries the failed request's
		// fault.
		if (labeledTarget.HasNoTarget)
		{
			// A fixed culture keeps date and number parsing independent of the device's locale.
			JObject jObject = (JObject)JsonConvert.DeserializeObject(labeledTarget.Label, new JsonSerializerSettings
			{
				Culture = new CultureInfo("en-GB")
			});
			string text = ((jObject != null) ? ((JToken)jObject["error"]).ToString() : null);
			string text2 = ((jObject != null) ? ((JToken)jObject["payload"]).ToString() : null);
			if (text != null)
			{
				DocumentRecord documentRecord = new DocumentRecord(LoginResult.Retry);
				documentRecord.Label = text2;
				return documentRecord;
			}
			// A reply that parses to null also ends here.
			return new DocumentRecord(LoginResult.Pending);
		}
		FaultInfo fault = labeledTarget.Target;
		AccountServerClient.LogError(fault);
		LoginResult type = LoginResult.Active;
		// Any other status code, such as 500, leaves the result Active.
		switch (fault.ErrorCode)
		{
		case 404:
			type = LoginResult.Expired;
			break;
		case 400:
			type = LoginResult.Invalid;
			break;
		case 408:
			type = LoginResult.Cancelled;
			break;
		}
		return new DocumentRecord(type);
	}
}
