/// <summary>
/// Outcome of a login or session request. Pending (0) is success.
/// </summary>
public enum LoginResult
{
    Pending,
    Done,
    Idle,
    Active,
    Cancelled,
    Expired,
    ForceSync,
    InvalidRequest,
    // The clients' name for a 400 answer, which LogIn handles as InvalidRequest.
    Invalid = InvalidRequest,
    NotAcceptable,
    NotVerified,
    Rejected,
    Restored,
    Retry,
    Waiting
}
