/*
 * Tracks the selected tools submenu; each real change calls RaisePropertyChanged with the property
 * name, then fires Changed if it has subscribers.
 */
using System;
using Model.Enums;

public class ToolsMenuViewModel : NotifyingModel
{
	private ToolsSubMenu selectedSubMenu;

	public event EventHandler Changed;

	public ToolsSubMenu SelectedSubMenu
	{
		get
		{
			return selectedSubMenu;
		}
		set
		{
			// Reassigning the current value triggers neither notification.
			if (value != selectedSubMenu)
			{
				selectedSubMenu = value;
				RaisePropertyChanged("SelectedSubMenu");
				if (this.Changed != null)
				{
					this.Changed(this, EventArgs.Empty);
				}
			}
		}
	}
}
