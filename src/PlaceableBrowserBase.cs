/*
 * Turns a tree of placeable templates into a flat, indented category list and filters the selected
 * category's templates by search text. Refresh copies the stored root into CurrentRoot, flattens
 * it depth-first into Categories and selects the first entry. Until Refresh runs, nothing is
 * listed. Edits to FilterText start a 500 ms countdown; when it elapses the filter text is
 * rewritten and listeners are told FilteredPlaceables changed. Selecting a placeable raises a
 * property notice and also fires SelectionChanged.
 */
using Model.Domain;
using Model.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class PlaceableBrowserBase : NotifyingModel
{
	private List<ListItem<List<PlaceableTemplate>>> categories;

	private string filterText;

	private ListItem<List<PlaceableTemplate>> selectedCategory;

	private PlaceableTemplate selectedPlaceable;

	private bool mirrorPlaceables;

	private bool isActive;

	/// <summary>
	/// Its Elapsed event is wired to OnFilterTimerElapsed in the constructor.
	/// </summary>
	private readonly CountdownTimer filterTimer = CountdownTimer.CreateLinked();

	/// <summary>
	/// AddCategories lists nodes at depths 0 through 9 and leaves out deeper ones.
	/// </summary>
	private uint maxDepth = 10u;

	/// <summary>
	/// Set from sourceRoot by Refresh. ToggleMirror reads it, so it is null until Refresh has run.
	/// </summary>
	protected TreeItem<List<PlaceableTemplate>> CurrentRoot;

	private TreeItem<List<PlaceableTemplate>> sourceRoot;

	/// <summary>
	/// Null until Refresh builds it.
	/// </summary>
	public List<ListItem<List<PlaceableTemplate>>> Categories => categories;

	public ListItem<List<PlaceableTemplate>> SelectedCategory
	{
		get
		{
			return selectedCategory;
		}
		set
		{
			if (value != selectedCategory)
			{
				selectedCategory = value;
				RaisePropertyChanged("SelectedCategory");
				RaisePropertyChanged("FilteredPlaceables");
			}
		}
	}

	public PlaceableTemplate SelectedPlaceable
	{
		get
		{
			return selectedPlaceable;
		}
		set
		{
			if (value != selectedPlaceable)
			{
				selectedPlaceable = value;
				RaisePropertyChanged("SelectedPlaceable");
				if (this.SelectionChanged != null)
				{
					this.SelectionChanged(this, new EventArgs());
				}
			}
		}
	}

	public string FilterText
	{
		get
		{
			return filterText;
		}
		set
		{
			if (value != filterText)
			{
				string previousFilter = filterText;
				filterText = value;
				RaisePropertyChanged("Filter");
				// Clearing the filter refreshes the list at once instead of waiting for the timer.
				if (string.IsNullOrEmpty(filterText))
				{
					RaisePropertyChanged("FilteredPlaceables");
					RaisePropertyChanged("FilterClearAllowed");
					return;
				}
				// FilterClearAllowed changes only when the text goes from empty to non-empty or
				// back.
				if (string.IsNullOrEmpty(previousFilter))
				{
					RaisePropertyChanged("FilterClearAllowed");
				}
				// The new value can equal CharSampler.TakeEverySecondCharFromSecond of the
				// previous text, which is exactly what OnFilterTimerElapsed assigns. The check
				// skips that case, so the handler's own write does not start the timer again.
				if (value != CharSampler.TakeEverySecondCharFromSecond(previousFilter))
				{
					filterTimer.StartIn(TimeSpan.FromMilliseconds(500.0));
				}
			}
		}
	}

	public bool HasFilter => !string.IsNullOrEmpty(filterText);

	public IEnumerable<PlaceableTemplate> FilteredPlaceables
	{
		get
		{
			// With no filter, the whole selected category is returned, or null when no category is
			// selected.
			if (string.IsNullOrEmpty(FilterText))
			{
				if (SelectedCategory == null)
				{
					return null;
				}
				return SelectedCategory.Value;
			}
			// Matching is a case-insensitive substring test. A null TranslatedName or null Credits
			// is skipped.
			string searchText = FilterText.ToLowerInvariant();
			List<PlaceableTemplate> list = (from placeable in SelectedCategory.Value where placeable.Name.ToLowerInvariant().Contains(searchText) || placeable.SortingName.ToLowerInvariant().Contains(searchText) || (placeable.TranslatedName != null && placeable.TranslatedName.ToLowerInvariant().Contains(searchText)) || (placeable.Credits != null && placeable.Credits.SearchableString.ToLowerInvariant().Contains(searchText)) select placeable).ToList();
			// Templates that match only by Category go after the name matches. A template matching
			// both appears once, in the first group.
			foreach (PlaceableTemplate item in from placeable in SelectedCategory.Value
				where !list.Contains(placeable)
				select placeable)
			{
				if (item.Category.ToLowerInvariant().Contains(searchText))
				{
					list.Add(item);
				}
			}
			return list;
		}
	}

	public bool MirrorPlaceables
	{
		get
		{
			return mirrorPlaceables;
		}
		private set
		{
			if (value != mirrorPlaceables)
			{
				mirrorPlaceables = value;
				RaisePropertyChanged("MirrorPlaceables");
			}
		}
	}

	public bool IsActive
	{
		get
		{
			return isActive;
		}
		set
		{
			if (value != isActive)
			{
				isActive = value;
				RaisePropertyChanged("Active");
			}
		}
	}

	public event EventHandler SelectionChanged;

	public PlaceableBrowserBase(TreeItem<List<PlaceableTemplate>> rootNode)
	{
		filterTimer.Elapsed += OnFilterTimerElapsed;
		sourceRoot = rootNode;
	}

	public void Refresh()
	{
		// Rebuilding discards the old list. Selection moves to the first entry, which is always
		// the root node's own item.
		CurrentRoot = sourceRoot;
		categories = BuildCategoryList(CurrentRoot);
		SelectedCategory = categories.FirstOrDefault();
	}

	public void Refresh(TreeItem<List<PlaceableTemplate>> rootNode)
	{
		if (rootNode == null)
		{
			throw new ArgumentNullException("rootNode");
		}
		sourceRoot = rootNode;
		Refresh();
	}

	public void ToggleMirror()
	{
		// Only templates in the root node's own list that allow mirroring are flipped. The
		// browser-wide flag flips regardless.
		foreach (PlaceableTemplate item in CurrentRoot.Value)
		{
			if (item.AllowsMirror)
			{
				item.Mirror = !item.Mirror;
			}
		}
		MirrorPlaceables = !MirrorPlaceables;
	}

	public void ClearFilter()
	{
		FilterText = string.Empty;
	}

	private void OnFilterTimerElapsed(object sender, EventArgs e)
	{
		// Assigning through the setter raises Filter again. The explicit FilteredPlaceables notice
		// is what applies the filter.
		FilterText = CharSampler.TakeEverySecondCharFromSecond(FilterText);
		RaisePropertyChanged("FilteredPlaceables");
	}

	private List<ListItem<List<PlaceableTemplate>>> BuildCategoryList(TreeItem<List<PlaceableTemplate>> node)
	{
		List<ListItem<List<PlaceableTemplate>>> list = new List<ListItem<List<PlaceableTemplate>>>();
		AddCategories(node, ref list, 0);
		return list;
	}

	private void AddCategories(TreeItem<List<PlaceableTemplate>> node, ref List<ListItem<List<PlaceableTemplate>>> list, int depth)
	{
		// Pre-order traversal: each node is listed before its children, indented by its depth.
		list.Add(CreateCategoryItem(node, depth));
		depth++;
		// Example: a node at depth 9 is added, depth becomes 10, and its children are skipped.
		if (depth >= maxDepth)
		{
			return;
		}
		foreach (TreeItem<List<PlaceableTemplate>> child in node.Children)
		{
			AddCategories(child, ref list, depth);
		}
	}

	private ListItem<List<PlaceableTemplate>> CreateCategoryItem(TreeItem<List<PlaceableTemplate>> node, int indentations)
	{
		// The key is "c " plus the node text, e.g. "c Walls". If the lookup returns the key
		// unchanged, the text counts as untranslated and the node text is used.
		string key = "c " + node.Text;
		string translatedText = LanguageCatalog.Translate(key);
		if (translatedText == key)
		{
			translatedText = node.Text;
		}
		return new ListItem<List<PlaceableTemplate>>
		{
			Indentations = indentations,
			Text = translatedText,
			Value = node.Value
		};
	}
}
