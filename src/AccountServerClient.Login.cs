/*
 * Sends login and product-version requests to the account server through ProviderFallback and
 * turns the replies into results. LoginAsync sends the username, password and productId, then
 * reads a securityToken or an error string from the JSON body, or maps the fault's error code to a
 * LoginResult. GetLatestVersionAsync sends the productId and reads LatestVersion from the JSON
 * reply, giving null if anything fails.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public partial class AccountServerClient : IApiClient
{
    public async Task<DocumentRecord> LoginAsync(string username, string password)
    {
        var parameters = new System.Collections.Generic.Dictionary<string, string>();
        parameters.Add("usernameOrEmail", username);
        parameters.Add("password", password);
        parameters.Add("productId", productId.ToString());
        // Only the password's length is logged, and a null password shows as empty.
        DebugLogger.LogInfoFormattedBlock(
            $"Ready to log in. UsernameOrEmail is: {username} - Password is {password?.Length} characters long - ProductId is: {productId}"
        );
        // With no StatusMessage set, the method returns Idle without contacting the server.
        if (MapSettingsController.StatusMessage == null)
        {
            return new DocumentRecord(LoginResult.Idle);
        }

        var loginResponse = await ProviderFallback.FetchWithHeadersAsync(LoginUrl, parameters);
        if (loginResponse.HasNoFault)
        {
            var reply = (JObject)JsonConvert.DeserializeObject(
                loginResponse.Label,
                new JsonSerializerSettings { Culture = new System.Globalization.CultureInfo("en-GB") }
            );
            string securityToken = reply["securityToken"]?.ToString();
            if (securityToken != null)
            {
                // The token must parse as a Guid; new Guid throws FormatException otherwise, and
                // nothing here catches it.
                return new DocumentRecord(LoginResult.Pending) { Id = new System.Guid(securityToken) };
            }

            string authenticationFailureDescription = reply["error"] == null
                ? null
                : reply["error"].ToString();
            // Only the exact string NOT_VERIFIED gives NotVerified; any other error, or none at
            // all, gives Idle.
            LoginResult refusal = authenticationFailureDescription == "NOT_VERIFIED"
                ? LoginResult.NotVerified
                : LoginResult.Idle;

            DebugLogger.LogErrorFormattedBlock(
                "Login was correct, but the following error was received: " + authenticationFailureDescription
            );
            return new DocumentRecord(refusal);
        }

        FaultInfo error = loginResponse.Fault;
        AccountServerClient.LogError(error);
        // Active is kept for any code not listed below; for example, a 500 fault returns Active.
        LoginResult outcome = LoginResult.Active;
        switch (error.ErrorCode)
        {
            case 401:
                outcome = LoginResult.Done;
                break;
            case 403:
                outcome = LoginResult.Idle;
                break;
            case 400:
                outcome = LoginResult.Invalid;
                break;
            case 406:
                outcome = LoginResult.NotVerified;
                break;
        }

        return new DocumentRecord(outcome);
    }

    // This method looks up what the latest released version of this game is
    public async Task<string> GetLatestVersionAsync()
    {
        Dictionary<string, string> data = new Dictionary<string, string>() { { "Id", productId.ToString() } };
        LabeledTarget response = await ProviderFallback.FetchWithHeadersAsync(ProductUrl, data);
        DebugLogger.LogInfoFormattedBlock($"The response from {ProductUrl} was:\n{response?.Label}");
        string returnValue = null;
        try
        {
            // A null response or unparsable body throws here and is caught below.
            var resultJson = (JObject)JsonConvert.DeserializeObject(
                response.Label,
                new JsonSerializerSettings { Culture = new CultureInfo("en-GB") }
            );
            DebugLogger.LogInfoFormattedBlock(
                $"The latest version (parsed) resultJson was:\n{resultJson}"
            );
            // A missing LatestVersion key makes the indexer return null, and the resulting
            // NullReferenceException is caught below.
            returnValue = resultJson["LatestVersion"].ToString();
        }
        catch (Exception e)
        {
            DebugLogger.LogErrorFormattedBlock($"Couldn't get latest version");
            DebugLogger.LogExceptionReport(e);
        }
        // Null when the lookup failed at any step, so callers must handle it.
        return returnValue;
    }
}
