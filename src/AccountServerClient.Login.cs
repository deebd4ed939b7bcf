using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public partial class AccountServerClient : IApiClient
{
    /// <summary>
    /// The outcome comes from the reply body when the call succeeds and from the status code when
    /// it fails.
    /// </summary>
    public async Task<DocumentRecord> LoginAsync(string source, string detail)
    {
        var parameters = new System.Collections.Generic.Dictionary<string, string>();
        parameters.Add("usernameOrEmail", source);
        parameters.Add("password", detail);
        parameters.Add("productId", defaultCount.ToString());
        // Only the password length is logged, not the password.
        DebugLogger.LogInfoFormattedBlock(
            $"Ready to log in. UsernameOrEmail is: {source} - Password is {detail?.Length} characters long - ProductId is: {defaultCount}"
        );
        // Offline sessions return Idle without contacting the service.
        if (MapSettingsController.StatusMessage == null)
        {
            return new DocumentRecord(LoginResult.Idle);
        }

        var loginResponse = await ProviderFallback.FetchWithHeadersAsync(LoginUrl, parameters);
        if (loginResponse.HasNoTarget)
        {
            var hammer = (JObject)JsonConvert.DeserializeObject(
                loginResponse.Label,
                new JsonSerializerSettings { Culture = new System.Globalization.CultureInfo("en-GB") }
            );
            string securityToken = hammer["securityToken"]?.ToString();
            if (securityToken != null)
            {
                // The token must be in a format System.Guid accepts, or the constructor throws.
                return new DocumentRecord(LoginResult.Pending) { Id = new System.Guid(securityToken) };
            }

            // A reply without a token counts as a refusal: "NOT_VERIFIED" maps to NotVerified, and
            // any other or missing error maps to Idle.
            string authenticationFailureDescription = hammer["error"] == null
                ? null
                : hammer["error"].ToString();
            LoginResult enum2 = authenticationFailureDescription == "NOT_VERIFIED"
                ? LoginResult.NotVerified
                : LoginResult.Idle;

            DebugLogger.LogErrorFormattedBlock(
                "Login was correct, but the following error was received: " + authenticationFailureDescription
            );
            return new DocumentRecord(enum2);
        }

        FaultInfo error = loginResponse.Target;
        AccountServerClient.LogError(error);
        // Status codes not listed below leave the outcome as Active.
        LoginResult enum3 = LoginResult.Active;
        switch (error.ErrorCode)
        {
            case 401:
                enum3 = LoginResult.Done;
                break;
            case 403:
                enum3 = LoginResult.Idle;
                break;
            case 400:
                enum3 = LoginResult.Invalid;
                break;
            case 406:
                enum3 = LoginResult.NotVerified;
                break;
        }

        return new DocumentRecord(enum3);
    }

    // This method looks up what the latest released version of this game is
    public async Task<string> GetLatestVersionAsync()
    {
        // The product number goes under "Id" here, not "productId" as in login.
        Dictionary<string, string> header = new Dictionary<string, string>() { { "Id", defaultCount.ToString() } };
        LabeledTarget response = await ProviderFallback.FetchWithHeadersAsync(ProductUrl, header);
        DebugLogger.LogInfoFormattedBlock($"The response from {ProductUrl} was:\n{response?.Label}");
        string returnValue = null;
        try
        {
            var answerHammer = (JObject)JsonConvert.DeserializeObject(
                response.Label,
                new JsonSerializerSettings { Culture = new CultureInfo("en-GB") }
            );
            DebugLogger.LogInfoFormattedBlock(
                $"The latest version (parsed) resultJson was:\n{answerHammer}"
            );
            // A missing "LatestVersion" key or a null response throws here and is caught, so
            // callers get null.
            returnValue = answerHammer["LatestVersion"].ToString();
        }
        catch (Exception e)
        {
            DebugLogger.LogErrorFormattedBlock($"Couldn't get latest version");
            DebugLogger.LogExceptionReport(e);
        }
        return returnValue;
    }
}
