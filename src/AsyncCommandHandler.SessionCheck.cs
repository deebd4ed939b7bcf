/*
 * Checks the stored authentication token against the api and returns a StateHolder describing the
 * outcome. A login in progress, or a missing token without ForceSync, returns early with no api
 * call. Otherwise the reply's status decides whether session info is saved or the token is
 * cleared, and a pending session reset finally overrides the payload with Pending.
 */
using System;
using System.Threading.Tasks;

public partial class AsyncCommandHandler
{
    public async Task<StateHolder> SyncSessionAsync(LoginResult command)
    {
        // Device info is filled in lazily so the token check always receives both values.
        if (deviceId == null || deviceLabel == null)
        {
            InitializeDeviceInfo();
        }
        // Returns Done without touching hasPendingUpdate or calling the api.
        if (isLoggingIn)
        {
            StateHolder busy = new StateHolder();
            busy.ApplyPayload(LoginResult.Done);
            return busy;
        }
        // ForceSync is the only command that continues without a stored token.
        if (!accountState.AuthenticationToken.HasValue && command != LoginResult.ForceSync)
        {
            StateHolder inactive = new StateHolder();
            inactive.SetPayloadRef(LoginResult.Active);
            return inactive;
        }
        // Set once a token is about to be checked; only the branches below change it again.
        hasPendingUpdate = true;
        DocumentRecord record = await api.CheckSessionToken(accountState.AuthenticationToken.GetValueOrDefault(), deviceId, deviceLabel);
        StateHolder result = new StateHolder();
        result.WritePayload(record.ReadItem114());
        switch (record.ReadItem87())
        {
            case LoginResult.Active:
            case LoginResult.Pending:
            case LoginResult.Restored:
                // Session info is saved only for Default status or a recently saved account;
                // otherwise hasPendingUpdate stays true.
                if (record.ReadItem97() == RecordStatus.Default || accountState.IsRecentlySaved)
                {
                    hasPendingUpdate = record.ReadItem15() == LoginResult.Done;
                    accountState.SaveSessionInfo();
                    AppBootstrap.Session.DisablePreviewUnlessDemo();
                }
                break;
            case LoginResult.Cancelled:
            case LoginResult.Expired:
                // Clearing the token makes later non-ForceSync calls take the early Active return.
                accountState.AuthenticationToken = default(System.Guid?);
                accountState.SaveSessionInfo();
                hasPendingUpdate = false;
                break;
            case LoginResult.Retry:
                result.WriteLabel(record.ReadLabel89());
                break;
            case LoginResult.Done:
                break;
        }
        // The reset is cleared here and replaces whatever payload the reply wrote.
        if (AppBootstrap.Session.HasPendingReset())
        {
            AppBootstrap.Session.ClearPendingReset();
            result.OverwritePayload(LoginResult.Pending);
        }
        return result;
    }
}
