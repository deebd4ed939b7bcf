/// <summary>
/// Event arguments that carry one value of type T in a writable public field.
/// </summary>
public class ValueEventArgs<T> : System.EventArgs
{
	public T Value;
	public ValueEventArgs(T value)
	{
		this.Value = value;
	}
}
