/*
 * View class for the data grid example; its Initialize only calls the base.
 */
using MarkLight.Views.UI;

namespace MarkLight.Examples.UI.Basic
{
	[HideInPresenter]
	public class DataGridExample : UIView
	{
		public override void Initialize()
		{
			base.Initialize();
		}
	}
}
