/*
 * Abstract contract: subclasses supply a source string and a value, plus an out flag saying
 * whether one exists.
 */
namespace MarkLight
{
	public abstract class BindingSource
	{
		public abstract string BindingSourceString { get; }

		public abstract object GetValue(out bool hasValue);
	}
}
