public static class RecordStatus
{
    /// <summary>The success value of a DocumentRecord's result.</summary>
    public const LoginResult Default = LoginResult.Pending;
}
