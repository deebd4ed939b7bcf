/*
 * Expands a placeable, or a list of placeables, to take in the placeables that belong to their
 * groups, but only when a map-settings edit check passes; otherwise the input comes back as given.
 * Each expander asks PlaceableGroup.GetAll for the groups involved and passes them to a resolver.
 * The resolver flattens every group's Items guids into one list and looks them up on the shared
 * canvas controller, through FindPlaceablesByGuids or FindPlaceablesByIds. List expanders merge
 * the resolved placeables after the originals with Union, while single-placeable expanders return
 * only what the resolver found. The only state is two static references, each read once when the
 * type initializes; the edit check runs again on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Domain;
using View.Views;

/// <summary>
/// Holds no per-instance state: every expander and resolver is static and works through the two
/// shared fields below.
/// </summary>
internal class PlaceableGroupExpander
{
	/// <summary>
	/// Captured once by the static initializer, so a later reassignment of AppBootstrap.Session is
	/// not seen here; each expander calls one of this controller's edit checks on every call.
	/// </summary>
	private static MapSettingsController mapSettings = AppBootstrap.Session;

	/// <summary>
	/// Also captured once at type initialization; every resolver sends its flattened guid list to
	/// this controller for the lookup.
	/// </summary>
	private static PlacementController mapCanvas = View.Views.ViewModelMaster.MapCanvasViewModel;

	public static List<Model.Domain.Placeable> ExpandPlaceableListWithGroups(List<Model.Domain.Placeable> placeables)
	{
		// When the property is false, the caller's own list instance is returned, not a copy, so
		// changes to the result also change the input.
		if (!mapSettings.CanEditMap)
		{
			return placeables;
		}
		// Groups are collected for the whole list in one call, so one group that several input
		// placeables share is handled by a single GetAll result, not once per placeable.
		List<Model.Domain.PlaceableGroup> list = Model.Domain.PlaceableGroup.GetAll(placeables);
		List<Model.Domain.Placeable> result;
		if (list.Any())
		{
			// Union keeps the originals first, then adds resolved placeables not yet present, and
			// drops repeats by default equality. Example: input [A, B], A's group resolves to [A,
			// C], result [A, B, C]. The Any check above means the resolver never gets an empty
			// list here, so it never returns null into Union.
			result = placeables.Union(GroupElementIdsToPlaceables(list)).ToList();
		}
		else
		{
			// With no groups found, the same instance is returned untouched, and any duplicates
			// already in it stay.
			result = placeables;
		}
		return result;
	}

	public static List<Model.Domain.Placeable> GroupMembersToPlaceables(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		// Null or empty input gives null, not an empty list; every expander here checks Any first,
		// but other callers must handle the null.
		if (groups == null || !groups.Any())
		{
			return null;
		}
		// AddRange keeps every guid in group order and removes none, so a guid listed in two
		// groups is passed to the lookup twice.
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		// Resolves the flattened guids through FindPlaceablesByGuids; the resolvers differ only in
		// which of the two canvas lookups they call.
		return mapCanvas.FindPlaceablesByGuids(list);
	}

	public static List<Model.Domain.Placeable> GroupMemberIdsToPlaceables(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		// Same flattening as above, but the guids go to FindPlaceablesByIds.
		return mapCanvas.FindPlaceablesByIds(list);
	}

	public static List<Model.Domain.Placeable> GroupMembersToPlaceableList(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByGuids(list);
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableToGroupMembers(Model.Domain.Placeable placeable)
	{
		// Gate for this expander is ReadCanEditMapFinal; when it is false the caller gets a new
		// one-element list holding just the given placeable.
		if (!mapSettings.ReadCanEditMapFinal())
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// The result is the lookup's output alone, so the given placeable appears in it only
			// if the lookup returns it among its group's members.
			result = GroupItemsToPlaceables(all);
		}
		else
		{
			// An ungrouped placeable still comes back wrapped in a new list, so callers can treat
			// single and grouped cases alike.
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	public static List<Model.Domain.Placeable> GroupMembersToCanvasPlaceables(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByGuids(list);
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableToGroupMemberIds(Model.Domain.Placeable placeable)
	{
		// Gated by ReadCanEditMapOverride instead of the plain CanEditMap property.
		if (!mapSettings.ReadCanEditMapOverride())
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// Members resolve through FindPlaceablesByGuids via GroupItemsToCanvasItems.
			result = GroupItemsToCanvasItems(all);
		}
		else
		{
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableToGroupItems(Model.Domain.Placeable placeable)
	{
		// Reads the CanEditMap property directly, the same gate as ExpandPlaceableListWithGroups.
		if (!mapSettings.CanEditMap)
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// Resolution goes through GroupElementsResolved, a guid lookup.
			result = GroupElementsResolved(all);
		}
		else
		{
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableListWithGroupMembers(List<Model.Domain.Placeable> placeables)
	{
		// Gated by the ReadCanEditMap method; a false result returns the caller's list instance
		// unchanged.
		if (!mapSettings.ReadCanEditMap())
		{
			return placeables;
		}
		List<Model.Domain.PlaceableGroup> list = Model.Domain.PlaceableGroup.GetAll(placeables);
		List<Model.Domain.Placeable> result;
		if (list.Any())
		{
			// Group members are resolved by id through GroupIdsToPlaceables before the Union
			// merge.
			result = placeables.Union(GroupIdsToPlaceables(list)).ToList();
		}
		else
		{
			result = placeables;
		}
		return result;
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableToGroupContents(Model.Domain.Placeable placeable)
	{
		// ReadCanEditMapAlt is the gate here.
		if (!mapSettings.ReadCanEditMapAlt())
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// GroupElementIdsResolved resolves members through FindPlaceablesByIds.
			result = GroupElementIdsResolved(all);
		}
		else
		{
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	public static List<Model.Domain.Placeable> GroupItemsToPlaceables(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByGuids(list);
	}

	public static List<Model.Domain.Placeable> GroupItemIdsToPlaceables(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		// Id-based lookup; ExpandPlaceableToGroupMembersById, ExpandPlaceableToCanvasGroups,
		// ExpandPlaceableToGroupIds and ExpandPlaceableListWithGroupMemberSet resolve through this
		// method.
		return mapCanvas.FindPlaceablesByIds(list);
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableListWithGroupItems(List<Model.Domain.Placeable> placeables)
	{
		// ReadCanEditMap gate; the list is returned as given when it fails.
		if (!mapSettings.ReadCanEditMap())
		{
			return placeables;
		}
		List<Model.Domain.PlaceableGroup> list = Model.Domain.PlaceableGroup.GetAll(placeables);
		List<Model.Domain.Placeable> result;
		if (list.Any())
		{
			// Merges with Union after a guid-based lookup, so originals keep their order and
			// positions.
			result = placeables.Union(GroupItemsToCanvasItems(list)).ToList();
		}
		else
		{
			result = placeables;
		}
		return result;
	}

	/// <summary>
	/// Guid-based resolver used by ExpandPlaceableToGroupMemberIds and
	/// ExpandPlaceableListWithGroupItems.
	/// </summary>
	public static List<Model.Domain.Placeable> GroupItemsToCanvasItems(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByGuids(list);
	}

	public static List<Model.Domain.Placeable> GroupItemsToPlaceableSet(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByGuids(list);
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableListWithGroupContents(List<Model.Domain.Placeable> placeables)
	{
		// ReadCanEditMap gate, as in ExpandPlaceableListWithGroupRecords, which also resolves
		// through GroupMembersToCanvasPlaceables.
		if (!mapSettings.ReadCanEditMap())
		{
			return placeables;
		}
		List<Model.Domain.PlaceableGroup> list = Model.Domain.PlaceableGroup.GetAll(placeables);
		List<Model.Domain.Placeable> result;
		if (list.Any())
		{
			// Guid lookup through GroupMembersToCanvasPlaceables, then Union with the originals.
			result = placeables.Union(GroupMembersToCanvasPlaceables(list)).ToList();
		}
		else
		{
			result = placeables;
		}
		return result;
	}

	/// <summary>
	/// Guid-based resolver used by ExpandPlaceableListWithGroupElements, ExpandPlaceableToGroupSet
	/// and ExpandPlaceableListWithGroupMemberIds.
	/// </summary>
	public static List<Model.Domain.Placeable> GroupContentsToPlaceables(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByGuids(list);
	}

	public static List<Model.Domain.Placeable> GroupContentIdsToPlaceables(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByIds(list);
	}

	/// <summary>
	/// CanEditMap property gate; the fallback is a new single-element list.
	/// </summary>
	public static List<Model.Domain.Placeable> ExpandPlaceableToGroupPlaceables(Model.Domain.Placeable placeable)
	{
		if (!mapSettings.CanEditMap)
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// Members resolve by id through GroupElementIdsToPlaceables.
			result = GroupElementIdsToPlaceables(all);
		}
		else
		{
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableToGroupElements(Model.Domain.Placeable placeable)
	{
		// ReadCanEditMap gate for the single-placeable case.
		if (!mapSettings.ReadCanEditMap())
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// Id lookup via GroupElementIdsResolved, as in ExpandPlaceableToGroupContents, though
			// that method is gated by ReadCanEditMapAlt.
			result = GroupElementIdsResolved(all);
		}
		else
		{
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableToGroupItemIds(Model.Domain.Placeable placeable)
	{
		// ReadCanEditMapOverride gate.
		if (!mapSettings.ReadCanEditMapOverride())
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// GroupMembersResolved resolves by id, unlike ExpandPlaceableToGroupMemberIds, which
			// shares this gate but resolves by guid.
			result = GroupMembersResolved(all);
		}
		else
		{
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	/// <summary>
	/// Id-based resolver used by three list expanders before their Union merge.
	/// </summary>
	public static List<Model.Domain.Placeable> GroupIdsToPlaceables(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByIds(list);
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableToGroupMembersById(Model.Domain.Placeable placeable)
	{
		// ReadCanEditMapFlag is the gate; no other expander here uses it.
		if (!mapSettings.ReadCanEditMapFlag())
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// Id lookup through GroupItemIdsToPlaceables.
			result = GroupItemIdsToPlaceables(all);
		}
		else
		{
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	/// <summary>
	/// Gated by ReadUnlockedAndEditable rather than a CanEditMap read. When it is false, the list is
	/// returned untouched.
	/// </summary>
	public static List<Model.Domain.Placeable> ExpandPlaceableListWithGroupElements(List<Model.Domain.Placeable> placeables)
	{
		// A false result returns the caller's list instance itself.
		if (!mapSettings.ReadUnlockedAndEditable())
		{
			return placeables;
		}
		List<Model.Domain.PlaceableGroup> list = Model.Domain.PlaceableGroup.GetAll(placeables);
		List<Model.Domain.Placeable> result;
		if (list.Any())
		{
			// Guid lookup via GroupContentsToPlaceables, then Union keeps originals first and
			// drops repeats.
			result = placeables.Union(GroupContentsToPlaceables(list)).ToList();
		}
		else
		{
			result = placeables;
		}
		return result;
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableToGroupEntries(Model.Domain.Placeable placeable)
	{
		// ReadCanEditMapFinal gate, shared with ExpandPlaceableToGroupMembers and
		// ExpandPlaceableToGroupRecords.
		if (!mapSettings.ReadCanEditMapFinal())
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// GroupMemberIdsToPlaceables resolves by id.
			result = GroupMemberIdsToPlaceables(all);
		}
		else
		{
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableToGroupSet(Model.Domain.Placeable placeable)
	{
		// CanEditMap property gate.
		if (!mapSettings.CanEditMap)
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// Guid lookup through GroupContentsToPlaceables; the placeable itself is in the result
			// only if the lookup returns it.
			result = GroupContentsToPlaceables(all);
		}
		else
		{
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	public static List<Model.Domain.Placeable> GroupContentsResolved(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByGuids(list);
	}

	/// <summary>
	/// The public constructor takes no arguments and does nothing; instances add no behaviour
	/// beyond the static members.
	/// </summary>
	public PlaceableGroupExpander()
	{
	}

	public static List<Model.Domain.Placeable> GroupContentIdsResolved(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByIds(list);
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableListWithGroupItemSet(List<Model.Domain.Placeable> placeables)
	{
		// ReadCanEditMapAlt gate for a list expander.
		if (!mapSettings.ReadCanEditMapAlt())
		{
			return placeables;
		}
		List<Model.Domain.PlaceableGroup> list = Model.Domain.PlaceableGroup.GetAll(placeables);
		List<Model.Domain.Placeable> result;
		if (list.Any())
		{
			// Members resolve by guid through GroupItemsToPlaceables before the Union merge.
			result = placeables.Union(GroupItemsToPlaceables(list)).ToList();
		}
		else
		{
			result = placeables;
		}
		return result;
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableListWithGroupIds(List<Model.Domain.Placeable> placeables)
	{
		// ReadCanEditMap gate; the same resolver as ExpandPlaceableListWithGroups, which is gated
		// by the CanEditMap property instead.
		if (!mapSettings.ReadCanEditMap())
		{
			return placeables;
		}
		List<Model.Domain.PlaceableGroup> list = Model.Domain.PlaceableGroup.GetAll(placeables);
		List<Model.Domain.Placeable> result;
		if (list.Any())
		{
			// Id lookup via GroupElementIdsToPlaceables, then Union.
			result = placeables.Union(GroupElementIdsToPlaceables(list)).ToList();
		}
		else
		{
			result = placeables;
		}
		return result;
	}

	public static List<Model.Domain.Placeable> GroupElementsToPlaceables(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByGuids(list);
	}

	public static List<Model.Domain.Placeable> GroupElementIdsToPlaceables(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		// Id-based resolver used by ExpandPlaceableListWithGroups, ExpandPlaceableListWithGroupIds
		// and ExpandPlaceableToGroupPlaceables.
		return mapCanvas.FindPlaceablesByIds(list);
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableListWithGroupEntries(List<Model.Domain.Placeable> placeables)
	{
		// ReadCanEditMapFinal gate; the only list expander that uses it.
		if (!mapSettings.ReadCanEditMapFinal())
		{
			return placeables;
		}
		List<Model.Domain.PlaceableGroup> list = Model.Domain.PlaceableGroup.GetAll(placeables);
		List<Model.Domain.Placeable> result;
		if (list.Any())
		{
			// Id lookup through GroupIdsToPlaceables, merged after the originals.
			result = placeables.Union(GroupIdsToPlaceables(list)).ToList();
		}
		else
		{
			result = placeables;
		}
		return result;
	}

	public static List<Model.Domain.Placeable> GroupElementsResolved(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByGuids(list);
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableToCanvasGroups(Model.Domain.Placeable placeable)
	{
		// ReadCanEditMapOverride gate.
		if (!mapSettings.ReadCanEditMapOverride())
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// Members resolve by id through GroupItemIdsToPlaceables.
			result = GroupItemIdsToPlaceables(all);
		}
		else
		{
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableToGroupIds(Model.Domain.Placeable placeable)
	{
		// ReadCanEditMap gate; the wrapped single-element list is the fallback in both branches
		// below.
		if (!mapSettings.ReadCanEditMap())
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// Same id resolver as ExpandPlaceableToCanvasGroups, which is gated by
			// ReadCanEditMapOverride instead.
			result = GroupItemIdsToPlaceables(all);
		}
		else
		{
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	public static List<Model.Domain.Placeable> GroupElementIdsResolved(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByIds(list);
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableListWithGroupRecords(List<Model.Domain.Placeable> placeables)
	{
		// ReadCanEditMap gate.
		if (!mapSettings.ReadCanEditMap())
		{
			return placeables;
		}
		List<Model.Domain.PlaceableGroup> list = Model.Domain.PlaceableGroup.GetAll(placeables);
		List<Model.Domain.Placeable> result;
		if (list.Any())
		{
			// Guid lookup through GroupMembersToCanvasPlaceables, then Union with the input.
			result = placeables.Union(GroupMembersToCanvasPlaceables(list)).ToList();
		}
		else
		{
			result = placeables;
		}
		return result;
	}

	public static List<Model.Domain.Placeable> GroupMembersResolved(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		return mapCanvas.FindPlaceablesByIds(list);
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableListWithCanvasGroups(List<Model.Domain.Placeable> placeables)
	{
		// ReadCanEditMapAlt gate.
		if (!mapSettings.ReadCanEditMapAlt())
		{
			return placeables;
		}
		List<Model.Domain.PlaceableGroup> list = Model.Domain.PlaceableGroup.GetAll(placeables);
		List<Model.Domain.Placeable> result;
		if (list.Any())
		{
			// Id lookup through GroupIdsToPlaceables before merging.
			result = placeables.Union(GroupIdsToPlaceables(list)).ToList();
		}
		else
		{
			result = placeables;
		}
		return result;
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableListWithGroupMemberIds(List<Model.Domain.Placeable> placeables)
	{
		// ReadCanEditMap gate for this list expander.
		if (!mapSettings.ReadCanEditMap())
		{
			return placeables;
		}
		List<Model.Domain.PlaceableGroup> list = Model.Domain.PlaceableGroup.GetAll(placeables);
		List<Model.Domain.Placeable> result;
		if (list.Any())
		{
			// Guid lookup through GroupContentsToPlaceables, then Union keeps originals first.
			result = placeables.Union(GroupContentsToPlaceables(list)).ToList();
		}
		else
		{
			result = placeables;
		}
		return result;
	}

	public static List<Model.Domain.Placeable> ExpandPlaceableToGroupRecords(Model.Domain.Placeable placeable)
	{
		// ReadCanEditMapFinal gate.
		if (!mapSettings.ReadCanEditMapFinal())
		{
			return new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		List<Model.Domain.PlaceableGroup> all = Model.Domain.PlaceableGroup.GetAll(placeable);
		List<Model.Domain.Placeable> result;
		if (all.Any())
		{
			// Guid lookup via GroupMembersToCanvasPlaceables; an empty lookup result yields an
			// empty list, not the given placeable.
			result = GroupMembersToCanvasPlaceables(all);
		}
		else
		{
			result = new List<Model.Domain.Placeable>
			{
				placeable
			};
		}
		return result;
	}

	/// <summary>
	/// Gated by ReadUnlockedAndEditable. Members are resolved by id.
	/// </summary>
	public static List<Model.Domain.Placeable> ExpandPlaceableListWithGroupMemberSet(List<Model.Domain.Placeable> placeables)
	{
		if (!mapSettings.ReadUnlockedAndEditable())
		{
			return placeables;
		}
		List<Model.Domain.PlaceableGroup> list = Model.Domain.PlaceableGroup.GetAll(placeables);
		List<Model.Domain.Placeable> result;
		if (list.Any())
		{
			// Union drops repeats, so an input placeable that its group's lookup also returns
			// appears only once, in its original position.
			result = placeables.Union(GroupItemIdsToPlaceables(list)).ToList();
		}
		else
		{
			result = placeables;
		}
		return result;
	}

	public static List<Model.Domain.Placeable> GroupEntriesToPlaceables(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		// Id-based resolver; it follows the same flattening and null-on-empty rule as every other
		// resolver here.
		return mapCanvas.FindPlaceablesByIds(list);
	}

	public static List<Model.Domain.Placeable> GroupEntryIdsToPlaceables(IEnumerable<Model.Domain.PlaceableGroup> groups)
	{
		if (groups == null || !groups.Any())
		{
			return null;
		}
		List<System.Guid> list = new List<System.Guid>();
		foreach (Model.Domain.PlaceableGroup group in groups)
		{
			list.AddRange(group.Items);
		}
		// Id lookup over the flattened guids, with repeats kept when groups overlap.
		return mapCanvas.FindPlaceablesByIds(list);
	}
}
