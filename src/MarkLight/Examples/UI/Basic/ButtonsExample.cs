using MarkLight.Views.UI;

namespace MarkLight.Examples.UI.Basic
{
	/// <summary>
	/// Counts the button's clicks in ButtonClickCount.
	/// </summary>
	[HideInPresenter]
	public class ButtonsExample : UIView
	{
		public _int ButtonClickCount;

		public void ButtonClick()
		{
			// Incrementing through Value lets bound views see the new count.
			ButtonClickCount.Value++;
		}
	}
}
