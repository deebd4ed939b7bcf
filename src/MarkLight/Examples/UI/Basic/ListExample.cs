/*
 * When the list reports a selection, copies the selected item view's text into SelectedItemLabel.
 */
using MarkLight.Views.UI;

namespace MarkLight.Examples.UI.Basic
{
	[HideInPresenter]
	public class ListExample : UIView
	{
		public Label SelectedItemLabel;

		public void ListItemSelected(ItemSelectionActionData itemSelectData)
		{
			SelectedItemLabel.Text.Value = itemSelectData.ItemView.Text;
		}
	}
}
