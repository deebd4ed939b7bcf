/*
 * Holds the text, description and color shown for one menu entry.
 */
using UnityEngine;

namespace MarkLight.Examples.Data
{
	public class MenuItem
	{
		public string Text;
		public string Description;
		public Color Color;

		public MenuItem()
		{
		}
	}
}
