/*
 * Tests the startup pieces apart from the scene: the settings store reading the two config files
 * in TestApp's copied folder, the language loader on a scratch folder, translation once the
 * program has started, and the version check against an account server started in this process.
 * The settings test overwrites both config files and writes the saved text back in finally, so
 * later tests read the originals.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class StartupRulesTests
    {
        [Fact]
        public void SettingsReadUserFileBeforeSystemFileIgnoringCaseAndDroppingEmptyValues()
        {
            var user = Path.Combine(TestApp.Folder, "dungeonbuilder.cfg");
            var system = Path.Combine(TestApp.Folder, "dungeonbuilder_system.cfg");
            // A missing user file is written back empty afterwards, not deleted.
            var savedUser = File.Exists(user) ? File.ReadAllText(user) : "";
            var savedSystem = File.ReadAllText(system);
            try
            {
                // "Empty: " keeps a space after its colon, so it loads as an empty value that is
                // dropped and the system file's value shows through, unlike the line below that
                // ends at its colon.
                File.WriteAllText(user, "Language: German\nEmpty: \nurl: http://a:1/x\n");
                File.WriteAllText(system, "language: English\nOnlySystem: 7\nEmpty: set\n");
                var store = new SettingsStore();
                Assert.False(store.LoadFailed);
                Assert.Equal("German", store.FetchSettingValue("LANGUAGE"));
                Assert.Equal("7", store.FetchSettingValue("onlysystem"));
                Assert.Equal("set", store.FetchSettingValue("Empty"));
                Assert.Equal("http://a:1/x", store.FetchSettingValue("url"));
                Assert.Null(store.FetchSettingValue("missing"));

                // A line that ends at its colon fails the whole load.
                File.WriteAllText(user, "broken:");
                Assert.True(new SettingsStore().LoadFailed);
            }
            finally
            {
                File.WriteAllText(user, savedUser);
                File.WriteAllText(system, savedSystem);
            }
        }

        [Fact]
        public void LanguageFilesLoadByNameWithLowerCaseKeysAndMergedSegments()
        {
            var folder = Path.Combine(TestApp.Folder, "langtest");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "en.xml"), "<Language><Entry Key=\"Hello\">Hi[LINEBREAK]there</Entry></Language>");
            // The part after # is a segment of "en", and its "hello" key differs from en.xml's
            // only in case.
            File.WriteAllText(Path.Combine(folder, "en#more.xml"), "<Language><Entry Key=\"hello\">other</Entry><Entry Key=\"Bye\">Bye</Entry></Language>");
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not a language");

            var languages = new LocalizationLoader().LoadXmlFiles(folder);

            // One key only: the segment file folds into "en" and the .txt file is skipped.
            Assert.Equal(new[] { "en" }, languages.Keys);
            Assert.Equal("Bye", languages["en"]["bye"]);
            Assert.Throws<IOException>(() => new LocalizationLoader().LoadXmlFiles(Path.Combine(folder, "missing")));
        }

        [Fact]
        public void TranslateUsesTheShippedEnglishFileAndFallsBackToTheKey()
        {
            // Start runs the program once; translation needs its loaded language files.
            TestApp.Start();
            Assert.Equal("Log In", "LogIn".Translate());
            Assert.Equal("No Such Key", "No Such Key".Translate());
        }

        [Fact]
        public void VersionCheckAnswersFromTheServerAndIsNullWithoutOne()
        {
            var url = AccountServer.Start("9.8.7");
            Assert.Equal("9.8.7", new AccountServerClient(url).GetLatestVersion());
            // Nothing is expected to listen on loopback port 1, so the request fails and the
            // client answers null.
            Assert.Null(new AccountServerClient("http://127.0.0.1:1/api").GetLatestVersion());
        }
    }
}
