using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using View.Views;
using Xunit;

namespace Tests
{
    public class StartupTests
    {
        [Fact]
        public void StartsThroughTheSplashScreenToTheLoginWindow()
        {
            TestApp.Start();

            // The main scene is loaded and the splash scene is gone.
            Assert.True(SceneManager.GetSceneByName("DungeonBuilder").isLoaded);
            Assert.False(SceneManager.GetSceneByName("SplashScreen").isLoaded);
            // The catalogue was built and both menus loaded.
            Assert.False(ToolsMenu.IsBusy);
            // The login window is initialised in English, offline (no account server runs).
            var logIn = EngineLoop.Behaviours.OfType<LogIn>().Single();
            Assert.Equal("Welcome", logIn.LabelWelcome.Value);
            Assert.True(logIn.ShowOfflineMode.Value);
            Assert.Equal("Try the Demo", logIn.LabelLogIn.Value);
        }
    }
}
