/*
 * Holds an error record made of an integer code, a message and an optional causing exception, all
 * assigned once by the constructor through private property setters. Every other public member
 * only returns one of the three backing fields, so the many accessor methods of each kind give
 * identical results and can be called in any order and any number of times. No accessor checks or
 * transforms its value, so a null message or cause passes straight through to callers.
 */
using System;

public class FaultInfo
{
	/// <summary>
	/// Backing field for ErrorCode, written only through its private setter. It holds -123 when the
	/// caller leaves out the code.
	/// </summary>
	private int errorCode;

	/// <summary>
	/// Backing field for Message. Each string accessor returns this reference directly, so it may
	/// be null or empty.
	/// </summary>
	private string message;

	/// <summary>
	/// Backing field for Cause. It is null unless a cause was passed, and each Exception accessor
	/// hands out this same object.
	/// </summary>
	private Exception cause;

	/// <summary>
	/// Like every method below whose name ends in Message, this returns the same value as the
	/// Message property, so they are interchangeable.
	/// </summary>
	public string ReadMessage()
	{
		return this.message;
	}

	public int ReadErrorCode()
	{
		return this.errorCode;
	}

	public Exception ReadCause()
	{
		return this.cause;
	}

	public string FetchMessage()
	{
		return this.message;
	}

	public Exception FetchCause()
	{
		return this.cause;
	}

	public Exception LookupCause()
	{
		return this.cause;
	}

	public string LookupMessage()
	{
		return this.message;
	}

	public int LookupErrorCode()
	{
		return this.errorCode;
	}

	public string GetMessageText()
	{
		return this.message;
	}

	public Exception GetCauseValue()
	{
		return this.cause;
	}

	public Exception ObtainCause()
	{
		return this.cause;
	}

	public int ObtainErrorCode()
	{
		return this.errorCode;
	}

	public int RetrieveErrorCode()
	{
		return this.errorCode;
	}

	public string RetrieveMessage()
	{
		return this.message;
	}

	public int ExposeErrorCode()
	{
		return this.errorCode;
	}

	public Exception ExposeCause()
	{
		return this.cause;
	}

	public string ExposeMessage()
	{
		return this.message;
	}

	public int ProvideErrorCode()
	{
		return this.errorCode;
	}

	public Exception ProvideCause()
	{
		return this.cause;
	}

	public Exception ReturnCause()
	{
		return this.cause;
	}

	public Exception DeliverCause()
	{
		return this.cause;
	}

	public string DeliverMessage()
	{
		return this.message;
	}

	public string ReturnMessage()
	{
		return this.message;
	}

	public string YieldMessage()
	{
		return this.message;
	}

	public int YieldErrorCode()
	{
		return this.errorCode;
	}

	public Exception YieldCause()
	{
		return this.cause;
	}

	/// <summary>
	/// Because the setter is private, only members of this class can assign the code, and the
	/// constructor is the only one that does.
	/// </summary>
	public int ErrorCode
	{
		get
		{
			return this.errorCode;
		}
		private set
		{
			this.errorCode = value;
		}
	}

	public int EmitErrorCode()
	{
		return this.errorCode;
	}

	public Exception CarryCause()
	{
		return this.cause;
	}

	public int CarryErrorCode()
	{
		return this.errorCode;
	}

	public Exception HoldCause()
	{
		return this.cause;
	}

	public string HoldMessage()
	{
		return this.message;
	}

	/// <summary>
	/// The only place the three values are set. The setters are private, so a FaultInfo never
	/// changes after construction. When errorCode is omitted the code is -123, so an omitted code
	/// cannot be told apart from an explicit -123.
	/// </summary>
	public FaultInfo(string message, Exception cause = null, int errorCode = -123)
	{
		// The three assignments write separate fields, so their order has no effect on the result.
		this.ErrorCode = errorCode;
		// message is stored as given, with no check. A null or empty message reaches every
		// message accessor unchanged.
		this.Message = message;
		// cause defaults to null, so any cause accessor may return null and callers must
		// check it before use.
		this.Cause = cause;
	}

	public int KeepErrorCode()
	{
		return this.errorCode;
	}

	public int SupplyErrorCode()
	{
		return this.errorCode;
	}

	public string SupplyMessage()
	{
		return this.message;
	}

	public Exception SupplyCause()
	{
		return this.cause;
	}

	public int PeekErrorCode()
	{
		return this.errorCode;
	}

	public int ProbeErrorCode()
	{
		return this.errorCode;
	}

	public int InspectErrorCode()
	{
		return this.errorCode;
	}

	public Exception InspectCause()
	{
		return this.cause;
	}

	public string InspectMessage()
	{
		return this.message;
	}

	public int ScanErrorCode()
	{
		return this.errorCode;
	}

	public string ScanMessage()
	{
		return this.message;
	}

	public int QueryErrorCode()
	{
		return this.errorCode;
	}

	public string QueryMessage()
	{
		return this.message;
	}

	public string ObserveMessage()
	{
		return this.message;
	}

	public int ObserveErrorCode()
	{
		return this.errorCode;
	}

	public string PeekMessage()
	{
		return this.message;
	}

	public int TallyErrorCode()
	{
		return this.errorCode;
	}

	public string TallyMessage()
	{
		return this.message;
	}

	public string ReportMessage()
	{
		return this.message;
	}

	public int ReportErrorCode()
	{
		return this.errorCode;
	}

	public int IssueErrorCode()
	{
		return this.errorCode;
	}

	public Exception IssueCause()
	{
		return this.cause;
	}

	/// <summary>
	/// Returns the exception given to the constructor, or null. For example, new FaultInfo("x")
	/// leaves Cause null and ErrorCode at -123.
	/// </summary>
	public Exception Cause
	{
		get
		{
			return this.cause;
		}
		private set
		{
			this.cause = value;
		}
	}

	public string EchoMessage()
	{
		return this.message;
	}

	public Exception ClaimCause()
	{
		return this.cause;
	}

	public string TraceMessage()
	{
		return this.message;
	}

	public string ListMessage()
	{
		return this.message;
	}

	public Exception TraceCause()
	{
		return this.cause;
	}

	/// <summary>
	/// Reads the same field as ReadMessage and the other message methods, so all of them agree for
	/// the life of the object.
	/// </summary>
	public string Message
	{
		get
		{
			return this.message;
		}
		private set
		{
			this.message = value;
		}
	}

	public Exception ListCause()
	{
		return this.cause;
	}

	public string SummaryMessage()
	{
		return this.message;
	}

	/// <summary>
	/// Like the other methods ending in ErrorCode, this returns the stored code, which is -123 when
	/// the constructor's default was used.
	/// </summary>
	public int SummaryErrorCode()
	{
		return this.errorCode;
	}
}
