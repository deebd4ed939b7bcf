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
    Invalid,
    InvalidRequest,
    NotAcceptable,
    NotVerified,
    Rejected,
    Restored,
    Retry,
    Waiting
}
