/*
 * Declares an empty public class with no fields, methods or behavior.
 */
namespace MarkLight
{
	public class ActionData
	{
	}
}
