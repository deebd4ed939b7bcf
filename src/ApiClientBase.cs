using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// One HTTP transport of the ProviderFallback chain. FetchWithHeaders* post the pairs as a form.
/// </summary>
public abstract class ApiClientBase
{
    public abstract LabeledTarget Fetch(string url);
    public abstract Task<LabeledTarget> FetchAsync(string url);
    public abstract LabeledTarget FetchWithHeaders(string url, Dictionary<string, string> headers);
    public abstract Task<LabeledTarget> FetchWithHeadersAsync(string url, Dictionary<string, string> headers);
}
