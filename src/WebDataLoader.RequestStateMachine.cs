/*
 * Sends HTTP requests through Unity's WWW class and wraps each response in a LabeledTarget: the
 * response text goes in Label, and a failure gets a FaultInfo in Fault. The synchronous fetch
 * methods block the calling thread, sleeping in short steps until the request finishes. Every
 * url-only async method starts a RequestStateMachine that awaits RunSyncPostRequestAsync(url,
 * null), so they all share one path. The form-taking async methods call RunSyncPostRequestAsync
 * directly. Small static helpers encode dictionaries as WWWForm bytes and build single-entry
 * header tables from the app version.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;

public partial class WebDataLoader : ApiClientBase
{
	/// <summary>
	/// Null fields give null. Otherwise the result is WWWForm.data for every pair, and the return
	/// inside the block means the trailing form?.data only runs when form is still null.
	/// </summary>
	private static byte[] CollectFormData(Dictionary<string, string> fields)
	{
		WWWForm form = null;
		if (fields != null)
		{
			form = new WWWForm();
			{
				foreach (KeyValuePair<string, string> item in fields)
				{
					form.AddField(item.Key, item.Value);
				}
				return form.data;
			}
		}
		return form?.data;
	}

	/// <summary>
	/// Builds its body with BuildFormData, so null fields send whatever that helper returns for
	/// null. Transport errors go through ParseErrorLine rather than ParseSettingsLine.
	/// </summary>
	private LabeledTarget FetchLanguages(string url, Dictionary<string, string> fields)
	{
		DebugLogger.LogInfoFormattedBlock("{0}/custom/languages" + url);
		WWW request = new WWW(url, BuildFormData(fields), BuildUserAgentHeaders());
		// This loop has no timeout: the caller stays blocked in 20 ms sleeps for as long as the
		// request runs.
		while (!request.isDone)
		{
			System.Threading.Thread.Sleep(20);
		}
		if (string.IsNullOrEmpty(request.error))
		{
			LabeledTarget result = new LabeledTarget();
			result.Label = request.text;
			return result;
		}
		DebugLogger.LogErrorFormattedBlock("_UseAlphaChannel" + request.error);
		// A failed result carries the parsed error in Fault and gets no label.
		return new LabeledTarget
		{
			Fault = ParseErrorLine(request.error)
		};
	}

	/// <summary>
	/// Works like FetchLanguages, but encodes the body with EncodeFormFields and parses errors with
	/// ParseSettingsLine.
	/// </summary>
	private LabeledTarget FetchLatestVersion(string url, Dictionary<string, string> fields)
	{
		DebugLogger.LogInfoFormattedBlock("Couldn't get latest version" + url);
		WWW request = new WWW(url, EncodeFormFields(fields), BuildUserAgentHeaders());
		while (!request.isDone)
		{
			System.Threading.Thread.Sleep(20);
		}
		if (string.IsNullOrEmpty(request.error))
		{
			LabeledTarget result = new LabeledTarget();
			result.Label = request.text;
			return result;
		}
		DebugLogger.LogErrorFormattedBlock("True" + request.error);
		LabeledTarget failed = new LabeledTarget();
		failed.Fault = ParseSettingsLine(request.error);
		return failed;
	}

	/// <summary>
	/// Passes no form fields, so the body is whatever ExecuteSyncRequest builds for null.
	/// </summary>
	public LabeledTarget GetVersion(string url)
	{
		return ExecuteSyncRequest(url, null);
	}

	/// <summary>
	/// Starting with State -1 makes Start run MoveNext at once on this thread; the returned task
	/// completes when the awaited RunSyncPostRequestAsync call does.
	/// </summary>
	public Task<LabeledTarget> GetVersionAsync(string url)
	{
		RequestStateMachine stateMachine = new RequestStateMachine();
		stateMachine.Owner = this;
		stateMachine.Key = url;
		stateMachine.Builder = AsyncTaskMethodBuilder<LabeledTarget>.Create();
		stateMachine.State = -1;
		AsyncTaskMethodBuilder<LabeledTarget> builder = stateMachine.Builder;
		builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	public Task<LabeledTarget> GetLanguageAsync(string url)
	{
		RequestStateMachine stateMachine = new RequestStateMachine();
		stateMachine.Owner = this;
		stateMachine.Key = url;
		stateMachine.Builder = AsyncTaskMethodBuilder<LabeledTarget>.Create();
		stateMachine.State = -1;
		AsyncTaskMethodBuilder<LabeledTarget> builder = stateMachine.Builder;
		builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	public Task<LabeledTarget> GetProductAsync(string url)
	{
		RequestStateMachine stateMachine = new RequestStateMachine();
		stateMachine.Owner = this;
		stateMachine.Key = url;
		stateMachine.Builder = AsyncTaskMethodBuilder<LabeledTarget>.Create();
		stateMachine.State = -1;
		AsyncTaskMethodBuilder<LabeledTarget> builder = stateMachine.Builder;
		builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	public LabeledTarget GetProduct(string url)
	{
		return RequestTextSync(url, null);
	}

	/// <summary>
	/// Trim strips the two listed characters only from the ends of the version. Replace then swaps
	/// every remaining match inside it before the prefix is added.
	/// </summary>
	private static Hashtable BuildProductTable()
	{
		Hashtable hashtable = new Hashtable();
		string version = MapSettingsController.AppVersion;
		char[] trimChars = new char[2] { '\0', '\u0002' };
		string trimmedVersion = version.Trim(trimChars).Replace('\u000f', 'a');
		hashtable.Add("{0}/getProduct", "X2" + trimmedVersion);
		return hashtable;
	}

	/// <summary>
	/// Example trace: "404Ixbad\0" gives IndexOf('I') = 3 and code 404; the first 'x' is at 4, so
	/// the message is "bad\0", trimmed to "bad".
	/// </summary>
	private FaultInfo ParseResponse(string response)
	{
		int result = -113;
		string message = null;
		try
		{
			// The code is the text before 'I'. A missing 'I' gives -1, which throws into the catch.
			// int.TryParse writes 0 when it fails, so -113 survives only if Substring throws first.
			int.TryParse(response.Substring(0, response.IndexOf('I')), out result);
			// With no 'x', IndexOf returns -1, so Substring(0) keeps the whole response as the
			// message.
			message = response.Substring(response.IndexOf('x') + 1);
			char[] trimChars = new char[2] { '\0', '\u000b' };
			message = message.Trim(trimChars);
		}
		catch (Exception e)
		{
			DebugLogger.LogExceptionReport(e);
			// A null response throws before message is set, so the fault carries a null message
			// and code -113.
			message = message ?? response;
		}
		return new FaultInfo(message, null, result);
	}

	/// <summary>
	/// GetWithForm and GetWithoutForm differ only in whether the fields reach PostFormSync or null
	/// does.
	/// </summary>
	public LabeledTarget GetWithForm(string url, Dictionary<string, string> parameters)
	{
		return PostFormSync(url, parameters);
	}

	public LabeledTarget GetLatest(string url)
	{
		return RequestTextSync(url, null);
	}

	public LabeledTarget GetWithoutForm(string url)
	{
		return PostFormSync(url, null);
	}

	/// <summary>
	/// Unlike the url-only async methods, this passes the caller's parameters straight through
	/// instead of null, and it builds no state machine.
	/// </summary>
	public Task<LabeledTarget> GetWithFormAsync(string url, Dictionary<string, string> parameters)
	{
		return RunSyncPostRequestAsync(url, parameters);
	}

	public Task<LabeledTarget> GetRequestAsync(string url)
	{
		RequestStateMachine stateMachine = new RequestStateMachine();
		stateMachine.Owner = this;
		stateMachine.Key = url;
		stateMachine.Builder = AsyncTaskMethodBuilder<LabeledTarget>.Create();
		stateMachine.State = -1;
		AsyncTaskMethodBuilder<LabeledTarget> builder = stateMachine.Builder;
		builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// Same result as CollectFormData: null for null fields, otherwise the encoded form bytes.
	/// </summary>
	private static byte[] BuildFormBytes(Dictionary<string, string> fields)
	{
		WWWForm form = null;
		if (fields != null)
		{
			form = new WWWForm();
			{
				foreach (KeyValuePair<string, string> item in fields)
				{
					form.AddField(item.Key, item.Value);
				}
				return form.data;
			}
		}
		return form?.data;
	}

	public LabeledTarget PostWithForm(string url, Dictionary<string, string> parameters)
	{
		return PostFormRequest(url, parameters);
	}

	public Task<LabeledTarget> PostAsync(string url)
	{
		RequestStateMachine stateMachine = new RequestStateMachine();
		stateMachine.Owner = this;
		stateMachine.Key = url;
		stateMachine.Builder = AsyncTaskMethodBuilder<LabeledTarget>.Create();
		stateMachine.State = -1;
		AsyncTaskMethodBuilder<LabeledTarget> builder = stateMachine.Builder;
		builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	public Task<LabeledTarget> PostWithFormAsync(string url, Dictionary<string, string> parameters)
	{
		return RunSyncPostRequestAsync(url, parameters);
	}

	/// <summary>
	/// A third copy of the same encoding: null in gives null out, otherwise WWWForm.data.
	/// </summary>
	private static byte[] BuildFormPayload(Dictionary<string, string> fields)
	{
		WWWForm form = null;
		if (fields != null)
		{
			form = new WWWForm();
			{
				foreach (KeyValuePair<string, string> item in fields)
				{
					form.AddField(item.Key, item.Value);
				}
				return form.data;
			}
		}
		return form?.data;
	}

	/// <summary>
	/// Polls every 22 ms with no timeout. On failure it fills Fault from ParseSettingsLine and
	/// leaves Label unset.
	/// </summary>
	private LabeledTarget FetchKeyedResource(string url, Dictionary<string, string> fields)
	{
		DebugLogger.LogInfoFormattedBlock("The argument \"type\" may not be of value UndoRedoActionType.SettingsChange - create an UndoRedoSettingsAction instead" + url);
		WWW request = new WWW(url, BuildFormData(fields), BuildUserAgentHeaders());
		while (!request.isDone)
		{
			System.Threading.Thread.Sleep(22);
		}
		if (string.IsNullOrEmpty(request.error))
		{
			LabeledTarget result = new LabeledTarget();
			result.Label = request.text;
			return result;
		}
		DebugLogger.LogErrorFormattedBlock("Key" + request.error);
		LabeledTarget failed = new LabeledTarget();
		failed.Fault = ParseSettingsLine(request.error);
		return failed;
	}

	public Task<LabeledTarget> GetKeyAsync(string url)
	{
		RequestStateMachine stateMachine = new RequestStateMachine();
		stateMachine.Owner = this;
		stateMachine.Key = url;
		stateMachine.Builder = AsyncTaskMethodBuilder<LabeledTarget>.Create();
		stateMachine.State = -1;
		AsyncTaskMethodBuilder<LabeledTarget> builder = stateMachine.Builder;
		builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	public Task<LabeledTarget> GetKeyedAsync(string url)
	{
		RequestStateMachine stateMachine = new RequestStateMachine();
		stateMachine.Owner = this;
		stateMachine.Key = url;
		stateMachine.Builder = AsyncTaskMethodBuilder<LabeledTarget>.Create();
		stateMachine.State = -1;
		AsyncTaskMethodBuilder<LabeledTarget> builder = stateMachine.Builder;
		builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// The value is "[CustomDir]" plus the version after end-trimming and one character swap,
	/// stored under a single key.
	/// </summary>
	private static Hashtable BuildCustomDirTable()
	{
		Hashtable hashtable = new Hashtable();
		string version = MapSettingsController.AppVersion;
		char[] trimChars = new char[2] { '\0', ']' };
		string trimmedVersion = version.Trim(trimChars).Replace('&', '\u0002');
		hashtable.Add("EnablePlayerCharacterSight", "[CustomDir]" + trimmedVersion);
		return hashtable;
	}

	public Task<LabeledTarget> PostKeyedAsync(string url, Dictionary<string, string> parameters)
	{
		return RunSyncPostRequestAsync(url, parameters);
	}

	public Task<LabeledTarget> GetKeyedValueAsync(string url)
	{
		RequestStateMachine stateMachine = new RequestStateMachine();
		stateMachine.Owner = this;
		stateMachine.Key = url;
		stateMachine.Builder = AsyncTaskMethodBuilder<LabeledTarget>.Create();
		stateMachine.State = -1;
		AsyncTaskMethodBuilder<LabeledTarget> builder = stateMachine.Builder;
		builder.Start(ref stateMachine);
		return stateMachine.Builder.Task;
	}

	/// <summary>
	/// Only the first character listed is trimmed from the ends; every '0' left in the version is
	/// then replaced.
	/// </summary>
	private static Hashtable BuildAlphaTexTable()
	{
		Hashtable hashtable = new Hashtable();
		string version = MapSettingsController.AppVersion;
		char[] trimChars = new char[1] { '\u0000' };
		string trimmedVersion = version.Trim(trimChars).Replace('0', '\u008d');
		hashtable.Add("_AlphaTex", "oldSettings" + trimmedVersion);
		return hashtable;
	}

	/// <summary>
	/// Polls every 80 ms, the slowest of the loops here. Uses EncodeFormFields for the body and
	/// ParseErrorLine for failures.
	/// </summary>
	private LabeledTarget PostFormRequest(string url, Dictionary<string, string> fields)
	{
		DebugLogger.LogInfoFormattedBlock("{0}/Dortetra" + url);
		WWW request = new WWW(url, EncodeFormFields(fields), BuildUserAgentHeaders());
		while (!request.isDone)
		{
			System.Threading.Thread.Sleep(80);
		}
		if (string.IsNullOrEmpty(request.error))
		{
			LabeledTarget result = new LabeledTarget();
			result.Label = request.text;
			return result;
		}
		DebugLogger.LogErrorFormattedBlock("all" + request.error);
		return new LabeledTarget
		{
			Fault = ParseErrorLine(request.error)
		};
	}

	private partial struct RequestStateMachine : IAsyncStateMachine
	{
		/// <summary>
		/// -1 means running or not started, 0 means suspended at the await, -62 means faulted and
		/// -63 means finished.
		/// </summary>
		public int State;

		public AsyncTaskMethodBuilder<LabeledTarget> Builder;

		public WebDataLoader Owner;

		public string Key;

		/// <summary>
		/// Holds the incomplete awaiter across a suspension so the resumed MoveNext can read its
		/// result.
		/// </summary>
		private TaskAwaiter<LabeledTarget> awaiter;

		/// <summary>
		/// Each run either suspends once at the await or finishes. Resuming with State 0 skips the
		/// call, so the request is made only once per machine.
		/// </summary>
		public void MoveNext()
		{
			int currentState = State;
			WebDataLoader owner = Owner;
			LabeledTarget result;
			try
			{
				TaskAwaiter<LabeledTarget> pending;
				if (currentState != 0)
				{
					pending = owner.RunSyncPostRequestAsync(Key, null).GetAwaiter();
					if (!pending.IsCompleted)
					{
						State = 0;
						awaiter = pending;
						// The builder boxes this struct on its first suspension and later resumes
						// MoveNext on that copy. This is why State and awaiter must be stored
						// before this call.
						Builder.AwaitUnsafeOnCompleted(ref pending, ref this);
						return;
					}
				}
				else
				{
					pending = awaiter;
					// Clearing the field drops the finished task reference held by the boxed
					// machine.
					awaiter = default(TaskAwaiter<LabeledTarget>);
					State = -1;
				}
				result = pending.GetResult();
			}
			catch (Exception exception)
			{
				// Any exception, including one rethrown by GetResult, faults the returned task
				// instead of reaching the caller of Start.
				State = -62;
				Builder.SetException(exception);
				return;
			}
			State = -63;
			Builder.SetResult(result);
		}

		/// <summary>
		/// Forwards to the builder so it can keep a reference to the boxed machine it resumes.
		/// </summary>
		public void SetStateMachine(IAsyncStateMachine stateMachine)
		{
			Builder.SetStateMachine(stateMachine);
		}
	}
}
