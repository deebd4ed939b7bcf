/*
 * Runs the startup splash screen and loads the main application behind it in stages. Start logs
 * basic info, loads cached info, maximizes the window when it nearly fills the largest resolution,
 * and sets the translated texts. Update polls each frame. It shows the server status message once
 * it appears. On the first frame it initializes the placeable tree and starts LoadApplication.
 * Once that coroutine sets readyForHeavyViews, Update starts LoadHeavyViews. The boolean fields
 * make sure each stage starts only once. LoadHeavyViews ends by focusing the main view and turning
 * off the splash camera.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace View.Views
{
    public class SplashScreen : MonoBehaviour
    {
        #region Public

        public SpriteRenderer SplashScreenSprite;
        public Transform DevelopedBy;
        public Transform MadePossibleByYou;
        public Transform Loading;
        public Transform ComponentLoading;
        public Transform Version;
        public Transform ServerVersion;
        public Camera SplashCamera;

        #endregion

        #region Private

        /// <summary>
        /// Cleared once the status message has been shown, so the text is set only on the first
        /// frame it is non-null.
        /// </summary>
        private bool awaitingServerVersion = true;
        private bool loadingApplication;
        private bool readyForHeavyViews;
		private bool loadingHeavyViews;
        private bool doneLoading;

        #endregion
        
        #region Methods

        private void Start()
        {
            LogBasicInfo();
			AppBootstrap.LoadCachedInfo();
			// Takes the last entry of Screen.resolutions. If that array is empty, Last throws.
			var lastResolution = Screen.resolutions.Last();

            // With a last resolution of 1920x1080, a 1830x940 window passes, because 1830 × 1.05 =
            // 1921.5 and 940 × 1.15 = 1081. The window is then maximized.
            if (Screen.width * 1.05 > lastResolution.width && Screen.height * 1.15 > lastResolution.height)
            {
                WindowController.MaximizeWindow();
            }

            DevelopedBy.GetComponent<TMPro.TextMeshPro>().text = LanguageCatalog.Translate("DevelopedBy");
            MadePossibleByYou.GetComponent<TMPro.TextMeshPro>().text = LanguageCatalog.Translate("MadePossibleByYou");
            Loading.GetComponent<TMPro.TextMeshPro>().text = LanguageCatalog.Translate("Loading");
            ComponentLoading.GetComponent<TMPro.TextMeshPro>().text = LanguageCatalog.Translate("Placeables");
            Version.GetComponent<TMPro.TextMeshPro>().text = MapSettingsController.AppVersion;
        }
        
        private void LogBasicInfo()
        {
            DebugLogger.LogInfoFormattedBlock(
                $"Dungeon Builder Version: {MapSettingsController.AppVersion}" +
                $"\nOS: {SystemInfo.operatingSystem}" +
                $"\nDirectory: {Directory.GetCurrentDirectory()}");
        }

        private void Update()
        {
            if (MapSettingsController.StatusMessage != null && awaitingServerVersion)
            {
                ServerVersion.GetComponent<TMPro.TextMeshPro>().text = MapSettingsController.StatusMessage;
                awaitingServerVersion = false;
            }

            // The flag is set right after the coroutine starts, so tree initialization and the
            // scene load happen only on the first Update.
            if (!loadingApplication)
            {
				PlaceableTreeBuilder.Initialize();

				StartCoroutine(LoadApplication());
                loadingApplication = true;
            }

            // The heavy views start only after LoadApplication sets readyForHeavyViews, and
            // loadingHeavyViews keeps them from starting twice.
            if (readyForHeavyViews && !loadingHeavyViews)
            {
                loadingHeavyViews = true;
				StartCoroutine(LoadHeavyViews());
            }
        }
        
        private IEnumerator LoadApplication()
        {
            // If DungeonBuilder is already loaded, the load is skipped and the heavy views are
            // marked ready at once.
            if (!SceneManager.GetSceneByName("DungeonBuilder").isLoaded)
            {
                var task = SceneManager.LoadSceneAsync("DungeonBuilder", LoadSceneMode.Additive);	
                // With activation held, Unity stops progress at 0.9. The loop below therefore
                // waits only for the data load, not for activation.
                task.allowSceneActivation = false;
                DungeonBuilderMainView.HideWhileLoading = true;
                
                while (task.progress < 0.9f)
                    yield return 0;

                ComponentLoading.GetComponent<TMPro.TextMeshPro>().text = LanguageCatalog.Translate("BaseApplication");
                // Gives one frame for the "BaseApplication" text to show before the scene
                // activates.
                yield return 0;

                task.allowSceneActivation = true;
                // After activation is allowed, progress reaches 1 only once the scene is active.
                while (task.progress < 1)
                    yield return 0;
            }

            readyForHeavyViews = true;
        }

        private IEnumerator LoadHeavyViews()
        {
            ComponentLoading.GetComponent<TMPro.TextMeshPro>().text = LanguageCatalog.Translate("BuildMenu");
            yield return 0;
            // The build menu loads at once. Each later menu waits until ToolsMenu.IsBusy is false,
            // so only one menu loads at a time.
            ToolsMenu.LoadBuildMenu();

            ComponentLoading.GetComponent<TMPro.TextMeshPro>().text = LanguageCatalog.Translate("DecorateMenu");
            while (ToolsMenu.IsBusy)
                yield return 0;
            ToolsMenu.LoadDecorateMenu();

            // The summon menu is loaded only when LoadPlayModeOnStartup is set.
            if (MapSettingsController.LoadPlayModeOnStartup)
            {
                ComponentLoading.GetComponent<TMPro.TextMeshPro>().text = LanguageCatalog.Translate("SummonMenu");
                while (ToolsMenu.IsBusy)
                    yield return 0;
                ToolsMenu.LoadSummonMenu();
            }

            // Waits for the last menu to finish before handing focus to the main view and
            // disabling the splash camera.
            while (ToolsMenu.IsBusy)
                yield return 0;

            DungeonBuilderMainView.Focus();
            SplashCamera.enabled = false;
        }
        #endregion
    }
}
