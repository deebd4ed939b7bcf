/*
 * Field attribute carrying a name and an immediate-trigger flag; it can be repeated on one field
 * and is inherited.
 */
using System;

namespace MarkLight
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class ChangeHandler : Attribute
	{
		public string Name;

		public bool TriggerImmediately;

		public ChangeHandler(string name)
		{
			Name = name;
		}
	}
}
