/*
 * Declares the server calls: latest version, login, session token check and logout.
 */
using System;
using System.Threading.Tasks;

public interface IApiClient
{
    string GetLatestVersion();
    Task<DocumentRecord> LoginAsync(string username, string password);
    Task<DocumentRecord> CheckSessionToken(Guid token, string deviceId, string deviceName);
    void LogOut(Guid token);
}
