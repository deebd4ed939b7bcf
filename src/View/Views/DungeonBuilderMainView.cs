/*
 * Hosts the main builder screen. It keeps its content region sized to the current DPI scale
 * factor, fades in from black once focused, and animates a save spinner. The constructor stores a
 * single static instance so that static callers such as Focus can reach the view, and the static
 * flags Hidden, Saving and HideWhileLoading let other code drive it without a reference. Nothing
 * in Update runs until Focus has set _ready, and the splash scene is unloaded during the fade from
 * black.
 */
using MarkLight;
using MarkLight.Views.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace View.Views
{
    public class DungeonBuilderMainView : UIView
    {
        #region Fields

        public Region ScalingRegion;
        public Region BlackOverlay;
        public MarkLight.Views.UI.Image SaveSpinner;

        public static bool Hidden;
        public static bool Saving;
        public static bool HideWhileLoading;

        /// <summary>
        /// Set by the constructor, so the most recently constructed view is the one Focus and
        /// Initialize act on.
        /// </summary>
        private static DungeonBuilderMainView instance;

        private bool fadingFromBlack;
        private float _lastScale;
        private float _rotation;
        private bool _ready;
        /// <summary>
        /// Starts true so the spinner is not forced into a fade-in before any save has begun.
        /// </summary>
        private bool doneFadingIn = true;

        #endregion

        public DungeonBuilderMainView()
        {
            instance = this;
        }

        #region Init

        public override void Initialize()
        {
            base.Initialize();

            // Keep the view off screen until loading is done
            if (HideWhileLoading)
            {
                // A large left offset moves the region off screen until FocusMe resets the offset
                // to zero.
                instance.ScalingRegion.Offset.Value = new ElementMargin(10000f, 0f, 0f, 0f);
            }
        }

        #endregion

        public static void Focus()
        {
            instance.FocusMe();
        }

        private void FocusMe()
        {
            // Guarded by _ready so repeated Focus calls do not restart the fade from black.
            if (!_ready)
            {
                ScalingRegion.Offset.Value = new ElementMargin(0f, 0f, 0f, 0f);
                BlackOverlay.Alpha.Value = 1f;
                SceneManager.SetActiveScene(SceneManager.GetSceneByName("DungeonBuilder"));
                CursorManager.SetCursor(Model.Enums.CursorType.Normal);
                fadingFromBlack = true;
                _ready = true;
            }
        }

        private void OnApplicationQuit()
        {
            AppBootstrap.LoginHandler.LogOut();
        }

        private void Update()
        {
            if (_ready)
            {
                // Layout is reapplied only when the factor changes. With a factor of 2, width and
                // height become 50 percent and are scaled by 2, so the region covers the same
                // screen area at double size.
                if (_lastScale != DpiScaling.ScaleFactor)
                {
                    ScalingRegion.Height.Value = new ElementSize(1f / DpiScaling.ScaleFactor, ElementSizeUnit.Percents);
                    ScalingRegion.Width.Value = new ElementSize(1f / DpiScaling.ScaleFactor, ElementSizeUnit.Percents);
                    ScalingRegion.Scale.Value = new Vector3(DpiScaling.ScaleFactor, DpiScaling.ScaleFactor, 1f);
                    _lastScale = DpiScaling.ScaleFactor;
                }

                // Re-read every frame, so setting Hidden from anywhere takes effect on the next
                // Update.
                IsActive.Value = !Hidden;

                // Spin the save indicator while it is visible
                if (SaveSpinner.Alpha.Value > 0f)
                {
                    SaveSpinner.Rotation.Value = Quaternion.AngleAxis(_rotation, Vector3.forward);
                    _rotation += Time.deltaTime * -300f;
                }

                // Once a fade-in starts from zero, doneFadingIn stays false until alpha reaches
                // 0.6. Even a brief save therefore shows the spinner fully, which takes about 0.6
                // seconds, before it fades out.
                if (Saving || !doneFadingIn)
                {
                    if (SaveSpinner.Alpha.Value == 0f)
                    {
                        doneFadingIn = false;
                    }

                    var fadedIn = SaveSpinner.Alpha.Value + Time.deltaTime;
                    SaveSpinner.Alpha.Value = Mathf.Min(fadedIn, 0.6f);

                    if (SaveSpinner.Alpha.Value == 0.6f)
                    {
                        doneFadingIn = true;
                    }
                }
                else if (!Saving && SaveSpinner.Alpha.Value > 0f && doneFadingIn)
                {
                    var fadedOut = SaveSpinner.Alpha.Value - Time.deltaTime;
                    SaveSpinner.Alpha.Value = Mathf.Max(fadedOut, 0f);
                }

                if (fadingFromBlack)
                {
                    // At 1.5 alpha per second the overlay clears from 1 to 0 in about two thirds
                    // of a second.
                    BlackOverlay.Alpha.Value = Mathf.Clamp01(BlackOverlay.Alpha.Value - 1.5f * Time.deltaTime);
                    fadingFromBlack = !(BlackOverlay.Alpha.Value == 0f);
                    LayoutChanged();

                    var splashScreen = SceneManager.GetSceneByName("SplashScreen");
                    if (splashScreen.isLoaded)
                    {
                        SceneManager.UnloadSceneAsync(splashScreen);
                    }
                }
            }
        }
    }
}
