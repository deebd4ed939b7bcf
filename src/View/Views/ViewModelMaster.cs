/*
 * Static holder of the single menu, undo/redo and placement view models. All of them are created
 * in the static constructor on first access to any member. The constructor reads
 * AppBootstrap.TemplateLoader first and creates the tools menu model. It initializes the placeable
 * tree if needed, because the three browsers are built from its roots, then creates the rest and
 * raises Ready. An exception is logged and not rethrown. Properties after the failing step stay
 * null, and Ready is not raised.
 */
using System;

namespace View.Views
{
    public static class ViewModelMaster
    {
        #region MainMenu

        public static PlaceableListBrowser DecorateMenuViewModel { get; private set; }
        public static PlaceableTreeBrowser BuildMenuViewModel { get; private set; }
        public static PlaceableFilterBrowser SummonMenuViewModel { get; private set; }
        public static ToolsMenuViewModel ToolsMenuViewModel { get; private set; }
        public static SelectionManager AdjustMenuViewModel { get; private set; }

        #endregion
        
        #region RightSide

        public static UndoRedoManager UndoRedoViewModel { get; private set; }

        #endregion

        #region Center

        public static PlacementController MapCanvasViewModel { get; private set; }

        #endregion

        public static event EventHandler<EventArgs> Ready;
        
        static ViewModelMaster()
        {
            try
            {
                // The value is discarded; the property is read only for its effect.
                var unused = AppBootstrap.TemplateLoader;
                ToolsMenuViewModel = new ToolsMenuViewModel();

                // The splash screen's Update may already have initialized the tree, and this check
                // keeps it from being initialized twice.
                if (!PlaceableTreeBuilder.IsInitialized)
                {
                    PlaceableTreeBuilder.Initialize();
                }

                BuildMenuViewModel = new PlaceableTreeBrowser(PlaceableTreeBuilder.BuildRoot);
                DecorateMenuViewModel = new PlaceableListBrowser(PlaceableTreeBuilder.DecorateRoot);
                SummonMenuViewModel = new PlaceableFilterBrowser(PlaceableTreeBuilder.PlayModeDecorateRoot);
                AdjustMenuViewModel = new SelectionManager();
                UndoRedoViewModel = new UndoRedoManager();
                MapCanvasViewModel = new PlacementController();
                Ready?.Invoke(null, new EventArgs());
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so the class stays usable with partly
                // null properties.
                DebugLogger.LogExceptionReport(e);
            }

        }

        private static void Initialize()
        {

        }
    }
}
