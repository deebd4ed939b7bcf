using System.Collections.Generic;
using System.Threading.Tasks;

public partial class WebDataLoader : ApiClientBase{
	/// <summary>
	/// Same request as FetchWithHeadersAsync, with null passed for parameters.
	/// </summary>
	public async Task<LabeledTarget> RequestAsync(string key)
	{ return await RequestFormAsync(key, null);
	}

	public override async Task<LabeledTarget> FetchWithHeadersAsync(string key, Dictionary<string,string> parameters)
	{ return await RequestFormAsync(key, parameters);
	}
}
