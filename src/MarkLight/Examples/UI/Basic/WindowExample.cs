/*
 * Each ToggleWindow call closes the referenced Window if it is open and opens it otherwise.
 */
using MarkLight.Views.UI;

namespace MarkLight.Examples.UI.Basic
{
	[HideInPresenter]
	public class WindowExample : UIView
	{
		public Window Window;

		public void ToggleWindow()
		{
			if (Window.IsOpen)
			{
				Window.Close();
			}
			else
			{
				Window.Open();
			}
		}
	}
}
