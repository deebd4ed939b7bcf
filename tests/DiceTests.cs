/*
 * Drives the dice roller on the Roll tab through text commands sent with Run and checks what the
 * result fields and tooltip show. InRollTab wraps each test so play mode and the selected sub-menu
 * come back even when an assert throws. Parse turns a result back into numbers so each die can be
 * range-checked and summed.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using View.Views;
using Xunit;
using static Tests.TestApp;

namespace Tests
{
    public class DiceTests
    {

        /// <summary>Opens the Roll tab in play mode (F5, then the tab), and leaves both as they were.</summary>
        static void InRollTab(Action test)
        {
            TestApp.Start();
            // Both values are captured before anything changes so the finally block can restore
            // them. F5 toggles play mode, so it is pressed only when play mode was off, and
            // pressed again afterwards only in that case.
            var tab = ViewModelMaster.ToolsMenuViewModel.SelectedSubMenu;
            var playMode = AppBootstrap.Session.IsLocked.Value;
            if (!playMode)
                Run("key F5");
            Run("call ToolsMenu.DecorateClicked");
            Run("frames 2");
            try
            {
                test();
            }
            finally
            {
                if (!playMode)
                    Run("key F5");
                ViewModelMaster.ToolsMenuViewModel.SelectedSubMenu = tab;
                Run("frames 2");
            }
        }

        /// <summary>"total (a + b ...)" read back into its total and dice.</summary>
        static (int total, int[] dice) Parse(string result)
        {
            // For "9 (2 + 6 + 1)" the groups are "9" and "2 + 6 + 1", giving total 9 and dice [2,
            // 6, 1].
            var match = Regex.Match(result, @"^(\d+) \((.*)\)$");
            Assert.True(match.Success, result);
            return (int.Parse(match.Groups[1].Value), match.Groups[2].Value.Split(new[] { " + " }, StringSplitOptions.None).Select(int.Parse).ToArray());
        }

        [Fact]
        public void RollsTheChosenCountOfDiceAfterHalfASecond()
        {
            InRollTab(() =>
            {
                Assert.Equal("True", Run("show ToolsMenu.RollTab.IsActive"));
                Run("set RollMenu.NumberOfD6 3");
                Run("call RollMenu.RollD6Clicked");
                // Right after the click the field holds a placeholder. Waiting 0.6 s gives the
                // half-second roll some margin.
                Assert.Equal("Rolling...", Run("show RollMenu.ResultForD6"));
                Run("wait 0.6");

                var (total, dice) = Parse(Run("show RollMenu.ResultForD6"));
                Assert.Equal(3, dice.Length);
                Assert.All(dice, d => Assert.InRange(d, 1, 6));
                Assert.Equal(dice.Sum(), total);
            });
        }

        [Fact]
        public void CountsAreClampedOneDieShowsItsTotalAndLongResultsAreCutWithTheWholeOnHover()
        {
            InRollTab(() =>
            {
                // Each pair is the typed text and the count read back: 250 is capped at 100, text
                // and 0 fall to 1, and a leading zero is dropped.
                foreach (var (typed, count) in new[] { ("250", "100"), ("abc", "1"), ("07", "7"), ("0", "1") })
                {
                    Run("set RollMenu.NumberOfD4 " + typed);
                    Assert.Equal(count, Run("show RollMenu.NumberOfD4"));
                }

                Run("set RollMenu.NumberOfD12 1");
                Run("call RollMenu.RollD12Clicked");
                Run("wait 0.6");
                // With one die the result is the bare number, not the "total (dice)" form, so it
                // is parsed directly.
                Assert.InRange(int.Parse(Run("show RollMenu.ResultForD12")), 1, 12);

                Run("set RollMenu.NumberOfD20 100");
                Run("call RollMenu.RollD20Clicked");
                Run("wait 0.6");
                Run("call RollMenu.MouseOverD20Result");
                Run("wait 0.6");
                var full = Run("show ToolTip.Text");
                Run("call RollMenu.ResetTooltip");

                // The tooltip breaks lines after a '+'; the shown text is the first 11 characters.
                Assert.Contains("+\n", full);
                // The break replaces the space after a '+', so turning it back into a space
                // restores the " + " separators Parse splits on.
                full = full.Replace("\n", " ");
                var (total, dice) = Parse(full);
                Assert.Equal(100, dice.Length);
                Assert.All(dice, d => Assert.InRange(d, 1, 20));
                Assert.Equal(dice.Sum(), total);
                Assert.Equal(full.Substring(0, 11) + " ...", Run("show RollMenu.ResultForD20"));
            });
        }
    }
}
