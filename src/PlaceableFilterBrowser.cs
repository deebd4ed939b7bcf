/*
 * Concrete browser that only forwards its root node to the base constructor.
 */
using Model.Domain;
using Model.UI;
using System.Collections.Generic;

public class PlaceableFilterBrowser : PlaceableBrowserBase
{
	public PlaceableFilterBrowser(TreeItem<List<PlaceableTemplate>> rootNode) : base(rootNode)
	{
	}
}
