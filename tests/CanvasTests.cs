/*
 * Tests of the map canvas that act as a user through the host runner. Placing, selecting, moving,
 * mirroring, ordering, copying and pasting, undo and redo, and panning and zooming are driven
 * through mouse, key, "call" and "wait" commands, with checks on the model and on the game
 * objects. Other tests call the math and helper classes directly: grid snapping, isometric
 * conversion, depth, wall joints, polygon overlap and the undo manager. Settings changed by
 * reflection or by assignment are put back in finally blocks, because later tests share them.
 * Waits of 0.15 s split edits into separate undo steps, and the undo test counts on them step by
 * step.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Model.Domain;
using Model.Enums;
using UnityEngine;
using View.Views;
using View.Views.MapCanvas;
using Xunit;
using static Tests.TestApp;

namespace Tests
{
    /// <summary>
    /// The map canvas jobs, driven as a person does through host/ (mouse, keys, handlers).
    /// </summary>
    public sealed class CanvasTests : CanvasTestBase
    {
        [Fact]
        public void PlacesWithASnappedPreviewByClickLineAndRectangleAndCancelsADragOnRightClick()
        {
            Choose("Build", "Stone Floor");
            // The mouse sits 30 right and 10 down of A, and the preview snaps back to A.
            MouseAt(A + new Vector2(30, 10));
            Run("frames 1");
            var preview = MapCanvasGameObjectManager.GetPreviews().Single();
            Near(A, preview.Position);
            // The game object sits at (x, -y) because map y runs down and world y runs up.
            Near(new Vector2(A.x, -A.y), MapCanvasGameObjectManager.GetPreviewGameObject(preview).position);
            MouseAt(D + new Vector2(-30, 10));
            Run("frames 1");
            Near(D, MapCanvasGameObjectManager.GetPreviews().Single().Position);

            // A drag from A to D fills the 2 x 2 rectangle of cells between them.
            Drag(A, D);
            // Both sides are sorted by x, then y, so the check compares sets of cells whatever
            // order the map returns.
            Assert.Equal(new[] { A, B, C, D }.OrderBy(v => v.x).ThenBy(v => v.y), Named("Stone Floor").Select(p => (Vector2)p.Position).OrderBy(v => v.x).ThenBy(v => v.y));
            Assert.Equal(4, MapCanvasGameObjectManager.GetPlaceableGameObjects().Count);

            // A wall from one edge to the one two tiles on: three pieces, two straight joints.
            Choose("Build", "Stone Wall");
            // Start is A moved by half a tile (69.5, -38.5), which is a cell edge. The drag vector
            // (278, 154) is twice the down-right step (139, 77).
            var start = new Vector2(A.x + 69.5f, A.y - 38.5f);
            Drag(start, start + new Vector2(278, 154));
            Assert.Equal(3, Named("Stone Wall").Count);
            Assert.Equal(2, Named("Stone Wall Joint").Count(j => j.ImagePath.EndsWith("stone_wall_joint_straight.png")));
            // The wait keeps the second drawing its own undo step.
            Run("wait 0.15");
            // Drawing the same wall again replaces its joints and adds no second wall.
            Drag(start, start + new Vector2(278, 154));
            Assert.Equal(3, Named("Stone Wall").Count);
            Assert.Equal(2, Named("Stone Wall Joint").Count);

            // A right-click during a drag cancels it: the release commits nothing.
            MouseAt(start + new Vector2(0, 308));
            Run("down 0");
            MouseAt(start + new Vector2(278, 462));
            Run("down 1");
            Run("up 1");
            Run("up 0");
            Assert.Equal(3, Named("Stone Wall").Count);
            // The cancel keeps the wall template chosen, so a new drag can start at once.
            Assert.Equal("Stone Wall", Canvas.SelectedTemplate.Name);
        }

        [Fact]
        public void WithPlaceableDebugInfoOnThePreviewShowsThreeDebugMarkersAndAClickPlacesOnePiece()
        {
            // Turns the debug flag on through reflection. The finally block turns it off so that
            // later tests see normal previews.
            var debugInfo = typeof(MapSettingsController).GetProperty("ShowPlaceableDebugInfo");
            debugInfo.SetValue(AppBootstrap.Session, true);
            try
            {
                Choose("Build", "Stone Floor");
                MouseAt(A);
                Run("frames 1");
                // With the flag on, the preview adds three items of category "Debug", compared
                // here sorted by name.
                Assert.Equal(new[] { "[Corner Position]", "[Debug Position]", "[Snap Position]" },
                    MapCanvasGameObjectManager.GetPreviews().Where(p => p.Template.Category == "Debug").Select(p => p.Name).OrderBy(n => n));
                Click(A);
                Run("wait 0.15");
                // The click places only the floor: the single placeable on the map is at A.
                Near(A, Canvas.PlaceablesOnMap().Single().Position);
                Assert.Null(Run("call ToolsMenu.BuildClicked"));
            }
            finally
            {
                debugInfo.SetValue(AppBootstrap.Session, false);
            }
        }

        [Fact]
        public void SelectsByClickRectangleAndRhombusWithCtrlAddingAltSubtractingAndCtrlASelectingAll()
        {
            Choose("Build", "Stone Floor");
            // The floor fills A, B, C and D, and the table stands on A.
            Drag(A, D);
            Run("wait 0.15");
            Place("Decorate", "Wooden Table", A);
            var table = Named("Wooden Table").Single();
            Run("call ToolsMenu.AdjustClicked");

            // A click at A selects only the table, not the floor under it, and the status bar
            // shows the table's name.
            Click(A);
            Run("frames 1");
            Assert.Equal(new[] { table }, Adjust.Selection);
            Assert.True(AdjustView.SomethingSelected.Value);
            Assert.False(AdjustView.MultipleItemsSelected.Value);
            Assert.Equal("Wooden Table", EngineLoop.Behaviours.OfType<StatusBar>().First().PlaceableName.Value);

            // A click with Control held adds the floor at D, and the status bar then shows the
            // multiple-selection text.
            Run("hold LeftControl");
            Click(D);
            Run("release LeftControl");
            Run("frames 1");
            Assert.Equal(2, Adjust.Selection.Count);
            Assert.True(AdjustView.MultipleItemsSelected.Value);
            Assert.Equal("Multiple Placeables Selected", EngineLoop.Behaviours.OfType<StatusBar>().First().PlaceableName.Value);
            // A click with Alt held removes D again.
            Run("hold LeftAlt");
            Click(D);
            Run("release LeftAlt");
            Assert.Equal(new[] { table }, Adjust.Selection);

            // With Respect Groups on (the tool bar's D toggles it) a click takes a whole group.
            Run("hold LeftControl");
            Click(D);
            Run("key G");
            Run("release LeftControl");
            var group = PlaceableGroup.GetAll(table).Single();
            // Each check clears the selection on empty ground before clicking A. With Respect
            // Groups on, both members come; after D turns it off, only the table comes.
            Click(A + new Vector2(0, 400));
            Click(A);
            Assert.Equal(2, Adjust.Selection.Count);
            Run("key D");
            Click(A + new Vector2(0, 400));
            Click(A);
            Assert.Equal(new[] { table }, Adjust.Selection);
            // The key turns Respect Groups back on, and the group is deleted so it cannot enlarge
            // the box selections below.
            Run("key D");
            group.Delete();

            // A box along the row through A and D takes A, D and the table; the rhombus over the
            // same corners also takes B and C.
            Drag(A + new Vector2(-100, -5), D + new Vector2(100, 5));
            Assert.Equal(3, Adjust.Selection.Count);
            Assert.DoesNotContain(Adjust.Selection, p => (Vector2)p.Position == B || (Vector2)p.Position == C);
            // S switches the selection mode to Isometric. The same drag then also takes B and C: 4
            // floors plus the table make 5.
            Run("key S");
            Assert.Equal(SelectionType.Isometric, AppBootstrap.Session.SelectionMode);
            Drag(A + new Vector2(-100, -5), D + new Vector2(100, 5));
            Assert.Equal(5, Adjust.Selection.Count);

            // A click on empty ground leaves an empty, non-null selection, and Ctrl+A then selects
            // all 5 items.
            Click(A + new Vector2(0, 400));
            Run("frames 1");
            Assert.Empty(Adjust.Selection);
            Assert.False(AdjustView.SomethingSelected.Value);
            Run("hold LeftControl");
            Run("key A");
            Run("release LeftControl");
            Assert.Equal(5, Adjust.Selection.Count);

            // The outline's line texture of a new colour replaces the last one, which is destroyed.
            var lineTexture = typeof(GuiDrawHelper).GetField("_LineTex", BindingFlags.NonPublic | BindingFlags.Static);
            GuiDrawHelper.DrawLine(Vector2.zero, Vector2.one, Color.white);
            var white = (Texture2D)lineTexture.GetValue(null);
            GuiDrawHelper.DrawLine(Vector2.zero, Vector2.one, Color.black);
            Run("frames 1");
            // The check uses Unity's overloaded ==, which reports a destroyed object as null. One
            // frame passes first.
            Assert.True(white == null);
        }

        [Fact]
        public void MovesByDragSnappingOnReleaseUnlessShiftAndByTheMoveButtons()
        {
            Place("Decorate", "Wooden Table", A);
            var table = Named("Wooden Table").Single();
            Run("call ToolsMenu.AdjustClicked");
            Click(A);
            // Two frames pass before the drag starts.
            Run("frames 2");

            // Dragged by (150, 70) it follows unsnapped, and on release lands on the nearest cell.
            MouseAt(A);
            Run("down 0");
            // During the drag the table follows the mouse without snapping. (150, 70) lies nearest
            // to B = A + (139, 77), where the table lands on release.
            MouseAt(A + new Vector2(30, 14));
            MouseAt(A + new Vector2(150, 70));
            Near(A + new Vector2(150, 70), table.Position);
            Run("up 0");
            Near(B, table.Position);
            Assert.Equal(B, table.SnappedPosition);
            // The game object's position is the snapped cell with y negated into world space.
            Near(new Vector2(B.x, -B.y), MapCanvasGameObjectManager.GetPlaceableGameObject(table).position);

            // One click moves a tile; holding the button for 1.1 s moves one tile per half second.
            Run("call AdjustMenu.MoveRightClicked");
            // One tile right is (278, 0) and one tile down is (0, 154).
            Near(B + new Vector2(278, 0), table.Position);
            Run("call AdjustMenu.MoveDownClicked");
            Near(B + new Vector2(278, 154), table.Position);
            // After the press, 1.1 s of waiting and the click, the table ends two tiles further
            // right than before, at B + (3 × 278, 154).
            Run("call AdjustMenu.MoveRightMouseDown");
            Run("wait 1.1");
            Run("call AdjustMenu.MoveRightClicked");
            var at = B + new Vector2(3 * 278, 154);
            Near(at, table.Position);

            // With Shift held on release it stays where it was dropped.
            MouseAt(at);
            Run("down 0");
            MouseAt(at + new Vector2(20, 10));
            MouseAt(at + new Vector2(40, 20));
            // Shift is held at the moment of release, then let go.
            Run("hold LeftShift");
            Run("up 0");
            Run("release LeftShift");
            Near(at + new Vector2(40, 20), table.Position);

            // A click on empty ground leaves an empty selection: a move button then moves nothing.
            Click(at + new Vector2(0, 400));
            Assert.Empty(Adjust.Selection);
            // A move call with an empty selection changes nothing, and the host returns null for
            // it.
            Assert.Null(Run("call AdjustMenu.MoveRightClicked"));
        }

        [Fact]
        public void MirrorsReordersDeletesAndCopiesCutsAndPastesAtTheMouse()
        {
            Place("Build", "Stone Floor", A);
            Place("Decorate", "Wooden Table", A);
            var floor = Named("Stone Floor").Single();
            var table = Named("Wooden Table").Single();
            Run("call ToolsMenu.AdjustClicked");
            // The click at A takes the table, which lies above the floor on the same cell.
            Click(A);
            Run("frames 1");

            // RotateClicked and the M key both toggle Mirror, which shows as a negative x scale on
            // the map object.
            Run("call AdjustMenu.RotateClicked");
            Assert.True(table.Mirror);
            Assert.True(MapCanvasGameObjectManager.GetPlaceableGameObject(table).localScale.x < 0);
            Run("key M");
            Assert.False(table.Mirror);

            // Depth moves relative to the floor's z: BringToBack gives −0.1, Home gives +0.1,
            // PageDown gives −0.01 and BringForward gives +0.01.
            Run("call AdjustMenu.BringToBackClicked");
            Assert.Equal(floor.Position.z - 0.1f, table.Position.z, 3);
            Run("key Home");
            Assert.Equal(floor.Position.z + 0.1f, table.Position.z, 3);
            Run("key PageDown");
            Assert.Equal(floor.Position.z - 0.01f, table.Position.z, 3);
            Run("call AdjustMenu.BringForwardClicked");
            Assert.Equal(floor.Position.z + 0.01f, table.Position.z, 3);

            Run("hold LeftControl");
            Run("key C");
            MouseAt(D);
            Run("key V");
            Run("release LeftControl");
            // The paste puts the copy under the mouse at D and leaves only the copy selected.
            var copy = Adjust.Selection.Single();
            Assert.NotEqual(table, copy);
            Near(D, copy.Position);
            Assert.Equal(2, Named("Wooden Table").Count);

            // Delete removes only the selected copy and leaves the original table.
            Run("key Delete");
            Assert.Equal(new[] { table }, Named("Wooden Table"));
            Click(A);
            Run("frames 1");
            // Ctrl+X removes the table from the map, and Ctrl+V with the mouse at C places it
            // there again.
            Run("hold LeftControl");
            Run("key X");
            Assert.Empty(Named("Wooden Table"));
            MouseAt(C);
            Run("key V");
            Run("release LeftControl");
            Near(C, Named("Wooden Table").Single().Position);
            // DeleteClicked removes the selected pasted table.
            Run("call AdjustMenu.DeleteClicked");
            Assert.Empty(Named("Wooden Table"));
        }

        [Fact]
        public void UndoesAndRedoesEachEditWithTheToolBarAndCtrlZY()
        {
            var toolBar = EngineLoop.Behaviours.OfType<ToolBar>().First();
            // Undo starts disabled because nothing has been recorded yet.
            Assert.True(toolBar.UndoDisabled.Value);
            // The floor is two tiles right of A, which is where two right moves of the table end.
            var floorAt = D + new Vector2(278, 0);
            Place("Build", "Stone Floor", floorAt);
            Place("Decorate", "Wooden Table", A);
            var table = Named("Wooden Table").Single();
            Run("call ToolsMenu.AdjustClicked");
            Click(A);
            // Each wait makes the next edit its own step. The steps are: floor, table, selection,
            // move, move, mirror, End, paste, delete.
            Run("wait 0.15");
            Run("call AdjustMenu.MoveRightClicked");
            Run("wait 0.15");
            Run("call AdjustMenu.MoveRightClicked");
            Run("wait 0.15");
            Run("call AdjustMenu.RotateClicked");
            Run("wait 0.15");
            var zBefore = table.Position.z;
            Run("key End");
            var zAfter = table.Position.z;
            Run("wait 0.15");
            Run("hold LeftControl");
            Run("key C");
            MouseAt(C);
            Run("key V");
            Run("release LeftControl");
            Run("wait 0.15");
            Run("key Delete");
            Assert.False(toolBar.UndoDisabled.Value);
            Assert.True(toolBar.RedoDisabled.Value);

            Run("hold LeftControl");
            // The first Ctrl+Z undoes the delete, which brings back two tables, and the second
            // undoes the paste.
            Run("key Z");
            Assert.Equal(2, Named("Wooden Table").Count);
            Run("key Z");
            Run("release LeftControl");
            Assert.Equal(new[] { table }, Named("Wooden Table"));
            Assert.False(toolBar.RedoDisabled.Value);
            // Next come End, which restores the saved z, then the mirror, then the two moves,
            // which go D and then A.
            Run("call ToolBar.UndoClicked");
            Assert.Equal(zBefore, table.Position.z, 3);
            Run("call ToolBar.UndoClicked");
            Assert.False(table.Mirror);
            Run("call ToolBar.UndoClicked");
            Near(D, table.Position);
            Run("call ToolBar.UndoClicked");
            Near(A, table.Position);
            // Selecting the table set the Adjust menu's scale field, which records a move by zero.
            Run("call ToolBar.UndoClicked");
            Near(A, table.Position);
            // The last two undos remove the table and then the floor, which leaves undo disabled.
            Run("call ToolBar.UndoClicked");
            Assert.Empty(Named("Wooden Table"));
            Run("call ToolBar.UndoClicked");
            Assert.Empty(Canvas.PlaceablesOnMap());
            Assert.True(toolBar.UndoDisabled.Value);

            // Five redos restore the floor, the table, the zero move and both moves, which puts
            // the table at floorAt.
            for (var i = 0; i < 5; i++)
                Run("call ToolBar.RedoClicked");
            Near(floorAt, table.Position);
            Run("hold LeftControl");
            // Two Ctrl+Y redo the mirror and End, and two more redo the paste and the delete. This
            // leaves one table, one floor and two game objects.
            Run("key Y");
            Run("key Y");
            Assert.True(table.Mirror);
            Assert.Equal(zAfter, table.Position.z, 3);
            Run("key Y");
            Run("key Y");
            Run("release LeftControl");
            Assert.Equal(new[] { table }, Named("Wooden Table"));
            Assert.Single(Named("Stone Floor"));
            Assert.True(toolBar.RedoDisabled.Value);
            Assert.Equal(2, MapCanvasGameObjectManager.GetPlaceableGameObjects().Count);
        }

        [Fact]
        public void PansWithTheMiddleButtonZoomsAboutTheCursorAndScrolls()
        {
            var scrollView = MapCanvasScrollView.Instance;
            var statusBar = EngineLoop.Behaviours.OfType<StatusBar>().First();
            var zoom = statusBar.ZoomText.Value;
            var size = camera.orthographicSize;

            MouseAt(A);
            // The world point under the cursor is recorded so the check after zooming can compare
            // against it.
            var under = camera.ScreenToWorldPoint(Input.mousePosition);
            Run("hold LeftControl");
            // Control with the wheel up zooms in: the orthographic size is multiplied by 0.9 and
            // the same world point stays under the cursor.
            Run("scroll 1");
            Run("release LeftControl");
            Assert.Equal(size * 0.9f, camera.orthographicSize, 1);
            Assert.NotEqual(zoom, statusBar.ZoomText.Value);
            Assert.Equal($"Zoom: {MapCanvasScrollView.ZoomLevel}%", statusBar.ZoomText.Value);
            var now = camera.ScreenToWorldPoint(Input.mousePosition);
            Assert.Equal(under.x, now.x, 1);
            Assert.Equal(under.y, now.y, 1);
            Run("hold LeftControl");
            // Two more zoom steps before the scroll and pan checks.
            Run("scroll 1");
            Run("scroll 1");
            Run("release LeftControl");

            // The wheel scrolls down and the scrollbar follows; a middle-drag pans the map with the mouse.
            var position = camera.transform.position;
            var vertical = scrollView.VerticalScrollbar.Value.Value;
            // The wheel without Control scrolls down. The camera's world y drops, because map y
            // runs down, and the vertical scrollbar follows.
            Run("scroll -1");
            Assert.True(camera.transform.position.y < position.y);
            Assert.True(scrollView.VerticalScrollbar.Value.Value < vertical);
            position = camera.transform.position;
            var horizontal = scrollView.HorizontalScrollbar.Value.Value;
            var screen = camera.WorldToScreenPoint(new Vector3(A.x, -A.y, 0));
            // An orthographic camera shows 2 × size world units over its pixel height, which gives
            // the world distance of one screen pixel.
            var worldPerPixel = camera.orthographicSize * 2 / camera.pixelRect.height;
            Run(FormattableString.Invariant($"mouse {screen.x} {screen.y}"));
            Run("down 2");
            // A middle drag of 100 pixels to the right moves the camera 100 × worldPerPixel to the
            // left, so the map follows the mouse.
            Run(FormattableString.Invariant($"mouse {screen.x + 50} {screen.y}"));
            Run(FormattableString.Invariant($"mouse {screen.x + 100} {screen.y}"));
            Run("up 2");
            Assert.Equal(position.x - 100 * worldPerPixel, camera.transform.position.x, 1);
            Assert.True(scrollView.HorizontalScrollbar.Value.Value < horizontal);

            var zoomed = camera.orthographicSize;
            // The hold and release of Minus with Control held zoom out, so the orthographic size
            // grows.
            Run("hold LeftControl");
            Run("hold Minus");
            Run("release Minus");
            Run("release LeftControl");
            Assert.True(camera.orthographicSize > zoomed);
        }

        [Fact]
        public void SnapsToTheIsometricGridAndDrawsLowerCellsInFront()
        {
            var floor = Template("Stone Floor");
            var wall = Template("Stone Wall");
            var text = Template("Text");
            // Floors snap to cell centres: (100, 50) goes to half a tile, (69.5, 38.5).
            Assert.Equal(new Vector2(69.5f, 38.5f), IsoPlacementMath.SnapToGrid(100, 50, floor));
            // A cell of the wrong parity moves one tile toward the point, along its larger distance.
            Assert.Equal(new Vector2(208.5f, 115.5f), IsoPlacementMath.SnapToGrid(200, 50, floor));
            // Edges: the mirrored and unmirrored walls take the edges of the other parity.
            Assert.Equal(new Vector2(0, 77), IsoPlacementMath.SnapToGrid(100, 50, wall, false));
            Assert.Equal(new Vector2(139, 77), IsoPlacementMath.SnapToGrid(100, 50, wall, true));
            // Text snaps to half units: 100.3 becomes 100.5 and 50.8 becomes 51.
            Assert.Equal(new Vector2(100.5f, 51), IsoPlacementMath.SnapToGrid(100.3f, 50.8f, text));
            // Left of the origin a cell's parity is judged as right of it (208.5, 115.5 for x 100).
            Assert.Equal(new Vector2(-208.5f, 115.5f), IsoPlacementMath.SnapToGrid(-100, 100, floor));

            // One tile step (139, 0) is (1, -1) in isometric units, and FromIsometric turns A's
            // isometric point back into A.
            Assert.Equal(new Vector2(1, -1), IsoPlacementMath.ToIsometric(139, 0));
            var back = IsoPlacementMath.FromIsometric(IsoPlacementMath.ToIsometric(A.x, A.y).x, IsoPlacementMath.ToIsometric(A.x, A.y).y);
            Assert.Equal(A.x, back.x, 2);
            Assert.Equal(A.y, back.y, 2);

            Assert.Equal(2.16f, IsoPlacementMath.CalculateDepth(0, 77, null, floor, out _), 3);
            Assert.Equal(-0.62f, IsoPlacementMath.CalculateDepth(139, 0, null, floor, out _), 3);
            // A mirrored piece's corner offset is mirrored too: its depth is taken at x + offset.
            var depth = IsoPlacementMath.CalculateDepth(159, 0, null, floor, out _);
            var cornerOffset = typeof(PlaceableTemplate).GetProperty("CornerOffset");
            try
            {
                cornerOffset.SetValue(floor, new Vector2(20, 0));
                // With the offset set to (20, 0), the mirrored piece at x 139 has the depth of the
                // unmirrored one at 139 + 20 = 159. The finally block sets the offset back to
                // zero.
                Assert.Equal(depth, IsoPlacementMath.CalculateDepth(139, 0, null, floor, out _, mirrorOverride: true), 3);
            }
            finally
            {
                cornerOffset.SetValue(floor, Vector2.zero);
            }
            // B lies below A and gets a larger z, while C lies above A and gets a smaller z.
            Assert.True(IsoPlacementMath.ComputeDrawPosition(B.x, B.y, floor, out _, out _).z > IsoPlacementMath.ComputeDrawPosition(A.x, A.y, floor, out _, out _).z);
            Assert.True(IsoPlacementMath.ComputeDrawPosition(C.x, C.y, floor, out _, out _).z < IsoPlacementMath.ComputeDrawPosition(A.x, A.y, floor, out _, out _).z);
        }

        [Fact]
        public void StacksAPlaceableOnWhatItsStackingInfoNames()
        {
            Place("Decorate", "Wooden Table", A);
            Place("Decorate", "Adventurer", A);
            Place("Decorate", "Adventurer", D);
            var table = Named("Wooden Table").Single();
            var adventurers = Named("Adventurer");
            // The adventurer on the table's cell sits 1.5 above the table in z. The one at D, with
            // nothing under it, gets the z computed from the table's template at D.
            Assert.Equal(table.Position.z + 1.5f, adventurers.Single(p => (Vector2)p.Position == A).Position.z, 3);
            Assert.Equal(IsoPlacementMath.ComputeDrawPosition(D.x, D.y, table.Template, out _, out _).z, adventurers.Single(p => (Vector2)p.Position == D).Position.z, 3);
        }

        [Fact]
        public void JoinsWallsWithStraightAngleTeeAndCrossJoints()
        {
            var wall = Template("Stone Wall");
            // Builds a wall piece at a snapped cell with z 10, mirrored or not.
            Placeable Piece(Vector2 at, bool mirror) => new Placeable(wall) { SnappedPosition = at, Position = new Vector3(at.x, at.y, 10), Mirror = mirror };
            // The given neighbours become the level, keyed by snapped position, and joints are
            // built for an unmirrored piece at A. The result is the file-name suffix after
            // "joint_" of the joint at A + (69.5, 38.5), or null when no joints come back.
            string UpperJoint(params Placeable[] neighbours)
            {
                var level = neighbours.ToDictionary(p => p.SnappedPosition, p => p);
                var joints = WallJointBuilder.BuildWallJoints(Piece(A, false), wall, null, level);
                var joint = joints?.Single(j => j.SnappedPosition == A + new Vector2(69.5f, 38.5f));
                return joint?.ImagePath.Substring(joint.ImagePath.LastIndexOf("joint_") + 6);
            }
            var collinear = Piece(A + new Vector2(139, 77), false);
            // Mirrored pieces meeting the joint corner from the upper right and the lower left.
            var upRight = Piece(A + new Vector2(139, 0), true);
            var downLeft = Piece(A + new Vector2(0, 77), true);

            // A piece 300 units away touches nothing, so no joint is built.
            Assert.Null(UpperJoint(Piece(A + new Vector2(0, -300), false)));
            Assert.Equal("straight.png", UpperJoint(collinear));
            Assert.Equal("bottom_angle.png", UpperJoint(upRight));
            Assert.Equal("top_heavy_t.png", UpperJoint(collinear, upRight));
            Assert.Equal("cross.png", UpperJoint(collinear, upRight, downLeft));

            // A line piece at the joint's x but another y stays in the line.
            var apart = Piece(A + new Vector2(69.5f, 300), false);
            var line = new List<Placeable> { collinear, apart };
            // Only one joint is built, and the piece at the joint's x but a far y is still in the
            // line list after the call.
            Assert.Single(WallJointBuilder.BuildWallJoints(Piece(A, false), wall, line, new Dictionary<Vector2, Placeable>()));
            Assert.Contains(apart, line);
            // A mirrored piece adds no joint the level already holds, as an unmirrored one does.
            var level = new[] { Piece(A + new Vector2(139, -77), true) }.ToDictionary(p => p.SnappedPosition, p => p);
            var joint = WallJointBuilder.BuildWallJoints(Piece(A, true), wall, null, level).Single();
            level[joint.SnappedPosition] = joint;
            // Once the mirrored piece's joint is in the level, the same call returns null.
            Assert.Null(WallJointBuilder.BuildWallJoints(Piece(A, true), wall, null, level));
        }

        [Fact]
        public void AJointFirstDrawnOfItsKindTakesItsTemplatesImageScale()
        {
            var joint = Template("Stone Wall Joint");
            try
            {
                // The template's image scale is set to 2, and the finally block sets it back to
                // one and forgets the clones again.
                joint.ImageScale = new Vector2(2, 2);
                Choose("Build", "Stone Wall");
                Drag(A, A + new Vector2(278, 154));
                // As after a restart, nothing is cloned yet when undo and redo draw the line again.
                PlayModeTests.ForgetClones();
                Run("call ToolBar.UndoClicked");
                Run("call ToolBar.RedoClicked");
                Assert.NotEmpty(Named("Stone Wall Joint"));
                // Every joint drawn by the redo shows the template's y scale of 2.
                Assert.All(Named("Stone Wall Joint"), j => Assert.Equal(2f, MapCanvasGameObjectManager.GetPlaceableGameObject(j).localScale.y));
            }
            finally
            {
                joint.ImageScale = Vector2.one;
                PlayModeTests.ForgetClones();
            }
        }

        [Fact]
        public void OverlapsPolygonsBySeparatingAxes()
        {
            // Builds an axis-aligned box from two corners, listed around its outline. The rhombus
            // has vertices at distance 1 on each axis, so its edges are |x| + |y| = 1.
            List<Vector2> Box(float x0, float y0, float x1, float y1) => new List<Vector2> { new Vector2(x0, y0), new Vector2(x1, y0), new Vector2(x1, y1), new Vector2(x0, y1) };
            var rhombus = new List<Vector2> { new Vector2(0, 1), new Vector2(1, 0), new Vector2(0, -1), new Vector2(-1, 0) };

            Assert.True(PolygonCollisionUtility.PolygonsOverlapClosedEdges(Box(0, 0, 2, 2), Box(1, 1, 3, 3)));
            // Boxes that only share the edge x = 1 still count as overlapping. A gap from 1 to 2
            // does not.
            Assert.True(PolygonCollisionUtility.PolygonsOverlapClosedEdges(Box(0, 0, 1, 1), Box(1, 0, 2, 1)));
            Assert.False(PolygonCollisionUtility.PolygonsOverlapClosedEdges(Box(0, 0, 1, 1), Box(2, 0, 3, 1)));
            // The bounding boxes overlap, the rhombus and the square do not.
            Assert.False(PolygonCollisionUtility.PolygonsOverlapClosedEdges(rhombus, Box(0.8f, 0.8f, 1.5f, 1.5f)));
            // The box corner (0.8, 0.8) gives 1.6 > 1, so the box stays outside the rhombus. The
            // corner (0.4, 0.4) gives 0.8 < 1, so that box overlaps it.
            Assert.True(PolygonCollisionUtility.PolygonsOverlapClosedEdges(rhombus, Box(0.4f, 0.4f, 1.5f, 1.5f)));

            // A vertex counts as inside. (0.2, 0.2) gives 0.4 and is inside, while (0.6, 0.6)
            // gives 1.2 and is outside.
            Assert.True(PolygonCollisionUtility.IsPointInsideOrOnEdge(rhombus.ToArray(), new Vector2(0, 1)));
            Assert.True(PolygonCollisionUtility.IsPointInsideOrOnEdge(rhombus.ToArray(), new Vector2(0.2f, 0.2f)));
            Assert.False(PolygonCollisionUtility.IsPointInsideOrOnEdge(rhombus.ToArray(), new Vector2(0.6f, 0.6f)));

            // A collider's offset moves its shape for the exact test as for the cast.
            var shifted = new GameObject("Shifted collider").AddComponent<PolygonCollider2D>();
            shifted.points = Box(0, 0, 1, 1).ToArray();
            // The offset puts the shape at (-5000, -5000). The query box there can find it only if
            // the offset is applied.
            shifted.offset = new Vector2(-5000, -5000);
            try
            {
                Assert.Contains(PolygonCollisionUtility.CastPolygonOverlapsUnbounded(Box(-5000, -5000, -4999.5f, -4999.5f)), h => h.collider == shifted);
            }
            finally
            {
                // The test object is destroyed in the finally block even when the check fails.
                UnityEngine.Object.Destroy(shifted.gameObject);
            }
        }

        [Fact]
        public void UndoTakesEntriesMadeWithin100MsAsOneStepAndKeepsTheSetHistoryLength()
        {
            // A new manager, separate from the app's own, with StateChanged counted once for each
            // of the three add calls.
            var undo = new UndoRedoManager();
            var changes = 0;
            undo.StateChanged += (s, e) => changes++;
            var items = Enumerable.Range(0, 5).Select(i => new Placeable(Template("Wooden Table"))).ToList();
            PlaceableUndoRedoAction Mirror(int i) => new PlaceableUndoRedoAction(UndoRedoActionType.Rotate, new[] { items[i] });

            undo.AddAction(Mirror(0));
            // Entries added within 100 ms join one step, and the 150 ms sleep starts a new one. So
            // items 0 and 1 share a step and item 2 has its own.
            undo.RecordAction(Mirror(1));
            System.Threading.Thread.Sleep(150);
            undo.AddCompletedAction(Mirror(2));
            Assert.Equal(3, changes);
            // Undoing a Rotate entry flips Mirror. The first undo flips only item 2 to true, and
            // the second flips items 0 and 1 together.
            undo.Undo();
            Assert.Equal(new[] { false, false, true }, items.Take(3).Select(p => p.Mirror));
            undo.Undo();
            Assert.Equal(new[] { true, true, true }, items.Take(3).Select(p => p.Mirror));
            Assert.False(undo.CanUndo);
            // Redo flips the last undone step back, which leaves items 0 and 1 false again.
            undo.Redo();
            Assert.Equal(new[] { false, false, true }, items.Take(3).Select(p => p.Mirror));
            Assert.True(undo.CanRedo);
            // A new entry drops what could be redone.
            undo.AddAction(Mirror(3));
            Assert.False(undo.CanRedo);

            var length = MapSettingsController.UndoHistoryLength;
            try
            {
                // With room for two steps, the first of the three separated entries is dropped.
                // Two undos flip item 2 from true to false and item 1 from false to true, while
                // item 0 stays false.
                MapSettingsController.UndoHistoryLength = 2;
                undo.ClearAllHistory();
                for (var i = 0; i < 3; i++)
                {
                    System.Threading.Thread.Sleep(150);
                    undo.AddAction(Mirror(i));
                }
                undo.Undo();
                undo.Undo();
                Assert.False(undo.CanUndo);
                Assert.Equal(new[] { false, true, false }, items.Take(3).Select(p => p.Mirror));
            }
            finally
            {
                // The shared history length is restored for the other tests.
                MapSettingsController.UndoHistoryLength = length;
            }
        }
    }
}
