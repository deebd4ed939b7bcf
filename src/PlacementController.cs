/*
 * Turns pointer movement and menu choices into placement previews on an isometric grid, and
 * commits those previews as placed map pieces. The tool menus decide which template is active.
 * SetPointerPosition stores the pointer and UpdatePreview builds a single, line or rectangle
 * preview; line and rectangle previews need a recorded drag start. Preview pieces enter a
 * candidate set through the class's own PreviewUpdated, PreviewRemoved and PreviewCleared
 * handlers, and CommitUserCreatedPlaceables moves that set into the placed list, the position
 * indexes and the undo history. The corner and center indexes are static, so all instances share
 * them, and DeletePlaceables takes pieces back out of them.
 */
using System.Linq;
using UnityEngine;

public class PlacementController : NotifyingModel
{
    /// <summary>
    /// Raw, unsnapped pointer coordinates from SetPointerPosition. Single previews are built from
    /// these; snapping happens later, in UpdatePreview and CreatePreviewPlaceable.
    /// </summary>
    private Vector2 pointerPosition;
    
    /// <summary>
    /// The SelectedSubMenu of this menu decides which of the four menus below is active and which
    /// one SelectedTemplate reads from.
    /// </summary>
    private ToolsMenuViewModel toolsMenu;
    
    private PlaceableTreeBrowser buildMenu;
    
    /// <summary>
    /// In adjust mode this menu holds a selection of placed pieces rather than a template, and
    /// while it is active UpdatePreview shows no preview.
    /// </summary>
    private SelectionManager adjustMenu;
    
    private PlaceableListBrowser decorateMenu;
    
    private PlaceableFilterBrowser summonMenu;
    
    private UndoRedoManager undoRedo;
    
    /// <summary>
    /// Committed pieces in commit order. Only CommitUserCreatedPlaceables adds to this list and
    /// only DeletePlaceables removes from it.
    /// </summary>
    private readonly System.Collections.Generic.List<Model.Domain.Placeable> placeables;
    
    /// <summary>
    /// The current preview candidates, which a commit turns into placed pieces. The class's own
    /// preview handlers keep this set in step with the preview, and a commit also drops replaced
    /// pieces from it and then empties it.
    /// </summary>
    private System.Collections.Generic.HashSet<Model.Domain.Placeable> userCreatedPlaceables;
    
    /// <summary>
    /// Static, so all instances share it. Center-snapped pieces are keyed by snapped grid position
    /// with one piece per key, and a later commit at the same key overwrites the entry.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<Vector2, Model.Domain.Placeable> centerPlaceablesByPosition;
    
    /// <summary>
    /// Reverse of the center index. OnPlaceablePropertyChanged needs it to find a piece's old key
    /// after SnappedPosition already holds the new value.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<Model.Domain.Placeable, Vector2> centerPositionsByPlaceable;
    
    /// <summary>
    /// Walls and joints keyed by snapped corner position. Line previews, joint building and commit
    /// replacement checks all read this index.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<Vector2, Model.Domain.Placeable> cornerPlaceablesByPosition;
    
    /// <summary>
    /// Reverse of the corner index, used the same way as the center reverse map.
    /// </summary>
    private static readonly System.Collections.Generic.Dictionary<Model.Domain.Placeable, Vector2> cornerPositionsByPlaceable;
    
    /// <summary>
    /// The snapped position where the current line or rectangle drag began. It is null when no drag
    /// is active, and UpdatePreview then builds a single-piece preview.
    /// </summary>
    private Vector2? dragStartPosition;
    
    /// <summary>
    /// Rectangle size in cells from the previous pass, compared with the new size so only the
    /// changed cells are added or removed. ResetDrag sets it to zero.
    /// </summary>
    private Vector2 lastRectangleSize;
    
    /// <summary>
    /// Per-axis sign of the previous rectangle. Null forces the next rectangle pass to rebuild
    /// everything.
    /// </summary>
    private Vector2? lastRectangleDirection;
    
    /// <summary>
    /// Snapped pointer position from the last recompute. UpdatePreview skips work while it is
    /// unchanged, and StartDrag copies it as the drag start.
    /// </summary>
    private Vector2 lastSnappedPosition;
    
    /// <summary>
    /// Mirror flag from the last recompute. A change resets any drag.
    /// </summary>
    private bool lastMirror;
    
    /// <summary>
    /// Set by CancelDragIfActive and RefreshPreview so that UpdatePreview rebuilds even when the
    /// pointer and mirror flag are unchanged.
    /// </summary>
    private bool forceRefresh;
    
    /// <summary>
    /// Preview size in cells for the size properties. It is null whenever no line or rectangle is
    /// being shown.
    /// </summary>
    private int? sizeX;
    
    private int? sizeY;
    
    /// <summary>
    /// Holds the center index and then the corner index, built once in the static constructor. The
    /// list holds the same dictionary objects, so it sees every later change to them.
    /// </summary>
    public static System.Collections.Generic.List<System.Collections.Generic.Dictionary<Vector2, Model.Domain.Placeable>> positionIndexes;
    
    private MapSettingsController mapSettings;
    
    /// <summary>
    /// Holds the committing flag passed to the latest ShowPreviewPlaceables call. For AddPlaceables
    /// and SetPlaceables this equals recordUndo.
    /// </summary>
    private bool isCommitting;
    
    /// <summary>
    /// Starts true, so no preview is built until a caller unblocks it. The constructor's first
    /// UpdatePreview call relies on this.
    /// </summary>
    private bool isPreviewBlocked = true;
    
    /// <summary>
    /// Placed characters, kept in step with placeables by commits and deletions.
    /// </summary>
    private System.Collections.Generic.HashSet<Model.Domain.PlaceableCharacter> characters = new System.Collections.Generic.HashSet<Model.Domain.PlaceableCharacter>();
    
    /// <summary>
    /// Preview pieces keyed by full draw position, so a piece shown later at the same position
    /// replaces the earlier entry. Rectangle updates look cells up here to remove them.
    /// </summary>
    private readonly System.Collections.Generic.Dictionary<Vector3, Model.Domain.Placeable> previewPlaceablesByPosition = new System.Collections.Generic.Dictionary<Vector3, Model.Domain.Placeable>();
    
    /// <summary>
    /// Raised after a commit has indexed and listed the new pieces, and before replaced pieces are
    /// deleted.
    /// </summary>
    public event System.EventHandler<System.EventArgs> Finalized;
    
    public event System.EventHandler<System.EventArgs> PreviewCleared;
    
    /// <summary>
    /// Raised with a copy of the deleted pieces after they have left the lists and indexes.
    /// </summary>
    public event System.EventHandler<ValueEventArgs<System.Collections.Generic.List<Model.Domain.Placeable>>> PlaceablesRemoved;
    
    public event System.EventHandler<ValueEventArgs<System.Collections.Generic.List<Model.Domain.Placeable>>> PreviewUpdated;
    
    public event System.EventHandler<ValueEventArgs<System.Collections.Generic.List<Model.Domain.Placeable>>> PreviewRemoved;
    
    public PlacementController()
            : base()
    {
        this.placeables = new System.Collections.Generic.List<Model.Domain.Placeable>();
        this.userCreatedPlaceables = new System.Collections.Generic.HashSet<Model.Domain.Placeable>();
        this.toolsMenu = View.Views.ViewModelMaster.ToolsMenuViewModel;
        // Every menu change event goes to OnMenuChanged, so any change of tool or selection resets
        // the drag and rebuilds menu activity and the preview.
        this.toolsMenu.Changed += new System.EventHandler(this.OnMenuChanged);
        this.adjustMenu = View.Views.ViewModelMaster.AdjustMenuViewModel;
        this.adjustMenu.SelectionChanged += new System.EventHandler<System.EventArgs>(this.OnMenuChanged);
        this.buildMenu = View.Views.ViewModelMaster.BuildMenuViewModel;
        this.buildMenu.SelectionChanged += new System.EventHandler(this.OnMenuChanged);
        this.decorateMenu = View.Views.ViewModelMaster.DecorateMenuViewModel;
        this.decorateMenu.SelectionChanged += new System.EventHandler(this.OnMenuChanged);
        this.summonMenu = View.Views.ViewModelMaster.SummonMenuViewModel;
        this.summonMenu.SelectionChanged += new System.EventHandler(this.OnMenuChanged);
        this.undoRedo = View.Views.ViewModelMaster.UndoRedoViewModel;
        // Runs before this class's own preview handlers and mapSettings are set. That works only
        // because isPreviewBlocked starts true: UpdatePreview then takes its clearing branch and
        // never reads mapSettings.
        this.OnMenuChanged(this, null);
        // These handlers keep userCreatedPlaceables matching the preview, so they must be attached
        // before any preview is shown.
        this.PreviewUpdated += new System.EventHandler<ValueEventArgs<System.Collections.Generic.List<Model.Domain.Placeable>>>(this.OnPreviewUpdated);
        this.PreviewCleared += new System.EventHandler<System.EventArgs>(this.OnPreviewCleared);
        this.PreviewRemoved += new System.EventHandler<ValueEventArgs<System.Collections.Generic.List<Model.Domain.Placeable>>>(this.OnPreviewRemoved);
        this.mapSettings = AppBootstrap.Session;
        // A lock change switches the BuildOrSummon submenu between the build menu and the summon
        // menu.
        this.mapSettings.IsLocked.ValueSet += new System.EventHandler(this.OnLockChanged);
    }
    
    static PlacementController()
    {
        PlacementController.centerPlaceablesByPosition = new System.Collections.Generic.Dictionary<Vector2, Model.Domain.Placeable>();
        PlacementController.centerPositionsByPlaceable = new System.Collections.Generic.Dictionary<Model.Domain.Placeable, Vector2>();
        PlacementController.cornerPlaceablesByPosition = new System.Collections.Generic.Dictionary<Vector2, Model.Domain.Placeable>();
        PlacementController.cornerPositionsByPlaceable = new System.Collections.Generic.Dictionary<Model.Domain.Placeable, Vector2>();
        // The center index comes first and the corner index second; this is the order that readers
        // of positionIndexes see.
        System.Collections.Generic.List<System.Collections.Generic.Dictionary<Vector2, Model.Domain.Placeable>> dictsToQuery = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<Vector2, Model.Domain.Placeable>>();
        dictsToQuery.Add(PlacementController.centerPlaceablesByPosition);
        dictsToQuery.Add(PlacementController.cornerPlaceablesByPosition);
        PlacementController.positionIndexes = dictsToQuery;
    }
    
    /// <summary>
    /// Records each piece by its draw position, overwriting any entry already there, then raises
    /// PreviewUpdated. The class's own handler adds the pieces to the candidate set that a commit
    /// will place.
    /// </summary>
    private void ShowPreviewPlaceables(System.Collections.Generic.List<Model.Domain.Placeable> previewPlaceables, bool committing = true)
    {
        this.IsCommitting = committing;
        foreach (Model.Domain.Placeable previewPlaceable in previewPlaceables)
        {
            this.previewPlaceablesByPosition[previewPlaceable.Position] = previewPlaceable;
        }
        if (this.PreviewUpdated != null)
        {
            this.PreviewUpdated(this, new ValueEventArgs<System.Collections.Generic.List<Model.Domain.Placeable>>(previewPlaceables));
        }
    }
    
    /// <summary>
    /// Keeps the candidate set in step with RemovePreviewPlaceables, so cells dropped from a
    /// shrinking rectangle are not committed.
    /// </summary>
    private void OnPreviewRemoved(object sender, ValueEventArgs<System.Collections.Generic.List<Model.Domain.Placeable>> args)
    {
        foreach (Model.Domain.Placeable previewPlaceable in args.Value)
        {
            this.userCreatedPlaceables.Remove(previewPlaceable);
        }
    }
    
    /// <summary>
    /// Removes entries by each piece's draw position, so whichever piece currently sits at that
    /// position is the one removed from the map.
    /// </summary>
    private void RemovePreviewPlaceables(System.Collections.Generic.List<Model.Domain.Placeable> previewPlaceables)
    {
        foreach (Model.Domain.Placeable previewPlaceable in previewPlaceables)
        {
            this.previewPlaceablesByPosition.Remove(previewPlaceable.Position);
        }
        if (this.PreviewRemoved != null)
        {
            this.PreviewRemoved(this, new ValueEventArgs<System.Collections.Generic.List<Model.Domain.Placeable>>(previewPlaceables));
        }
    }

    public System.Collections.Generic.List<Model.Domain.Placeable> AdjustSelection
    {
        get
        {
            // The getter returns null outside adjust mode, while the setter writes through in any
            // mode.
            if (!this.adjustMenu.IsActive)
            {
                return null;
            }
            return this.adjustMenu.Selection;
        }
        set
        {
            this.adjustMenu.Selection = value;
        }
    }
    
    public bool IsPreviewBlocked
    {
        get
        {
            return this.isPreviewBlocked;
        }
        set
        {
            // Notifies and calls RefreshPreview only on an actual change. Blocking clears the
            // preview through the first branch of UpdatePreview.
            if (value != this.isPreviewBlocked)
            {
                this.isPreviewBlocked = value;
                this.RaisePropertyChanged("BlockPreview");
                this.RefreshPreview();
            }
        }
    }
    
    public bool IsAdjusting
    {
        get
        {
            return this.adjustMenu.IsActive;
        }
    }
    
    public bool IsCommitting
    {
        get
        {
            return this.isCommitting;
        }
        private set
        {
            this.isCommitting = value;
        }
    }

    public System.Nullable<int> SizeY
    {
        get
        {
            return this.sizeY;
        }
        set
        {
            // Notifies only on change, so the repeated assignments made on every preview pass do
            // not raise the event each time.
            if (value != this.sizeY)
            {
                this.sizeY = value;
                this.RaisePropertyChanged("PlacementSizeY");
            }
        }
    }
    
    public System.Nullable<int> SizeX
    {
        get
        {
            return this.sizeX;
        }
        set
        {
            // Notifies only on change, the same as SizeY.
            if (value != this.sizeX)
            {
                this.sizeX = value;
                this.RaisePropertyChanged("PlacementSizeX");
            }
        }
    }

    private void OnPlaceablePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        // Only snapped-position changes matter here. Commit subscribes each indexed piece, so the
        // piece is expected in the reverse map; the dictionary indexer throws KeyNotFoundException
        // otherwise.
        if (args.PropertyName == "SnappedPosition")
        {
            Model.Domain.Placeable placeable = (Model.Domain.Placeable)sender;
            // Walls and joints move within the corner index, and other center-snapped pieces move
            // within the center index. The old key comes from the reverse map because
            // SnappedPosition already holds the new value.
            if (placeable.Template.Type == Model.Enums.PlaceableType.Wall || placeable.Template.Type == Model.Enums.PlaceableType.Joint)
            {
                Vector2 key = PlacementController.cornerPositionsByPlaceable[placeable];
                PlacementController.cornerPlaceablesByPosition.Remove(key);
                PlacementController.cornerPlaceablesByPosition[placeable.SnappedPosition] = placeable;
                PlacementController.cornerPositionsByPlaceable[placeable] = placeable.SnappedPosition;
                return;
            }
            if (placeable.Template.SnapType == Model.Enums.SnapType.Center)
            {
                Vector2 key = PlacementController.centerPositionsByPlaceable[placeable];
                PlacementController.centerPlaceablesByPosition.Remove(key);
                PlacementController.centerPlaceablesByPosition[placeable.SnappedPosition] = placeable;
                PlacementController.centerPositionsByPlaceable[placeable] = placeable.SnappedPosition;
            }
        }
    }
    
    private void OnLockChanged(object sender, System.EventArgs args)
    {
        // Only re-evaluates which menus are active. Unlike OnMenuChanged, it does not reset the
        // drag or rebuild the preview itself.
        this.UpdateMenuActivity();
    }
    
    private void OnMenuChanged(object sender, System.EventArgs args)
    {
        // The drag is dropped first so a line or rectangle is not continued with another template.
        // Menu activity is set next so the adjust check in UpdatePreview reads the new mode.
        this.ResetDrag();
        this.UpdateMenuActivity();
        this.RaisePropertyChanged("SelectedPlaceable");
        this.RaisePropertyChanged("SelectedPlaceableTemplate");
        this.UpdatePreview();
    }

    private void OnPreviewCleared(object sender, System.EventArgs args)
    {
        // Emptying the candidate set here keeps ClearPreview and commits from placing stale
        // pieces.
        this.userCreatedPlaceables.Clear();
    }
    
    private void OnPreviewUpdated(object sender, ValueEventArgs<System.Collections.Generic.List<Model.Domain.Placeable>> args)
    {
        // HashSet membership is by reference, so re-showing the same piece object adds it only
        // once.
        foreach (Model.Domain.Placeable userCreatedPlaceable in args.Value)
        {
            this.userCreatedPlaceables.Add(userCreatedPlaceable);
        }
    }
    
    /// <summary>
    /// Walks along the diagonal, moving x by TileWidth toward end.x and y by TileHeight with the
    /// same sign, or the opposite sign when mirrored. Only end.x sets the length and direction;
    /// end.y is not read. For example, end.x three tile widths right of start.x with no mirror
    /// gives count 4 and tiles at offsets 0 to 3 on both axes.
    /// </summary>
    private System.Collections.Generic.List<Model.Domain.Placeable> CreateLinePlaceables(Vector2 start, Vector2 end, Model.Domain.PlaceableTemplate template)
    {
        System.Collections.Generic.List<Model.Domain.Placeable> list = new System.Collections.Generic.List<Model.Domain.Placeable>();
        int stepX = (start.x > end.x) ? -1 : 1;
        int stepY = (!this.SelectedTemplate.Mirror) ? stepX : (-1 * stepX);
        int count = this.GetLineLength(start, end) + 1;
        for (int i = 0; i < count; i++)
        {
            float x = start.x + i * IsoPlacementMath.TileWidth * stepX;
            float y = start.y + i * IsoPlacementMath.TileHeight * stepY;
            Model.Domain.Placeable placeable = this.CreatePreviewPlaceable(x, y, template, null, null);
            // CreatePreviewPlaceable returns null only for a null template.
            if (placeable != null)
            {
                // A tile whose corner is already held is left out only when the existing piece has
                // the same mirror, a z at least as large and the same placement type. Otherwise
                // the tile is shown, and a commit may replace the existing piece.
                if (PlacementController.cornerPlaceablesByPosition.ContainsKey(placeable.SnappedPosition))
                {
                    Model.Domain.Placeable existing = PlacementController.cornerPlaceablesByPosition[placeable.SnappedPosition];
                    if (existing.Mirror != placeable.Mirror || existing.Position.z < placeable.Position.z || existing.Template.PlacementType != template.PlacementType)
                    {
                        list.Add(placeable);
                    }
                }
                else
                {
                    list.Add(placeable);
                }
                // Joints are built for every tile, whether or not the tile was added. This
                // overload also receives the pieces collected so far in this line, besides the
                // corner index.
                System.Collections.Generic.List<Model.Domain.Placeable> connectedJointPlaceables = WallJointBuilder.BuildWallJoints(placeable, template, list, PlacementController.cornerPlaceablesByPosition);
                if (connectedJointPlaceables != null)
                {
                    list.AddRange(connectedJointPlaceables);
                }
            }
        }
        // A mirrored line counts along Y and an unmirrored one along X. The other axis is 1, and
        // the tooltip shows the counted axis.
        this.SizeX = this.SelectedTemplate.Mirror ? 1 : count;
        this.SizeY = this.SelectedTemplate.Mirror ? count : 1;
        string message = this.SelectedTemplate.Mirror ? string.Format("Length: {0}", this.SizeY) : string.Format("Length: {0}", this.SizeX);
        View.Views.ToolTip.ShowToolTip(null, message, this, true);
        return list;
    }
    
    /// <summary>
    /// Updates the rectangle preview by adding and removing only the cells that changed since the
    /// previous pass, unless a full rebuild is needed.
    /// </summary>
    private void UpdateRectanglePreview(Vector2 start, Vector2 end, Model.Domain.PlaceableTemplate template)
    {
        System.Collections.Generic.List<Model.Domain.Placeable> added = new System.Collections.Generic.List<Model.Domain.Placeable>();
        System.Collections.Generic.List<Model.Domain.Placeable> removed = new System.Collections.Generic.List<Model.Domain.Placeable>();
        Vector2 isoStart = IsoPlacementMath.ToIsometric(start.x, start.y);
        Vector2 isoEnd = IsoPlacementMath.ToIsometric(end.x, end.y);
        // Steps are the isometric offset divided by StackStep. An offset of 2 steps in x and -1 in
        // y gives direction (1,-1) and size (3,2).
        Vector2 steps = new Vector2(Mathf.Round(isoEnd.x - isoStart.x) / IsoPlacementMath.StackStep, Mathf.Round(isoEnd.y - isoStart.y) / IsoPlacementMath.StackStep);
        Vector2 direction = new Vector2(System.Math.Sign(steps.x), System.Math.Sign(steps.y));
        Vector2 size = new Vector2(System.Math.Abs(steps.x) + 1f, System.Math.Abs(steps.y) + 1f);
        // The first pass, or a sign flip on either axis, rebuilds everything. An axis that was
        // zero and stays zero also matches, because 0 equals -0 as a float, so a one-row drag is
        // rebuilt on every pass.
        if (this.lastRectangleDirection == null || direction.x == this.lastRectangleDirection.Value.x * -1f || direction.y == this.lastRectangleDirection.Value.y * -1f)
        {
            this.RebuildRectanglePreview(start, end, template, ref added);
        }
        else
        {
            // Walks the union of the old and new rectangles from the fixed start. A zero axis
            // borrows the previous direction so the old cells on that axis can still be reached.
            Vector2 walkSize = new Vector2(System.Math.Max(size.x, this.lastRectangleSize.x), System.Math.Max(size.y, this.lastRectangleSize.y));
            Vector2 walkDirection = new Vector2((direction.x != 0f) ? direction.x : this.lastRectangleDirection.Value.x, (direction.y != 0f) ? direction.y : this.lastRectangleDirection.Value.y);
            for (int i = 0; i < walkSize.x; i++)
            {
                for (int j = 0; j < walkSize.y; j++)
                {
                    Vector2 isoPosition = new Vector2(isoStart.x + i * walkDirection.x * IsoPlacementMath.StackStep, isoStart.y + j * walkDirection.y * IsoPlacementMath.StackStep);
                    Vector2 cartesianPosition = IsoPlacementMath.FromIsometric(isoPosition.x, isoPosition.y);
                    // A cell is removed when it lies inside the old rectangle but outside the new
                    // one. With old size (3,2) and new size (2,2), the cells at i = 2 with j = 0
                    // and 1 are removed and nothing is added.
                    if (i >= size.x && j < this.lastRectangleSize.y || j >= size.y && i < this.lastRectangleSize.x)
                    {
                        Vector2 snappedPosition;
                        Vector2 stackingOffset;
                        // Finds the cell's preview entry by recomputing its draw position. A cell
                        // with no entry is skipped.
                        Vector3 key = IsoPlacementMath.ComputeDrawPosition(cartesianPosition.x, cartesianPosition.y, template, out snappedPosition, out stackingOffset, null, true);
                        if (this.previewPlaceablesByPosition.ContainsKey(key))
                        {
                            removed.Add(this.previewPlaceablesByPosition[key]);
                        }
                    }
                    // A cell is added when it lies inside the new rectangle but outside the old
                    // one. Old size (2,2) and new size (3,2) add the two cells at i = 2.
                    if (i >= this.lastRectangleSize.x && j < size.y || j >= this.lastRectangleSize.y && i < size.x)
                    {
                        added.Add(this.CreatePreviewPlaceable(cartesianPosition.x, cartesianPosition.y, template, null, null));
                    }
                }
            }
        }
        // Empty lists raise no events, so the candidate set is untouched when nothing changed.
        if (removed.Any<Model.Domain.Placeable>())
        {
            this.RemovePreviewPlaceables(removed);
        }
        if (added.Any<Model.Domain.Placeable>())
        {
            this.ShowPreviewPlaceables(added, true);
        }
        this.SizeX = (int)size.x;
        this.SizeY = (int)size.y;
        // The tooltip lists Y before X.
        string message = string.Format("Size: {0} x {1}", this.SizeY, this.SizeX);
        View.Views.ToolTip.ShowToolTip(null, message, this, true);
        // Stored for the next pass, to diff against or to detect a direction flip.
        this.lastRectangleSize = size;
        this.lastRectangleDirection = direction;
    }
    
    public void ClearAllPlaceables()
    {
        // Deletes from a copy because DeletePlaceables removes from placeables while it enumerates
        // its input; passing the live list would modify it during enumeration. Undo is not
        // recorded, and the history is then reset through ResetHistory.
        System.Collections.Generic.List<Model.Domain.Placeable> list = Enumerable.ToList<Model.Domain.Placeable>(this.placeables);
        this.characters.Clear();
        this.DeletePlaceables(list, false);
        this.undoRedo.ResetHistory();
    }
    
    public void DeleteAllPlaceablesSilently()
    {
        // Performs the same steps as ClearAllPlaceables.
        System.Collections.Generic.List<Model.Domain.Placeable> list = Enumerable.ToList<Model.Domain.Placeable>(this.placeables);
        this.characters.Clear();
        this.DeletePlaceables(list, false);
        this.undoRedo.ResetHistory();
    }
    
    public void DeleteAllPlaceables()
    {
        System.Collections.Generic.List<Model.Domain.Placeable> list = Enumerable.ToList<Model.Domain.Placeable>(this.placeables);
        this.characters.Clear();
        // Unlike the two methods above, this records the deletion for undo before calling
        // ClearAllHistory.
        this.DeletePlaceables(list, true);
        this.undoRedo.ClearAllHistory();
    }
    
    public System.Collections.Generic.List<Model.Domain.Placeable> GetTextPlaceablesNoAutoSize()
    {
        // The copy is shallow, so turning off AutoSize changes the placed text pieces themselves.
        // The returned list holds every placed piece, not only text.
        System.Collections.Generic.List<Model.Domain.Placeable> list = Enumerable.ToList<Model.Domain.Placeable>(this.placeables);
        foreach (Model.Domain.Placeable placeable in list)
        {
            if (placeable.Template.Type == Model.Enums.PlaceableType.Text)
            {
                ((Model.Domain.PlaceableText)placeable).AutoSize = false;
            }
        }
        return list;
    }
    
    public System.Collections.Generic.List<Model.Domain.Placeable> GetPlaceablesListNoAutoSize()
    {
        // Performs the same steps as GetTextPlaceablesNoAutoSize.
        System.Collections.Generic.List<Model.Domain.Placeable> list = Enumerable.ToList<Model.Domain.Placeable>(this.placeables);
        foreach (Model.Domain.Placeable placeable in list)
        {
            if (placeable.Template.Type == Model.Enums.PlaceableType.Text)
            {
                ((Model.Domain.PlaceableText)placeable).AutoSize = false;
            }
        }
        return list;
    }
    
    public System.Collections.Generic.List<Model.Domain.Placeable> FindPlaceablesByIds(System.Collections.Generic.IEnumerable<System.Guid> ids)
    {
        // Null ids give null rather than an empty list. Matches keep map order, and ids is
        // enumerated once per placed piece, so a lazy sequence is re-run each time.
        if (ids != null)
        {
            return Enumerable.ToList<Model.Domain.Placeable>(this.placeables.Where(placeable => ids.Contains(placeable.Id)));
        }
        return null;
    }
    
    public System.Collections.Generic.List<Model.Domain.Placeable> FindPlaceablesByGuids(System.Collections.Generic.IEnumerable<System.Guid> ids)
    {
        // Works the same way as FindPlaceablesByIds.
        if (ids != null)
        {
            return Enumerable.ToList<Model.Domain.Placeable>(this.placeables.Where(placeable => ids.Contains(placeable.Id)));
        }
        return null;
    }
    
    private void StartDrag()
    {
        // Uses the last snapped pointer position, so it depends on UpdatePreview having run for
        // the current pointer.
        this.dragStartPosition = new Vector2?(this.lastSnappedPosition);
    }
    
    public void CommitPendingIfAllowed()
    {
        // A Single template commits on any call. Line and rectangle templates commit only once a
        // drag has started.
        if (this.CanCommit())
        {
            this.CommitUserCreatedPlaceables(true, false);
        }
    }
    
    public void CommitIfDragging()
    {
        // Uses the same CanCommit test as CommitPendingIfAllowed.
        if (this.CanCommit())
        {
            this.CommitUserCreatedPlaceables(true, false);
        }
    }
    
    public void BeginDragIfAllowed()
    {
        // A drag starts only when none is active, a non-Single template is selected and previews
        // are not blocked.
        if (this.CanBeginDrag())
        {
            this.StartDrag();
        }
    }
    
    public void TryBeginDrag()
    {
        if (this.CanBeginDrag())
        {
            this.StartDrag();
        }
    }
    
    public void SetPointerPosition(float x, float y)
    {
        this.pointerPosition.x = x;
        this.pointerPosition.y = y;
        // UpdatePreview does nothing new unless the snapped cell, the mirror flag or forceRefresh
        // calls for it.
        this.UpdatePreview();
    }
    
    public void CancelDrag()
    {
        // Each call cancels one level: an active drag first, then the adjust selection, then the
        // selected template. IsAdjusting is checked before that last step because the template
        // setter throws in adjust mode.
        if (this.dragStartPosition.HasValue)
        {
            this.CancelDragIfActive();
        }
        else if (this.IsAdjusting)
        {
            this.AdjustSelection = null;
        }
        else
        {
            this.SelectedTemplate = null;
        }
        // After a drag cancel, forceRefresh is set, so this rebuilds the single preview at the
        // same cell.
        this.UpdatePreview();
    }
    
    public void DeletePlaceables(System.Collections.Generic.IEnumerable<Model.Domain.Placeable> placeablesToDelete, bool recordUndo = true)
    {
        // Null or empty input does nothing and raises no event. The input is enumerated several
        // times, so a lazy sequence must yield the same pieces each time.
        if (placeablesToDelete != null && Enumerable.Count<Model.Domain.Placeable>(placeablesToDelete) > 0)
        {
            if (recordUndo)
            {
                // The recorded Create-typed action holds a copy of the pieces and is stored before
                // anything is removed.
                this.undoRedo.RecordAction(new PlaceableUndoRedoAction(Model.Enums.UndoRedoActionType.Create, Enumerable.ToList<Model.Domain.Placeable>(placeablesToDelete), null));
            }
            foreach (Model.Domain.Placeable placeable in placeablesToDelete)
            {
                if (placeable.Template.Type == Model.Enums.PlaceableType.Wall || placeable.Template.Type == Model.Enums.PlaceableType.Joint)
                {
                    // The index entry is removed only if it still points at this piece. A newer
                    // piece committed at the same position, such as one that replaced this piece
                    // during a commit, keeps its entry.
                    if (PlacementController.cornerPlaceablesByPosition.ContainsKey(placeable.SnappedPosition) && PlacementController.cornerPlaceablesByPosition[placeable.SnappedPosition] == placeable)
                    {
                        PlacementController.cornerPlaceablesByPosition.Remove(placeable.SnappedPosition);
                    }
                    PlacementController.cornerPositionsByPlaceable.Remove(placeable);
                    // The reverse entry is gone, so a later move event from this piece would hit a
                    // missing key in OnPlaceablePropertyChanged; unsubscribing prevents that.
                    placeable.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OnPlaceablePropertyChanged);
                }
                else
                {
                    if (placeable.Template.SnapType == Model.Enums.SnapType.Center)
                    {
                        if (PlacementController.centerPlaceablesByPosition.ContainsKey(placeable.SnappedPosition) && PlacementController.centerPlaceablesByPosition[placeable.SnappedPosition] == placeable)
                        {
                            PlacementController.centerPlaceablesByPosition.Remove(placeable.SnappedPosition);
                        }
                        PlacementController.centerPositionsByPlaceable.Remove(placeable);
                        placeable.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.OnPlaceablePropertyChanged);
                    }
                }
                if (placeable.Template.Type == Model.Enums.PlaceableType.Character)
                {
                    Model.Domain.PlaceableCharacter placeableCharacter = placeable as Model.Domain.PlaceableCharacter;
                    if (placeableCharacter != null && this.characters.Contains(placeableCharacter))
                    {
                        this.characters.Remove(placeableCharacter);
                    }
                }
                // Pieces that were never placed are skipped here but still reported in
                // PlaceablesRemoved.
                if (this.placeables.Contains(placeable))
                {
                    this.placeables.Remove(placeable);
                }
            }
            if (this.adjustMenu.Selection != null)
            {
                // Deleted pieces are dropped from the adjust selection, which is assigned a new
                // list.
                this.adjustMenu.Selection = Enumerable.ToList<Model.Domain.Placeable>(Enumerable.Except<Model.Domain.Placeable>(this.adjustMenu.Selection, placeablesToDelete));
            }
            this.PlaceablesRemoved(this, new ValueEventArgs<System.Collections.Generic.List<Model.Domain.Placeable>>(Enumerable.ToList<Model.Domain.Placeable>(placeablesToDelete)));
        }
    }
    
    private void ResetDrag()
    {
        this.dragStartPosition = null;
        this.lastRectangleSize = Vector2.zero;
        this.lastRectangleDirection = null;
    }
    
    public void AddPlaceables(System.Collections.Generic.IEnumerable<Model.Domain.Placeable> newPlaceables, bool recordUndo = true, bool allowStacking = false)
    {
        // Sends the supplied pieces through the normal preview path. ClearPreview empties the
        // candidate set through PreviewCleared, ShowPreviewPlaceables fills it through
        // PreviewUpdated, and the commit places the pieces. Any preview that was showing is
        // discarded.
        this.ClearPreview();
        this.ShowPreviewPlaceables(Enumerable.ToList<Model.Domain.Placeable>(newPlaceables), recordUndo);
        this.CommitUserCreatedPlaceables(recordUndo, allowStacking);
    }
    
    public void SetPlaceables(System.Collections.Generic.IEnumerable<Model.Domain.Placeable> newPlaceables, bool recordUndo = true, bool allowStacking = false)
    {
        // Performs the same steps as AddPlaceables.
        this.ClearPreview();
        this.ShowPreviewPlaceables(Enumerable.ToList<Model.Domain.Placeable>(newPlaceables), recordUndo);
        this.CommitUserCreatedPlaceables(recordUndo, allowStacking);
    }
    
    private void UpdateMenuActivity()
    {
        // At most one of the four menus ends up active: adjust, build when unlocked, summon when
        // locked, or decorate, depending on the submenu.
        this.adjustMenu.IsActive = (this.toolsMenu.SelectedSubMenu == Model.Enums.ToolsSubMenu.Adjust);
        this.buildMenu.IsActive = (!(bool)AppBootstrap.Session.IsLocked && this.toolsMenu.SelectedSubMenu == Model.Enums.ToolsSubMenu.BuildOrSummon);
        this.summonMenu.IsActive = ((bool)AppBootstrap.Session.IsLocked && this.toolsMenu.SelectedSubMenu == Model.Enums.ToolsSubMenu.BuildOrSummon);
        this.decorateMenu.IsActive = (this.toolsMenu.SelectedSubMenu == Model.Enums.ToolsSubMenu.DecorateOrRoll);
    }
    
    public Model.Domain.PlaceableTemplate SelectedTemplate
    {
        get
        {
            // Reads the template from the same menu that UpdateMenuActivity activates. Adjust has
            // no template, and an unknown submenu throws.
            switch (this.toolsMenu.SelectedSubMenu)
            {
                case Model.Enums.ToolsSubMenu.Adjust:
                    return null;
                case Model.Enums.ToolsSubMenu.BuildOrSummon:
                    if (!(bool)AppBootstrap.Session.IsLocked)
                    {
                        return this.buildMenu.SelectedPlaceable;
                    }
                    return this.summonMenu.SelectedPlaceable;
                case Model.Enums.ToolsSubMenu.DecorateOrRoll:
                    return this.decorateMenu.SelectedPlaceable;
                default:
                    throw new System.NotSupportedException("Unknown ToolsSubMenu");
            }
        }
        set
        {
            // The setter throws in adjust mode, which is why CancelDrag checks IsAdjusting first.
            switch (this.toolsMenu.SelectedSubMenu)
            {
                case Model.Enums.ToolsSubMenu.Adjust:
                    throw new System.NotSupportedException("When in adjustMode, set SelectedAdjustPlaceable instead of SelectedPlaceable");
                case Model.Enums.ToolsSubMenu.BuildOrSummon:
                    if ((bool)AppBootstrap.Session.IsLocked)
                    {
                        this.summonMenu.SelectedPlaceable = value;
                        return;
                    }
                    this.buildMenu.SelectedPlaceable = value;
                    return;
                case Model.Enums.ToolsSubMenu.DecorateOrRoll:
                    this.decorateMenu.SelectedPlaceable = value;
                    return;
                default:
                    throw new System.NotSupportedException("Unknown ToolsSubMenu");
            }
        }
    }

    public System.Collections.Generic.IEnumerable<Model.Domain.Placeable> PlaceablesOnMap()
    {
        // Both methods return new lists, so callers cannot change the internal collections through
        // them.
        return Enumerable.ToList<Model.Domain.Placeable>(this.placeables);
    }

    public System.Collections.Generic.IEnumerable<Model.Domain.PlaceableCharacter> CharactersOnMap()
    {
        return Enumerable.ToList<Model.Domain.PlaceableCharacter>(this.characters);
    }

    internal System.Collections.Generic.List<Model.Domain.PlaceableCharacter> GetPlayerCharacters()
    {
        // Returns only the characters whose PlayerCharacter flag is set.
        return Enumerable.ToList<Model.Domain.PlaceableCharacter>(Enumerable.Where<Model.Domain.PlaceableCharacter>(this.characters, character => character.PlayerCharacter));
    }
    
    internal Model.Domain.Placeable CreatePreviewPlaceable(float x, float y, Model.Domain.PlaceableTemplate template, System.Collections.Generic.List<Model.Domain.Placeable> debugPlaceables = null, bool? mirror = null)
    {
        Model.Domain.Placeable placeable = null;
        // A null template gives null. Otherwise the subclass follows the template type, so later
        // casts to PlaceableText or PlaceableCharacter hold.
        if (template != null)
        {
            if (template.Type == Model.Enums.PlaceableType.Text)
            {
                placeable = new Model.Domain.PlaceableText(template)
                {
                    IsPreview = true
                };
            }
            else if (template.Type == Model.Enums.PlaceableType.Character)
            {
                placeable = new Model.Domain.PlaceableCharacter(template)
                {
                    IsPreview = true
                };
            }
            else
            {
                placeable = new Model.Domain.Placeable(template)
                {
                    IsPreview = true
                };
            }
            // A non-null mirror argument overrides the template's own mirror flag.
            placeable.Mirror = (mirror ?? template.Mirror);
            Vector2 snappedPosition;
            Vector2 visibilityColliderStackingOffset;
            // Besides the draw position, this yields the grid snap position and the stacking
            // offset, which index lookups and commit replacement checks rely on.
            placeable.Position = IsoPlacementMath.ComputeDrawPosition(x, y, template, out snappedPosition, out visibilityColliderStackingOffset, placeable.Mirror, true);
            placeable.VisibilityColliderStackingOffset = visibilityColliderStackingOffset;
            placeable.SnappedPosition = snappedPosition;
            if (debugPlaceables != null)
            {
                Model.Domain.Placeable snapPositionDebug = PlaceableDefaults.CreateSnapPositionDebug();
                // The debug markers sit 0.1, 0.2 and 0.3 above the piece's z: at the snap point,
                // at the draw position and at the corner.
                snapPositionDebug.Position = new Vector3(snappedPosition.x, snappedPosition.y, placeable.Position.z + 0.1f);
                Model.Domain.Placeable positionDebug = PlaceableDefaults.CreateDebugPosition();
                positionDebug.Position = new Vector3(placeable.Position.x, placeable.Position.y, placeable.Position.z + 0.2f);
                Model.Domain.Placeable cornerPositionDebug = PlaceableDefaults.CreateCornerPositionDebug();
                // The corner x offset flips with mirroring. A snap point of (10, 4) with
                // CornerOffset (0.5, 0.25), mirrored, puts the corner marker at (9.5, 4.25).
                int mirrorSign = (!placeable.Mirror) ? 1 : -1;
                cornerPositionDebug.Position = new Vector3(snapPositionDebug.Position.x + mirrorSign * template.CornerOffset.x, snapPositionDebug.Position.y + template.CornerOffset.y, placeable.Position.z + 0.3f);
                debugPlaceables.Add(snapPositionDebug);
                debugPlaceables.Add(positionDebug);
                debugPlaceables.Add(cornerPositionDebug);
            }
        }
        return placeable;
    }
    
    private void ClearPreview()
    {
        // Empties the position map here, and the candidate set through the PreviewCleared handler.
        this.previewPlaceablesByPosition.Clear();
        if (this.PreviewCleared != null)
        {
            this.PreviewCleared(this, new System.EventArgs());
        }
    }
    
    private int GetLineLength(Vector2 start, Vector2 end)
    {
        // Counts whole tiles along x only, truncating the result. A distance of 2.5 tile widths in
        // either direction gives 2.
        return (int)System.Math.Abs((start.x - end.x) / IsoPlacementMath.TileWidth);
    }
    
    private void UpdatePreview()
    {
        // When previews are blocked, adjust mode is on or no template is selected, the preview and
        // both sizes are cleared.
        if (this.IsPreviewBlocked || this.adjustMenu.IsActive || this.SelectedTemplate == null)
        {
            this.ClearPreview();
            this.SizeX = null;
            this.SizeY = null;
        }
        else
        {
            // A line drag snaps with snapSingle false. Everything else, including a rectangle
            // drag, snaps as a single piece.
            bool snapSingle = !this.dragStartPosition.HasValue || this.SelectedTemplate.PlacementType != Model.Enums.PlacementType.Line;
            Vector2 snappedPosition = (this.SelectedTemplate != null) ? IsoPlacementMath.SnapToGrid(this.pointerPosition.x, this.pointerPosition.y, this.SelectedTemplate, null, snapSingle) : new Vector2(-2.1474836E+09f, -2.1474836E+09f);
            bool mirror = this.SelectedTemplate != null && this.SelectedTemplate.Mirror;
            // The preview is recomputed when the snapped cell or mirror flag differs from the last
            // pass, or when forceRefresh is set.
            if (snappedPosition != this.lastSnappedPosition || mirror != this.lastMirror || this.forceRefresh)
            {
                // A mirror change drops any drag, so this same pass falls through to the
                // single-piece branch.
                if (mirror != this.lastMirror)
                {
                    this.ResetDrag();
                }
                this.lastSnappedPosition = snappedPosition;
                this.lastMirror = mirror;
                if (this.dragStartPosition.HasValue)
                {
                    if (this.SelectedTemplate.PlacementType == Model.Enums.PlacementType.Line)
                    {
                        // A line is rebuilt whole on each change, unlike a rectangle, which is
                        // diffed.
                        this.ClearPreview();
                        this.ShowPreviewPlaceables(this.CreateLinePlaceables(this.dragStartPosition.Value, snappedPosition, this.SelectedTemplate), true);
                        return;
                    }
                    if (this.SelectedTemplate.PlacementType == Model.Enums.PlacementType.Rectangle)
                    {
                        this.UpdateRectanglePreview(this.dragStartPosition.Value, snappedPosition, this.SelectedTemplate);
                        return;
                    }
                    // Other placement types show nothing new while a drag start is set.
                    return;
                }
                else
                {
                    Model.Domain.Placeable placeable;
                    System.Collections.Generic.List<Model.Domain.Placeable> extraPlaceables = new System.Collections.Generic.List<Model.Domain.Placeable>();
                    // When debug info is on, the markers go into extraPlaceables and are shown in
                    // the same preview list as the piece.
                    if (this.mapSettings.ShowPlaceableDebugInfo)
                    {
                        placeable = this.CreatePreviewPlaceable(this.pointerPosition.x, this.pointerPosition.y, this.SelectedTemplate, extraPlaceables, null);
                    }
                    else
                    {
                        placeable = this.CreatePreviewPlaceable(this.pointerPosition.x, this.pointerPosition.y, this.SelectedTemplate, null, null);
                    }
                    if (placeable != null)
                    {
                        System.Collections.Generic.List<Model.Domain.Placeable> list = new System.Collections.Generic.List<Model.Domain.Placeable>();
                        list.Add(placeable);
                        list.AddRange(extraPlaceables);
                        // This overload of BuildWallJoints gets only the piece and the corner
                        // index, and the joints it returns join the preview.
                        System.Collections.Generic.List<Model.Domain.Placeable> connectedJointPlaceables = WallJointBuilder.BuildWallJoints(placeable, this.SelectedTemplate, PlacementController.cornerPlaceablesByPosition);
                        if (connectedJointPlaceables != null)
                        {
                            list.AddRange(connectedJointPlaceables);
                        }
                        // Clearing right before showing leaves only this pass's pieces in the
                        // candidate set.
                        this.ClearPreview();
                        this.ShowPreviewPlaceables(list, true);
                    }
                    this.SizeX = null;
                    this.SizeY = null;
                    View.Views.ToolTip.RemoveToolTip(this);
                }
            }
        }
    }
    
    internal void CancelDragIfActive()
    {
        if (this.dragStartPosition.HasValue)
        {
            // Setting forceRefresh makes the next UpdatePreview rebuild the single preview even
            // when the pointer is still on the same cell.
            this.ResetDrag();
            View.Views.ToolTip.RemoveToolTip(this);
            this.forceRefresh = true;
        }
    }
    
    internal void RefreshPreview()
    {
        this.ClearPreview();
        // Nulling the direction makes a running rectangle drag rebuild fully instead of diffing
        // against a preview that was just cleared.
        this.lastRectangleDirection = null;
        this.forceRefresh = true;
        this.UpdatePreview();
    }
    
    private bool CanCommit()
    {
        // Checked before every commit made through the public commit methods.
        return this.SelectedTemplate != null && (this.SelectedTemplate.PlacementType == Model.Enums.PlacementType.Single || this.dragStartPosition.HasValue);
    }
    
    private bool CanBeginDrag()
    {
        return !this.dragStartPosition.HasValue && this.SelectedTemplate != null && !this.IsPreviewBlocked && this.SelectedTemplate.PlacementType != Model.Enums.PlacementType.Single;
    }
    
    private void RebuildRectanglePreview(Vector2 start, Vector2 end, Model.Domain.PlaceableTemplate template, ref System.Collections.Generic.List<Model.Domain.Placeable> result)
    {
        // Raises PreviewCleared without calling ClearPreview. The candidate set empties, while
        // previewPlaceablesByPosition keeps its entries until ShowPreviewPlaceables overwrites
        // them by position.
        if (this.PreviewCleared != null)
        {
            this.PreviewCleared(this, new System.EventArgs());
        }
        result.AddRange(this.CreateRectanglePlaceables(start, end, template));
    }
    
    /// <summary>
    /// Lays out size.x by size.y cells from the start in isometric space, stepping StackStep per
    /// cell in the drag direction, with the same size math as UpdateRectanglePreview. An axis with
    /// zero direction has size 1, so its only cell sits at the start.
    /// </summary>
    private System.Collections.Generic.List<Model.Domain.Placeable> CreateRectanglePlaceables(Vector2 start, Vector2 end, Model.Domain.PlaceableTemplate template)
    {
        System.Collections.Generic.List<Model.Domain.Placeable> list = new System.Collections.Generic.List<Model.Domain.Placeable>();
        Vector2 isoStart = IsoPlacementMath.ToIsometric(start.x, start.y);
        Vector2 isoEnd = IsoPlacementMath.ToIsometric(end.x, end.y);
        Vector2 steps = new Vector2(Mathf.Round(isoEnd.x - isoStart.x) / IsoPlacementMath.StackStep, Mathf.Round(isoEnd.y - isoStart.y) / IsoPlacementMath.StackStep);
        Vector2 direction = new Vector2(System.Math.Sign(steps.x), System.Math.Sign(steps.y));
        Vector2 size = new Vector2(System.Math.Abs(steps.x) + 1f, System.Math.Abs(steps.y) + 1f);
        for (int i = 0; i < size.x; i++)
        {
            for (int j = 0; j < size.y; j++)
            {
                Vector2 isoPosition = new Vector2(isoStart.x + i * direction.x * IsoPlacementMath.StackStep, isoStart.y + j * direction.y * IsoPlacementMath.StackStep);
                Vector2 cartesianPosition = IsoPlacementMath.FromIsometric(isoPosition.x, isoPosition.y);
                list.Add(this.CreatePreviewPlaceable(cartesianPosition.x, cartesianPosition.y, template, null, null));
            }
        }
        return list;
    }
    
    /// <summary>
    /// Order: register each candidate in the indexes, record undo, raise Finalized, delete replaced
    /// pieces, then clear the candidates and the drag state (also when a step fails; the failure
    /// is logged).
    /// </summary>
    private void CommitUserCreatedPlaceables(bool recordUndo = true, bool allowStacking = false)
    {
        try
        {
            System.Collections.Generic.List<Model.Domain.Placeable> replacedPlaceables = new System.Collections.Generic.List<Model.Domain.Placeable>();
            foreach (Model.Domain.Placeable userCreatedPlaceable in this.userCreatedPlaceables)
            {
                switch (userCreatedPlaceable.Template.Type)
                {
                    case Model.Enums.PlaceableType.Wall:
                    case Model.Enums.PlaceableType.Joint:
                        {
                            // An existing corner piece is replaced only when stacking is off, the
                            // new piece is corner-snapped, both have the same stacking offset and
                            // the new z is at least as large. In every case the new piece takes
                            // over the index entry.
                            if (!allowStacking && userCreatedPlaceable.Template.SnapType == Model.Enums.SnapType.Corner && PlacementController.cornerPlaceablesByPosition.ContainsKey(userCreatedPlaceable.SnappedPosition) && userCreatedPlaceable.VisibilityColliderStackingOffset == PlacementController.cornerPlaceablesByPosition[userCreatedPlaceable.SnappedPosition].VisibilityColliderStackingOffset && userCreatedPlaceable.Position.z >= PlacementController.cornerPlaceablesByPosition[userCreatedPlaceable.SnappedPosition].Position.z)
                            {
                                replacedPlaceables.Add(PlacementController.cornerPlaceablesByPosition[userCreatedPlaceable.SnappedPosition]);
                            }
                            // Overwritten in every case. When the replaced piece is deleted below,
                            // the identity check in DeletePlaceables therefore leaves this new
                            // entry in place.
                            PlacementController.cornerPlaceablesByPosition[userCreatedPlaceable.SnappedPosition] = userCreatedPlaceable;
                            PlacementController.cornerPositionsByPlaceable[userCreatedPlaceable] = userCreatedPlaceable.SnappedPosition;
                            // Subscribed so that moves update the index; DeletePlaceables
                            // unsubscribes.
                            userCreatedPlaceable.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnPlaceablePropertyChanged);
                            break;
                        }
                    case Model.Enums.PlaceableType.Character:
                        {
                            Model.Domain.PlaceableCharacter placeableCharacter = userCreatedPlaceable as Model.Domain.PlaceableCharacter;
                            // The membership check keeps a character that is committed again from
                            // being counted twice.
                            if (placeableCharacter != null && !this.characters.Contains(placeableCharacter))
                            {
                                this.characters.Add(placeableCharacter);
                            }
                            break;
                        }
                }
                // Center-snapped pieces of any type go into the center index. A later piece at the
                // same key overwrites the entry without the earlier one being treated as replaced.
                if (userCreatedPlaceable.Template.SnapType == Model.Enums.SnapType.Center)
                {
                    PlacementController.centerPlaceablesByPosition[userCreatedPlaceable.SnappedPosition] = userCreatedPlaceable;
                    PlacementController.centerPositionsByPlaceable[userCreatedPlaceable] = userCreatedPlaceable.SnappedPosition;
                    userCreatedPlaceable.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.OnPlaceablePropertyChanged);
                }
                // Toggling templates get fresh trigger settings only on recorded commits; with
                // recordUndo false, the pieces' trigger settings are left unchanged.
                if (recordUndo && userCreatedPlaceable.Template.TogglesInPlayModeToPlaceableName != null)
                {
                    userCreatedPlaceable.TriggerSettings = new Model.Domain.TriggerSettings();
                }
                // Clearing the preview flag before listing the piece marks it as placed for
                // anything that reads placeables afterwards.
                userCreatedPlaceable.IsPreview = false;
                this.placeables.Add(userCreatedPlaceable);
            }
            // The index is updated as the loop runs, so a replaced piece may be an earlier
            // candidate from this same batch. Dropping it from the set keeps it out of the
            // commit's undo record; it is deleted below with its own record.
            foreach (Model.Domain.Placeable placeableInQuestion in replacedPlaceables)
            {
                if (this.userCreatedPlaceables.Contains(placeableInQuestion))
                {
                    this.userCreatedPlaceables.Remove(placeableInQuestion);
                }
            }
            if (recordUndo && this.userCreatedPlaceables.Count > 0)
            {
                // The Delete-typed action holds a copy of the remaining candidates, so the
                // clearing in the finally block does not empty it.
                this.undoRedo.RecordAction(new PlaceableUndoRedoAction(Model.Enums.UndoRedoActionType.Delete, Enumerable.ToList<Model.Domain.Placeable>(this.userCreatedPlaceables)));
            }
            // Raised before replaced pieces are deleted, so handlers still find both the old and
            // the new pieces in placeables.
            this.Finalized?.Invoke(this, new System.EventArgs());
            // An empty list does nothing here. Otherwise this records its own undo action,
            // separate from the commit's.
            this.DeletePlaceables(replacedPlaceables, true);
        }
        catch (System.Exception ex)
        {
            // Exceptions are logged and not rethrown, so callers get no sign that a commit failed.
            DebugLogger.LogExceptionReport(ex);
        }
        finally
        {
            // Also after a failure, so its candidates are not committed again with the next ones.
            this.userCreatedPlaceables.Clear();
            this.ResetDrag();
            View.Views.ToolTip.RemoveToolTip(this);
        }
    }
}
