/// <summary>
/// Result of a session check: the outcome and, for Retry, the server's text.
/// </summary>
public class StateHolder
{
    public LoginResult Content { get; private set; }
    public string Title { get; private set; }

    public void ApplyPayload(LoginResult value) => Content = value;
    public void SetPayloadRef(LoginResult value) => Content = value;
    public void WritePayload(LoginResult value) => Content = value;
    public void OverwritePayload(LoginResult value) => Content = value;
    public void WriteLabel(string value) => Title = value;
}
