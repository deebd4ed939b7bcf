/*
 * Drives the MarkLight example views through text commands passed to TestApp's Run, then checks
 * the template ids that Card and Level compute. It checks a click counter, a list selection label,
 * a window toggle, and a multi-line input's scroll position and handle size. Each UI test starts
 * the shared app first. Its finally block destroys what it opened and runs one more frame, because
 * Unity's Object.Destroy only takes effect at the end of a frame.
 */
using System.Linq;
using MarkLight.Examples.Data;
using UnityEngine;
using Xunit;
using static Tests.TestApp;

namespace Tests
{
    public class MarkLightExampleTests
    {

        [Fact]
        public void ExampleViewsCountClicksShowTheSelectedItemAndToggleTheirWindow()
        {
            TestApp.Start();
            try
            {
                // Each Run line is a command string, and "show" replies with text, so counts and
                // flags are compared to strings such as "2" and "True".
                Run("view ButtonsExample");
                Run("call ButtonsExample.ButtonClick");
                Run("call ButtonsExample.ButtonClick");
                // Two ButtonClick calls on the freshly shown view must leave the count at 2.
                Assert.Equal("2", Run("show ButtonsExample.ButtonClickCount"));

                Run("view ListExample");
                Run("call ListExample.ListItemSelected Banana");
                Assert.Equal("Banana", Run("show ListExample.SelectedItemLabel.Text"));

                Run("view WindowExample");
                // The window starts open, and each ToggleWindow flips IsOpen; closing it also
                // leaves IsActive false.
                Assert.Equal("True", Run("show WindowExample.Window.IsOpen"));
                Run("call WindowExample.ToggleWindow");
                Assert.Equal("False", Run("show WindowExample.Window.IsOpen"));
                Assert.Equal("False", Run("show WindowExample.Window.IsActive"));
                Run("call WindowExample.ToggleWindow");
                Assert.Equal("True", Run("show WindowExample.Window.IsOpen"));
            }
            finally
            {
                // Every behaviour whose type is in the basic examples namespace is destroyed,
                // which covers all three views opened above even when an assertion failed midway.
                foreach (var example in EngineLoop.Behaviours.Where(b => b.GetType().Namespace == "MarkLight.Examples.UI.Basic"))
                    Object.Destroy(example.gameObject);
                Run("frames 1");
            }
        }

        [Fact]
        public void AMultiLineInputStaysAtTheTopWhileEmptyAndSizesItsHandleToTheTextItGrowsTo()
        {
            TestApp.Start();
            Run("view InputFieldMultiLine");
            // Single fails unless the view command created exactly one such input.
            var input = EngineLoop.Behaviours.OfType<View.Views.InputFieldMultiLine>().Single();
            try
            {
                Run("frames 3");
                Assert.Equal("1", Run("show InputFieldMultiLine.TextInputPanel.VerticalNormalizedPosition"));
                // A text taller than the input: the input grows to it, as its layout sizes it.
                input.HeightHackLabel.AdjustToText.Value = MarkLight.AdjustToText.Height;
                // The 3000 characters make the label far taller than the input.
                input.HeightHackLabel.Text.Value = new string('a', 3000);
                Run("frames 1");
                // One frame lets the label size itself before its computed height is copied onto
                // the text input.
                input.TextInput.Height.Value = input.TextInputHeight.Value;
                Run("frames 3");
                // The expected handle size is the visible panel height over the content height, so
                // a 200 px panel over 800 px of text gives 0.25.
                Assert.Equal(input.TextInputPanel.ActualHeight / input.TextInputHeight.Value.Pixels, input.TextInputPanel.VerticalScrollbarHandleSize.Value);
            }
            finally
            {
                Object.Destroy(input.gameObject);
                Run("frames 1");
            }
        }

        [Fact]
        public void CardsAndLevelsNameTheirTemplates()
        {
            // Ranks 10 and 14 give Card0 and Card4.
            Assert.Equal("Card0", new Card { CardRank = 10 }.GetTemplateId());
            Assert.Equal("Card4", new Card { CardRank = 14 }.GetTemplateId());
            // A locked level names LockedLevel even though it has stars.
            Assert.Equal("LockedLevel", new Level { IsLocked = true, Stars = 3 }.GetTemplateId());
            Assert.Equal("Stars3", new Level { Stars = 3 }.GetTemplateId());
        }
    }
}
