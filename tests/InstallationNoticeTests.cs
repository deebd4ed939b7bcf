/*
 * Checks the start-up notice that appears when install files are missing or when the version check
 * answers a newer version. Each test goes through WithLatestVersion, which writes the answer into
 * the static MapSettingsController.StatusMessage, re-runs InstallationNotice.Initialize plus one
 * frame, and only then runs the test body. Afterwards it clears the quit flag, puts the old answer
 * back and initializes again, so later tests see a notice built from the original state. Notice
 * state is read straight from the behaviour's bound values.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using View.Views;
using Xunit;
using static Tests.TestApp;

namespace Tests
{
    public class InstallationNoticeTests
    {

        /// <summary>
        /// Single throws unless the scene holds exactly one InstallationNotice.
        /// </summary>
        static InstallationNotice Notice => EngineLoop.Behaviours.OfType<InstallationNotice>().Single();

        /// <summary>Runs the notice's start-up check with this answer from the version check, then restores both.</summary>
        static void WithLatestVersion(string version, System.Action test)
        {
            TestApp.Start();
            // The property is static, so SetValue takes null as its target; the notice treats this
            // value as the latest version the check answered.
            var status = typeof(MapSettingsController).GetProperty("StatusMessage");
            var saved = MapSettingsController.StatusMessage;
            status.SetValue(null, version);
            try
            {
                // Initialize is what reads the answer and the install files, so it must run after
                // the value is set, with a frame before any value is read.
                Run("call InstallationNotice.Initialize");
                Run("frames 1");
                test();
            }
            finally
            {
                // Cleared first so a Quit clicked inside the test does not leave the loop set to
                // quit for the tests that follow.
                typeof(EngineLoop).GetProperty("QuitRequested").SetValue(null, false);
                status.SetValue(null, saved);
                // Re-initializing with the restored answer rebuilds the notice for later tests.
                Run("call InstallationNotice.Initialize");
                Run("frames 1");
            }
        }

        [Fact]
        public void ShowsWhenInstallFilesAreMissingUntilTheUserQuits()
        {
            var config = Path.Combine(TestApp.Folder, "dungeonbuilder.cfg");
            var custom = Path.Combine(TestApp.Folder, "custom");
            // Passing the running version means no update message, so an active notice afterwards
            // can only come from the missing file.
            WithLatestVersion(MapSettingsController.AppVersion, () =>
            {
                Assert.False(Notice.IsActive.Value);
                foreach (var missing in new[] { config, custom })
                {
                    var aside = missing + ".aside";
                    // Moving the file or folder aside, rather than deleting it, lets the finally
                    // block put it back even when Initialize throws.
                    if (missing == config) File.Move(config, aside); else Directory.Move(custom, aside);
                    try
                    {
                        Run("call InstallationNotice.Initialize");
                        Run("frames 1");
                    }
                    finally
                    {
                        // Restored before the asserts; the notice keeps what Initialize saw, so
                        // the checks still reflect the missing file.
                        if (missing == config) File.Move(aside, config); else Directory.Move(aside, custom);
                    }
                    Assert.True(Notice.IsActive.Value);
                    Assert.True(Notice.ImportantFilesMissing.Value);
                    // The missing-files layout has a different height from the update-only layout
                    // checked in the next test (200).
                    Assert.Equal(328, Notice.AdaptiveHeight.Value.Value);

                    // OK on the update message does not close the missing-files notice; Quit ends the program.
                    Run("call InstallationNotice.DownloadOkClicked");
                    Assert.True(Notice.IsActive.Value);
                    Run("call InstallationNotice.QuitClicked");
                    Assert.True(EngineLoop.QuitRequested);
                    // Reset on each pass so the check on the next missing item starts with the
                    // flag false.
                    typeof(EngineLoop).GetProperty("QuitRequested").SetValue(null, false);
                }
            });
        }

        [Fact]
        public void ShowsTheLatestVersionTheServerAnswersUntilOk()
        {
            // AccountServer.Start serves "2.0.0"; feeding the client's answer into the notice
            // covers the real request path rather than a typed string.
            var latest = new AccountServerClient(AccountServer.Start("2.0.0")).GetLatestVersion();
            WithLatestVersion(latest, () =>
            {
                Assert.True(Notice.IsActive.Value);
                Assert.False(Notice.ImportantFilesMissing.Value);
                Assert.True(Notice.UpdateAvailable.Value);
                Assert.Equal("Good news! Version 2.0.0 is available.", Notice.LabelLatestVersion.Value);
                Assert.Equal(200, Notice.AdaptiveHeight.Value.Value);
                Run("call InstallationNotice.DownloadOkClicked");
                Assert.False(Notice.IsActive.Value);
            });
        }

        [Fact]
        public void NoUpdateForTheRunningOrACompatibleVersionOrNoAnswer()
        {
            // Three answers that must leave the notice hidden: the running version, the first
            // listed compatible version, and no answer at all (null).
            foreach (var version in new[] { MapSettingsController.AppVersion, MapSettingsController.CompatibleVersions[0], null })
                WithLatestVersion(version, () => Assert.False(Notice.IsActive.Value));
            // A version that is neither the running one nor listed as compatible does open the
            // notice.
            WithLatestVersion("1.4.5", () => Assert.True(Notice.IsActive.Value));
        }
    }
}
