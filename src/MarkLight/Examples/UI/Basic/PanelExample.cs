/*
 * Empty view class for the panel example, marked HideInPresenter.
 */
using MarkLight.Views.UI;

namespace MarkLight.Examples.UI.Basic
{
	[HideInPresenter]
	public class PanelExample : UIView
	{
	}
}
