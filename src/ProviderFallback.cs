/*
 * Tries three HTTP client providers in turn for a resource, synchronously or asynchronously, and
 * returns the first answer that should end the search. Each public method wraps its call in a
 * delegate and passes it to a shared chain runner. The runner stops on an answer with no fault or
 * with a fault code in the stop list. Otherwise it falls through to the last provider's answer.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public static class ProviderFallback
{
    private static List<ApiClientBase> providers;
    private static List<int> stopStatusCodes;
    static ProviderFallback()
    {
        providers = new List<ApiClientBase>();
        // A fault with one of these codes ends the chain, so no later provider is tried.
        stopStatusCodes = new List<int>() { 401, 403, 404, 408 };
        // The order in which providers are added sets the order in which they are tried.
        providers.Add(new HttpWebRequestClient());
        providers.Add(new ApiClient());
        providers.Add(new WebDataLoader());
    }

    public static LabeledTarget Fetch(string resource)
    {
        return RunChain(x => x.Fetch(resource));
    }

    public static Task<LabeledTarget> FetchAsync(string resource)
    {
        return RunChainAsync(x => x.FetchAsync(resource));
    }

    public static LabeledTarget FetchWithHeaders(string resource, Dictionary<string, string> headers)
    {
        return RunChain(x => x.FetchWithHeaders(resource, headers));
    }

    public static Task<LabeledTarget> FetchWithHeadersAsync(string resource, Dictionary<string, string> headers)
    {
        return RunChainAsync(x => x.FetchWithHeadersAsync(resource, headers));
    }

    private static LabeledTarget RunChain(Func<ApiClientBase, LabeledTarget> attempt)
    {
        LabeledTarget result = null;
        foreach (var provider in providers)
        {
            result = attempt(provider);
            if (ShouldStop(result))
                break;
        }
        // When no answer stops the chain, this is the last provider's answer, which may be null.
        return result;
    }

    private static async Task<LabeledTarget> RunChainAsync(Func<ApiClientBase, Task<LabeledTarget>> attempt)
    {
        LabeledTarget result = null;
        foreach (var provider in providers)
        {
            // Each provider is awaited before the next one starts, so attempts never overlap.
            result = await attempt(provider);
            if (ShouldStop(result))
                break;
        }
        return result;
    }

    /// <summary>
    /// A null answer never stops the chain; the next provider is tried. Any other answer stops it
    /// when it has no fault or its status is in stopStatusCodes.
    /// </summary>
    private static bool ShouldStop(LabeledTarget result) => result != null && (result.HasNoFault || stopStatusCodes.Contains(result.Fault.ErrorCode));
}
