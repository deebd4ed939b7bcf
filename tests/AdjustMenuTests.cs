/*
 * Tests of the Adjust menu that act as a user through the host command runner. Each test places
 * items with Place, opens the Adjust tool with ToolsMenu.AdjustClicked and picks items with Select
 * or Click. It then changes settings with "set", "call", "select" and key commands, and checks the
 * model objects, the AdjustView bound values and the objects drawn on the map. The group registry
 * is shared static state: the field keeps the groups found at construction, the constructor
 * empties the registry, and Dispose restores the registry after the base teardown. Waits of 0.15 s
 * between edits keep each edit its own undo step, so Ctrl+Z undoes just the edit that comes next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Model.Domain;
using Model.Enums;
using TMPro;
using UnityEngine;
using View.Views;
using View.Views.MapCanvas;
using Xunit;
using static Tests.TestApp;

namespace Tests
{
    /// <summary>
    /// The Adjust menu's settings of the selected items (groups, triggers, text, colour,
    /// characters, scale), driven through host/ on the canvas. Each test starts with no groups
    /// and puts the groups and the map back as found.
    /// </summary>
    public sealed class AdjustMenuTests : CanvasTestBase
    {
        // Screen points of the layout host/ gives the Adjust menu: swatch i and orientation button i.
        static string Swatch(int i) => $"mouse {40 * (i + 1)} 380";
        /// <summary>
        /// Both helpers only move the mouse, so the test then presses the button or calls the
        /// handler itself. For example, Swatch(5) gives "mouse 240 380" and OrientationButton(3)
        /// gives "mouse 240 440".
        /// </summary>
        static string OrientationButton(int i) => $"mouse {60 * (i + 1)} 440";

        /// <summary>
        /// Field initializers run before the constructor body, so this reads the registry before
        /// the constructor clears it.
        /// </summary>
        readonly List<PlaceableGroup> oldGroups = PlaceableGroup.GetAll();

        public AdjustMenuTests()
        {
            // An empty registry makes new groups number from "Group #1" and lets GetAll().Single()
            // find the one group a test made.
            PlaceableGroup.InitializeGroups(new List<PlaceableGroup>());
        }

        /// <summary>
        /// The mouse is moved off the canvas before the base teardown deletes every placeable, and
        /// the saved groups are put back only after that deletion.
        /// </summary>
        public override void Dispose()
        {
            Run("mouse 5 5");
            base.Dispose();
            PlaceableGroup.InitializeGroups(oldGroups);
        }

        /// <summary>
        /// Holds each space-separated modifier in order, presses the key, then releases the
        /// modifiers in the same order. For example, "LeftControl LeftShift" with "H" gives hold,
        /// hold, key H, release, release.
        /// </summary>
        static void Keys(string modifiers, string key)
        {
            foreach (var modifier in modifiers.Split(' '))
                Run("hold " + modifier);
            Run("key " + key);
            foreach (var modifier in modifiers.Split(' '))
                Run("release " + modifier);
        }

        /// <summary>
        /// The first click lands 400 map units below A, which is empty ground and leaves an empty
        /// selection, so the second click starts a new selection rather than adding to one. One
        /// frame then passes before the caller reads the view.
        /// </summary>
        void Select(Vector2 at)
        {
            Click(A + new Vector2(0, 400));
            Click(at);
            Run("frames 1");
        }

        static Transform OnMap(Placeable placeable) => MapCanvasGameObjectManager.GetPlaceableGameObject(placeable);

        /// <summary>
        /// Covers the group keys in one run: Ctrl+G to make a group, Ctrl+H and Ctrl+Shift+H to
        /// hide and reveal it, Ctrl+Shift+G to remove it, and Ctrl+Z to bring it back.
        /// </summary>
        [Fact]
        public void GroupsWithCtrlGSelectsTheWholeGroupHidesAndRevealsItAndUndoRestoresARemovedGroup()
        {
            Place("Decorate", "Wooden Table", A);
            Place("Decorate", "Wooden Table", D);
            var tables = Named("Wooden Table");
            Run("call ToolsMenu.AdjustClicked");
            Click(A);
            Run("hold LeftControl");
            // With LeftControl held, this click adds the second table to the selection, and G
            // pressed while Control is still held groups both tables.
            Click(D);
            Run("key G");
            Run("release LeftControl");
            Run("frames 1");
            var group = PlaceableGroup.GetAll().Single();
            Assert.Equal("Group #1", group.Name);
            Assert.Same(group, AdjustView.CurrentGroup);
            Assert.True(AdjustView.GroupCheckBoxChecked.Value);

            // One click on a grouped table now selects both tables. The check orders both sides by
            // x because the order of the selection is not part of the expected result.
            Select(A);
            Assert.Equal(tables.OrderBy(p => p.Position.x), Adjust.Selection.OrderBy(p => p.Position.x));
            // Ctrl+H hides the selection and clears it. After half a second the scene tree shows
            // both tables at alpha 0.00, and each table is flagged ManuallyHidden.
            Keys("LeftControl", "H");
            Assert.Null(Adjust.Selection);
            Run("wait 0.5");
            Assert.Equal(2, Run("tree Placeables").Split('\n').Count(l => l.Contains("Wooden Table") && l.Contains("alpha 0.00")));
            Assert.All(tables, t => Assert.True(t.ManuallyHidden));
            Keys("LeftControl LeftShift", "H");
            Run("wait 0.5");
            // Ctrl+Shift+H brings the sprites back to full alpha and clears the flag.
            Assert.All(tables, t => Assert.Equal(1f, OnMap(t).GetComponent<SpriteRenderer>().color.a));
            Assert.All(tables, t => Assert.False(t.ManuallyHidden));

            Select(A);
            // The wait keeps the group's removal a separate undo step from the earlier edits.
            Run("wait 0.15");
            Keys("LeftControl LeftShift", "G");
            Run("frames 1");
            Assert.Empty(PlaceableGroup.GetAll());
            Assert.Null(AdjustView.CurrentGroup);
            Assert.False(AdjustView.GroupCheckBoxChecked.Value);
            // Ctrl+Shift+G with no group, like Ctrl+G with one, does nothing.
            Keys("LeftControl LeftShift", "G");
            Assert.Empty(PlaceableGroup.GetAll());

            Run("wait 0.15");
            // The undo returns the same group object, not a copy, and selecting a table then
            // selects both of its members again.
            Keys("LeftControl", "Z");
            Assert.Same(group, PlaceableGroup.GetAll().Single());
            Select(A);
            Assert.Same(group, AdjustView.CurrentGroup);
            Assert.Equal(2, Adjust.Selection.Count);
        }

        [Fact]
        public void UndoingTheGroupOfASingleItemTakesItOffTheMenu()
        {
            Place("Decorate", "Wooden Table", A);
            Run("call ToolsMenu.AdjustClicked");
            Click(A);
            Keys("LeftControl", "G");
            Assert.True(AdjustView.GroupCheckBoxChecked.Value);
            // The wait separates the grouping from the undo, so Ctrl+Z undoes only the grouping.
            Run("wait 0.15");
            // The undo deletes the group while the item stays selected.
            Keys("LeftControl", "Z");
            Assert.Null(AdjustView.CurrentGroup);
            Assert.False(AdjustView.GroupCheckBoxChecked.Value);
        }

        [Fact]
        public void GroupNamesStayUniqueAndDeletingAGroupedSelectionUndoesWithItsGroup()
        {
            var first = new PlaceableGroup();
            var second = new PlaceableGroup();
            // New groups take numbers in creation order.
            Assert.Equal(("Group #1", "Group #2"), (first.Name, second.Name));
            // A name another group holds is refused; a deleted group's name is free again.
            second.Name = "Group #1";
            Assert.Equal("Group #2", second.Name);
            // The refused rename took no number, so the next group is #3.
            Assert.Equal("Group #3", new PlaceableGroup().Name);
            first.Delete();
            // After "Group #1" is deleted, the next group gets that freed number rather than #4.
            Assert.Equal("Group #1", new PlaceableGroup().Name);
            // The registry is emptied again so the map part below starts with no groups.
            PlaceableGroup.InitializeGroups(new List<PlaceableGroup>());

            Place("Decorate", "Wooden Table", A);
            Place("Decorate", "Wooden Table", D);
            Run("call ToolsMenu.AdjustClicked");
            // The box runs along the row through A and D, so it selects just the two tables.
            Drag(A + new Vector2(-100, -5), D + new Vector2(100, 5));
            Keys("LeftControl", "G");
            var group = PlaceableGroup.GetAll().Single();
            group.Name = "Treasure";
            // A pasted copy of a named group is a new group named after it.
            Run("wait 0.15");
            Run("hold LeftControl");
            Run("key C");
            // The paste point is 308 map units below A, so the copies do not land on the
            // originals.
            MouseAt(A + new Vector2(0, 308));
            Run("key V");
            Run("release LeftControl");
            Run("frames 1");
            Assert.Equal(4, Named("Wooden Table").Count);
            Assert.Equal("Treasure #2", AdjustView.CurrentGroup.Name);
            // The copy's group takes the source group's name plus the next free number.
            Assert.Equal(new[] { "Treasure", "Treasure #2" }, PlaceableGroup.GetAll().Select(g => g.Name));

            Select(A);
            Run("wait 0.15");
            // Deleting the original pair also removes their group, which leaves only "Treasure
            // #2".
            Run("key Delete");
            Assert.Equal(2, Named("Wooden Table").Count);
            Assert.Equal("Treasure #2", PlaceableGroup.GetAll().Single().Name);
            Keys("LeftControl", "Z");
            Assert.Equal(4, Named("Wooden Table").Count);
            // The undo brings the tables back and restores their group object, which is listed
            // after the group that stayed.
            Assert.Equal(new[] { "Treasure #2", "Treasure" }, PlaceableGroup.GetAll().Select(g => g.Name));
            Select(A);
            Assert.Same(group, AdjustView.CurrentGroup);
        }

        [Fact]
        public void TriggerSettingsWriteBackAndTheGroupListsKeepAGroupInOneListOnly()
        {
            // Builds a group with an empty item list and a chosen name. The three names test the
            // sort order of the trigger rows.
            PlaceableGroup Group(string name)
            {
                var group = new PlaceableGroup();
                group.SetItems(new List<Guid>());
                group.Name = name;
                return group;
            }
            var ten = Group("Group #10");
            var two = Group("Group #2");
            var cellar = Group("Cellar");
            Place("Decorate", "Wooden Table", A);
            var table = Named("Wooden Table").Single();
            Run("call ToolsMenu.AdjustClicked");
            Select(A);
            // An item with no trigger settings shows the trigger box unchecked.
            Assert.False(AdjustView.TriggerCheckBoxChecked.Value);

            // Checking the box gives the item trigger settings with AllowHighlight on, and each
            // following "set" writes straight into table.TriggerSettings.
            Run("set AdjustMenu.TriggerCheckBoxChecked true");
            Assert.True(AdjustView.TriggerAllowHighlight.Value);
            Run("set AdjustMenu.TriggerAllowHighlight false");
            Run("set AdjustMenu.TriggerHideWhenTriggered true");
            Assert.False(table.TriggerSettings.AllowHighlight);
            Assert.True(table.TriggerSettings.HideWhenTriggered);
            // Digit runs sort by value: Group #2 before Group #10.
            Assert.Equal(new[] { cellar, two, ten }, AdjustView.TriggerGroupsToHide.Select(r => r.Group));
            Assert.Equal(new[] { cellar, two, ten }, AdjustView.TriggerGroupsToReveal.Select(r => r.Group));

            Run("frames 2");
            // Rows follow the sorted order Cellar, Group #2, Group #10. So hide row 1 is "two" and
            // reveal row 2 is "ten".
            Run("set AdjustMenu.TriggerGroupsToHide.1.Checked true");
            Run("set AdjustMenu.TriggerGroupsToReveal.2.Checked true");
            Assert.Equal(new[] { two.Id }, table.TriggerSettings.GroupsToHideWhenTriggered);
            Assert.Equal(new[] { ten.Id }, table.TriggerSettings.GroupsToRevealWhenTriggered);
            // A group chosen in one list disables its row in the other list: "two" is hidden, so
            // its reveal row is disabled, and "ten" is revealed, so its hide row is disabled.
            Assert.True(AdjustView.TriggerGroupsToReveal[1].Disabled.Value);
            Assert.True(AdjustView.TriggerGroupsToHide[2].Disabled.Value);
            Assert.False(AdjustView.TriggerGroupsToHide[0].Disabled.Value);
            // Unchecking the hide row removes the id and enables the matching reveal row again.
            Run("set AdjustMenu.TriggerGroupsToHide.1.Checked false");
            Assert.Empty(table.TriggerSettings.GroupsToHideWhenTriggered);
            Assert.False(AdjustView.TriggerGroupsToReveal[1].Disabled.Value);

            // Selected again, the rows show what was stored.
            Select(A);
            Assert.True(AdjustView.TriggerCheckBoxChecked.Value);
            Assert.True(AdjustView.TriggerHideWhenTriggered.Value);
            Assert.False(AdjustView.TriggerAllowHighlight.Value);
            Assert.Equal(new[] { false, false, true }, AdjustView.TriggerGroupsToReveal.Select(r => r.Checked.Value));
            Assert.Equal(new[] { false, false, true }, AdjustView.TriggerGroupsToHide.Select(r => r.Disabled.Value));
            // Turning the trigger box off sets the item's trigger settings back to null.
            Run("set AdjustMenu.TriggerCheckBoxChecked false");
            Assert.Null(table.TriggerSettings);
        }

        [Fact]
        public void EditsATextsContentFontAlignmentOrientationBoxAndSizeOnTheMapAndAPasteKeepsThem()
        {
            Place("Decorate", "Text", A);
            var text = (PlaceableText)Named("Text").Single();
            // The TextMeshPro on the map object is the one the font, alignment and size checks
            // read.
            var onMap = OnMap(text).GetComponent<TextMeshPro>();
            Run("call ToolsMenu.AdjustClicked");
            Select(A);
            Assert.True(AdjustView.TextSelected.Value);

            // The verbatim string sends a backslash followed by n, and the stored text holds a
            // real line break. TextEditOver is what commits the edited text to the item.
            Run(@"set AdjustMenu.SelectedPlaceableText.Text Hello\nworld");
            Run("call AdjustMenu.TextEditOver");
            Assert.Equal("Hello\nworld", text.Text);
            Assert.Contains("text \"Hello\nworld\"", Run("tree Placeables"));
            // Index 4 of the font list and index 2 of the alignment list are the entries the
            // asserts name. Each choice takes effect only when its change handler is called.
            Run("select AdjustMenu.Fonts 4");
            Run("call AdjustMenu.FontChanged");
            Assert.Equal(Model.Enums.Font.Bilbo, text.Font);
            Assert.Equal("Bilbo-Regular", onMap.font.name);
            Run("select AdjustMenu.TextAlignments 2");
            Run("call AdjustMenu.TextAlignmentChanged");
            Assert.Equal(TextAlignmentOptions.Center, onMap.alignment);
            // The mouse goes over the button first, then the handler is called with the button's
            // name.
            Run(OrientationButton(3));
            Run("call AdjustMenu.TextOrientationSet ButtonTextOrientationIsoUpWall -");
            Assert.Equal(TextOrientation.IsoUpWall, text.Orientation);
            Assert.Equal(IsoPlacementMath.GetTextOrientationRotation(TextOrientation.IsoUpWall).eulerAngles, OnMap(text).rotation.eulerAngles);
            Assert.True(AdjustView.ButtonTextOrientationIsoUpWall.ToggleValue.Value);
            Assert.False(AdjustView.ButtonTextOrientationNormal.ToggleValue.Value);
            // Away from the other buttons the orientation is Normal.
            Run(OrientationButton(2));
            Run("call AdjustMenu.TextOrientationSet ButtonTextOrientationNormal -");
            Assert.Equal(TextOrientation.Normal, text.Orientation);
            Run(OrientationButton(1));
            Run("call AdjustMenu.TextOrientationSet ButtonTextOrientationIsoDownFloor -");
            Assert.Equal(TextOrientation.IsoDownFloor, text.Orientation);

            // Each single click steps the width, height or font size by exactly 1, and the map
            // object's sizeDelta and fontSize follow.
            var (width, height, size) = (text.Width, text.Height, text.FontSize);
            Run("call AdjustMenu.TextBoxWidthIncreaseClicked");
            Run("call AdjustMenu.TextBoxHeightDecreaseClicked");
            Run("call AdjustMenu.TextFontSizeDecreaseClicked");
            Assert.Equal((width + 1, height - 1, size - 1), (text.Width, text.Height, text.FontSize));
            Assert.Equal(new Vector2(width + 1, height - 1), ((RectTransform)OnMap(text)).sizeDelta);
            Assert.Equal(size - 1, onMap.fontSize);
            // Held, the step grows with the time held: far more than one step per half second.
            Run("call AdjustMenu.TextFontSizeIncreaseMouseDown");
            Run("wait 0.6");
            Run("call AdjustMenu.TextFontSizeIncreaseClicked");
            // Only 0.6 s of holding goes by, yet the size grows by more than five steps. The size
            // is passed as the assert message so a failure shows the reached value.
            Assert.True(text.FontSize > size + 5, text.FontSize.ToString());

            Run("hold LeftControl");
            Run("key C");
            MouseAt(D);
            Run("key V");
            Run("release LeftControl");
            // After the paste, the selection holds only the new copy.
            var copy = (PlaceableText)Adjust.Selection.Single();
            Assert.NotSame(text, copy);
            Assert.Equal((text.Text, text.Font, text.TextAlignment, text.Orientation), (copy.Text, copy.Font, copy.TextAlignment, copy.Orientation));
        }

        [Fact]
        public void SwatchesHexAndRgbSetATextsColourAndACharactersTintWithItsPreview()
        {
            Place("Decorate", "Text", A);
            Place("Decorate", "Adventurer", D);
            var text = (PlaceableText)Named("Text").Single();
            var adventurer = (PlaceableCharacter)Named("Adventurer").Single();
            Run("call ToolsMenu.AdjustClicked");
            Select(A);

            // The mouse goes to swatch 5 and the left button is pressed and released there. This
            // sets the colour, fills the hex field and turns on that swatch's toggle.
            Run(Swatch(5));
            Run("down 0");
            Run("up 0");
            Assert.Equal("#222282", text.Color);
            Assert.Equal("#222282", AdjustView.ColorHex.Value);
            Assert.True(AdjustView.ColorButtonText5.ToggleValue.Value);
            Assert.Contains("color #222282", Run("tree Placeables"));
            // A typed hex value replaces the colour and turns off the swatch toggle, since it no
            // longer matches the swatch.
            Run("set AdjustMenu.ColorHex #123456");
            Run("call AdjustMenu.ColorHexValueChanged");
            Assert.Equal("#123456", text.Color);
            Assert.False(AdjustView.ColorButtonText5.ToggleValue.Value);
            // A hex value with a non-hex digit is ignored, so the colour stays #123456.
            Run("set AdjustMenu.ColorHex #12345G");
            Run("call AdjustMenu.ColorHexValueChanged");
            Assert.Equal("#123456", text.Color);
            // Each channel is clamped to 0 to 255, then written as two hex digits: 300 becomes FF,
            // 128 becomes 80 and 0 becomes 00, giving #FF8000. The hex field is rewritten to
            // match.
            Run("set AdjustMenu.ColorR 300");
            Run("set AdjustMenu.ColorG 128");
            Run("set AdjustMenu.ColorB 0");
            Run("call AdjustMenu.ColorRgbValueChanged");
            Assert.Equal("#FF8000", text.Color);
            Assert.Equal("#FF8000", AdjustView.ColorHex.Value);
            // A channel that is not a number leaves the colour unchanged.
            Run("set AdjustMenu.ColorB x");
            Run("call AdjustMenu.ColorRgbValueChanged");
            Assert.Equal("#FF8000", text.Color);
            Assert.Contains("color #FF8000", Run("tree Placeables"));

            // The character's swatches: a colour blends into the preview; the first is the map colour, stored as none.
            Select(D);
            Assert.True(AdjustView.CharacterSelected.Value);
            Run(Swatch(1));
            Run("down 0");
            Run("up 0");
            Assert.Equal("#565656", adventurer.ColourTint);
            var mapColour = AppBootstrap.Session.MapColor.Value;
            // The preview tint is the map colour blended toward the chosen tint with weight 0.5.
            Assert.Equal(ColorHelper.BlendTowardGrayColorWeighted(mapColour, "#565656", 0.5f), AdjustView.SelectedImageTint.Value);
            Run(Swatch(0));
            Run("down 0");
            Run("up 0");
            // Swatch 0 clears the tint to null, and the preview shows the plain map colour.
            Assert.Null(adventurer.ColourTint);
            Assert.Equal(mapColour, AdjustView.SelectedImageTint.Value);
            // Editing the character left the text's colour alone.
            Assert.Equal("#FF8000", text.Color);
        }

        [Fact]
        public void SightRangeStaysWithin0To60TilesAndThePlayerFlagIsWrittenToTheCharacter()
        {
            Place("Decorate", "Adventurer", A);
            var adventurer = (PlaceableCharacter)Named("Adventurer").Single();
            Run("call ToolsMenu.AdjustClicked");
            Select(A);
            Assert.Equal("0", AdjustView.SightRange.Value);

            // A decrease at 0 stays at 0, and an increase at 0 gives 1.
            Run("call AdjustMenu.TextBoxSightRangeDecreaseClicked");
            Assert.Equal(0, adventurer.SightRadius);
            Assert.Equal("0", AdjustView.SightRange.Value);
            Run("call AdjustMenu.TextBoxSightRangeIncreaseClicked");
            Assert.Equal(1, adventurer.SightRadius);
            Assert.Equal("1", AdjustView.SightRange.Value);
            // Typed values are clamped to 0 to 60 and written back to the field: 75 gives 60 and
            // -4 gives 0. An increase at 60 stays at 60.
            Run("set AdjustMenu.SightRange 75");
            Assert.Equal(60, adventurer.SightRadius);
            Assert.Equal("60", AdjustView.SightRange.Value);
            Run("call AdjustMenu.TextBoxSightRangeIncreaseClicked");
            Assert.Equal(60, adventurer.SightRadius);
            Run("set AdjustMenu.SightRange -4");
            Assert.Equal(0, adventurer.SightRadius);
            // Text that is not a number is rejected, and both the radius and the field return to
            // 12.
            Run("set AdjustMenu.SightRange 12");
            Run("set AdjustMenu.SightRange twelve");
            Assert.Equal(12, adventurer.SightRadius);
            Assert.Equal("12", AdjustView.SightRange.Value);
            // An empty field stays empty rather than being filled with a number.
            Run("set AdjustMenu.SightRange");
            Assert.Equal("", AdjustView.SightRange.Value);
            // Half a second and more of holding speeds up the steps, and the result still stays at
            // or below 60.
            Run("call AdjustMenu.TextBoxSightRangeIncreaseMouseDown");
            Run("wait 0.6");
            Run("call AdjustMenu.TextBoxSightRangeIncreaseClicked");
            Assert.InRange(adventurer.SightRadius, 16, 60);

            Run("set AdjustMenu.SelectedCharacter.PlayerCharacter true");
            // Selecting the character again reads the stored player flag back into the view.
            Select(A);
            Assert.True(AdjustView.PlayerCharacter.Value);
        }

        [Fact]
        public void ScaleSetsTheCustomScaleWithin10To500PercentAndKeepsTheItemOnItsBase()
        {
            // Writes a one-item custom template with DrawingOffsetY -40 under the test folder. The
            // scale checks below depend on that offset.
            var folder = Path.Combine(TestApp.Folder, "custom", "test adjust");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "tall.xml"), "<Placeables><Placeable Name=\"Test Statue\"><Setting Key=\"Category\" Value=\"Tests\" />" +
                "<Setting Key=\"ImagePath\" Value=\"art/decorate/wooden_table.png\" /><Setting Key=\"Type\" Value=\"Decoration\" /><Setting Key=\"DrawingOffsetY\" Value=\"-40\" /></Placeable></Placeables>");
            // The template keys present before loading are recorded, so the finally block removes
            // only the templates this test added.
            var registered = new HashSet<string>(PlaceableTemplate.ExistingMasters.Keys);
            try
            {
                AppBootstrap.TemplateLoader.LoadTemplatesFromCustomDirectory("[CustomDir]/test adjust/");
                Place("Decorate", "Test Statue", A);
                Place("Build", "Stone Floor", D);
                var statue = Named("Test Statue").Single();
                var y = statue.Position.y;
                Run("call ToolsMenu.AdjustClicked");
                // A floor drawn by rectangle does not scale.
                Select(D);
                Assert.False(AdjustView.CanScale.Value);
                Select(statue.Position);
                Assert.Equal("100", AdjustView.AssetScale.Value);
                Assert.True(AdjustView.CanScale.Value);

                // The percentage is cut to a whole number, so 150.7 gives 1.5 and the field shows
                // "150". The y position moves by DrawingOffsetY × (scale − 1): -40 × 0.5 = -20.
                Run("set AdjustMenu.AssetScale 150.7");
                Assert.Equal(1.5f, statue.CustomScale);
                Assert.Equal("150", AdjustView.AssetScale.Value);
                Assert.Equal(y - 20, statue.Position.y, 2);
                Assert.Equal(new Vector2(1.5f, 1.5f), (Vector2)OnMap(statue).localScale);
                // Mirrored, it keeps its scale.
                Run("key M");
                // Mirroring negates only the x scale, and a second M undoes it.
                Assert.Equal(new Vector2(-1.5f, 1.5f), (Vector2)OnMap(statue).localScale);
                Run("key M");
                // Values are clamped to 10 to 500 percent. For 5 %, the shift is -40 × (0.1 − 1) =
                // +36, and 900 % becomes 5.
                Run("set AdjustMenu.AssetScale 5");
                Assert.Equal(0.1f, statue.CustomScale);
                Assert.Equal(y + 36, statue.Position.y, 2);
                Run("set AdjustMenu.AssetScale 900");
                Assert.Equal(5f, statue.CustomScale);
                Assert.Equal("500", AdjustView.AssetScale.Value);
                // Zero is rejected rather than clamped, so the scale stays at 5 and the field
                // shows "500".
                Run("set AdjustMenu.AssetScale 0");
                Assert.Equal(5f, statue.CustomScale);
                Assert.Equal("500", AdjustView.AssetScale.Value);
                Run("set AdjustMenu.AssetScale");
                Assert.Equal("", AdjustView.AssetScale.Value);
            }
            finally
            {
                // ToList copies the new keys first, because removing entries while enumerating the
                // dictionary's Keys would throw.
                foreach (var key in PlaceableTemplate.ExistingMasters.Keys.Where(k => !registered.Contains(k)).ToList())
                    PlaceableTemplate.ExistingMasters.Remove(key);
                Directory.Delete(folder, true);
            }
        }
    }
}
