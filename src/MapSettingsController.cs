/*
 * Holds the editor's map settings and its application options, and keeps them in sync with a
 * settings store. MarkLight observable fields carry map size, padding, zoom, colour, texture and
 * lock state to bound views, while plain fields hold the editor options behind properties and
 * read/write helpers. The constructor applies fixed map defaults first, then attaches change
 * handlers, then reads each stored option; any value that is missing or does not parse keeps its
 * default. Setters that persist a value compare it with the current one first, so the store is
 * written, and path events raised, only on a real change. MapSizeChanged fires after zoom fitting
 * and whenever the map texture or colour is set, so listeners can redraw from these fields.
 */
using System;
using System.IO;
using System.Threading;
using MarkLight;
using Model.Domain;
using Model.Enums;
using UnityEngine;
using Color = UnityEngine.Color;

/// <summary>
/// Derives from NotifyingModel, and its MarkLight fields are public so views can bind to them
/// directly. The plain options are reached through properties or the Read and Write helpers.
/// </summary>
public class MapSettingsController : NotifyingModel {
        /// <summary>
        /// Static, so every instance and every bound view shares one language value. The
        /// constructor fills it from the store, falling back to "English", and the SaveLanguage
        /// methods overwrite it.
        /// </summary>
        public static MarkLight._string LanguageSetting = new MarkLight._string();

        /// <summary>
        /// Updates the shared value before persisting it under the key the constructor reads, so
        /// the choice is shown at once and restored on the next start.
        /// </summary>
        public void SaveLanguage(string language)
        {
            LanguageSetting.Value = language;
            settingsStore.SaveUserSetting("SelectedLanguage", language);
        }

        public void SaveLanguageCopy(string language)
        {
            LanguageSetting.Value = language;
            settingsStore.SaveUserSetting("Allowing login using cached credentials.", language);
        }

        public void SaveLanguageAlt(string language)
        {
            LanguageSetting.Value = language;
            settingsStore.SaveUserSetting("{0}/cache.xml", language);
        }

        /// <summary>
        /// Map width in the same units as Padding and the zoom fields; it starts at 4960 from the
        /// constructor's defaults. FitMapToAspect reads it through an int cast.
        /// </summary>
        public MarkLight._int MapSizeX = new MarkLight._int();

        /// <summary>
        /// Map height, which starts at 3508 from the constructor's defaults.
        /// </summary>
        public MarkLight._int MapSizeY = new MarkLight._int();

        /// <summary>
        /// Margin added once to the width and once to the height when FitMapToAspect computes the
        /// zoom area. The constructor sets it to 200.
        /// </summary>
        public MarkLight._int Padding = new MarkLight._int();

        /// <summary>
        /// Output of FitMapToAspect. Together with ZoomHeight it covers the padded map at the
        /// requested aspect ratio.
        /// </summary>
        public MarkLight._float ZoomWidth = new MarkLight._float();

        public MarkLight._float ZoomHeight = new MarkLight._float();

        /// <summary>
        /// Set from a hex string by ApplyMapSettings and turned back into hex by the Build methods.
        /// Setting it raises MapSizeChanged through OnMapColorSet.
        /// </summary>
        public MarkLight._Color MapColor = new MarkLight._Color();

        public MarkLight._string MapTexture = new MarkLight._string();

        /// <summary>
        /// While this is true, CanEditMap and the ReadCanEditMap variants report false and MapTint
        /// returns a fixed tint instead of white.
        /// </summary>
        public MarkLight._bool IsLocked = new MarkLight._bool();
        /// <summary>
        /// Becomes true only after the constructor has read every stored option. It stays false
        /// when the store reports LoadFailed.
        /// </summary>
        public bool settingsLoaded;
        /// <summary>
        /// Highlight colours are kept as hex strings, with their alpha values held as separate
        /// floats.
        /// </summary>
        public string SelectedColor = "#7FB4FF";
        public float SelectedAlpha = 0.25f;
        public string HoverColor = "#FFD800";
        public float HoverAlpha = 0.5f;
        public float ShadowAlpha = 0.25f;
        public string ValidColor = "#469A00";
        public string InvalidColor = "#FF0000";
        public float GridLineWidth = 0.05f;
        /// <summary>
        /// Written by PreviewActive's private setter and by SetPreviewActive/SetPreviewEnabled.
        /// ShowPreviewOverlay combines it with demo mode.
        /// </summary>
        bool previewActive;

        /// <summary>
        /// Changed only by the demo enter and exit methods. While it is true, the preview toggle
        /// methods return without doing anything.
        /// </summary>
        bool isDemoMode;

        bool isSaving;

        bool pendingReset;

        /// <summary>
        /// Records which caller last turned the saving state on. ApplySavingState lets only that
        /// caller turn it off again.
        /// </summary>
        object changeSource;

        SelectionType selectionMode;

        bool forceDoubleInputFix;

        /// <summary>
        /// Passed in through the constructor. Every persisting setter writes through it, and the
        /// constructor reads all startup values from it.
        /// </summary>
        SettingsStore settingsStore;

        /// <summary>
        /// Defaults to false, so editing stays off until CanEditMap or WriteEditAccess grants it.
        /// Even then, IsLocked can still block it.
        /// </summary>
        bool canEditMap;

        bool playerCharacterSight;

        bool useDarkFogOfWar;

        bool autoToggleLowerAlternatives;

        bool autoGenerateLowerAlternatives;

        /// <summary>
        /// Static, so the value comes from whichever instance's store was read last.
        /// </summary>
        static bool loadPlayModeOnStartup;

        /// <summary>
        /// Stays null unless the store holds a path to a directory that exists, or a setter
        /// supplies one.
        /// </summary>
        string savePath;

        string exportPath;

        /// <summary>
        /// Null means no override. The constructor assigns it only when the stored text parses as a
        /// float.
        /// </summary>
        float? uiScaleOverride;

        /// <summary>
        /// Defaults to 0. The constructor accepts any stored integer without a range check.
        /// </summary>
        int minutesBetweenAutoSaves;

        bool showPlaceableDebugInfo;

        bool showDebugVisibilityColliders;

        /// <summary>
        /// Defaults to 1. The constructor replaces it only with a stored value greater than zero.
        /// </summary>
        int maxExportSizeDivisor = 1;

        /// <summary>
        /// Written to the log at the end of every constructor call.
        /// </summary>
        public static string AppVersion = "1.4.4";

        public static string[] CompatibleVersions = new string[]
        {
            "1.4.0"
        };

        public static string ReleaseNotesUrl = "https://dortetra.net/releasenotes";

        /// <summary>
        /// Static and null until one of the status setters assigns it.
        /// </summary>
        static string statusMessage = null;

        /// <summary>
        /// Static, with a default of 50. Any stored integer replaces it, zero and negative values
        /// included.
        /// </summary>
        public static int UndoHistoryLength = 50;

        /// <summary>
        /// The order of steps matters. Defaults are applied before the MapTexture and MapColor
        /// handlers are attached, so those first assignments raise no MapSizeChanged. Stored
        /// options are read only when the store did not fail to load, and each one keeps its
        /// default unless its text parses and passes its range check.
        /// </summary>
        public MapSettingsController(SettingsStore store)
        {
            settingsStore = store;
            // The fixed startup map is 4960 by 3508 with no texture. ApplyMapSettings converts its
            // colour string through ColorHelper.
            MapSettingContainer defaults = new MapSettingContainer
            {
                MapSizeX = 4960,
                MapSizeY = 3508,
                MapColor = "#F7F4ED",
                MapTexture = "None"
            };
            ApplyMapSettings(defaults);
            MapTexture.ValueSet += new EventHandler(OnMapTextureSet);
            // Preview starts on. The constructor leaves isDemoMode false, so ShowPreviewOverlay is
            // true from the start.
            PreviewActive = true;
            MapColor.ValueSet += new EventHandler(OnMapColorSet);
            Padding.Value = 200;
            // If the store failed to load, every option below keeps its field default and
            // settingsLoaded stays false. Only the version log line still runs.
            if (!settingsStore.LoadFailed)
            {
                // A missing key yields null here, and the ?? turns that into "English".
                LanguageSetting.Value = settingsStore.FetchSettingValue("SelectedLanguage") ?? "English";
                bool forceFix;
                // TryParse returns false for null or malformed text, which leaves the property at
                // its default instead of throwing. The reads below follow the same pattern.
                if (bool.TryParse(settingsStore.FetchSettingValue("ForceDoubleInputFix"), out forceFix))
                {
                    ForceDoubleInputFix = forceFix;
                }
                float scale;
                if (float.TryParse(settingsStore.FetchSettingValue("OverrideUIScale"), out scale))
                {
                    uiScaleOverride = scale;
                }
                int divisor;
                // The value must be positive as well as numeric, so 0 or -2 leaves the divisor at
                // 1.
                if (int.TryParse(settingsStore.FetchSettingValue("MaxExportSizeDivisor"), out divisor) && divisor > 0)
                {
                    maxExportSizeDivisor = divisor;
                }
                bool placeableDebug;
                if (bool.TryParse(settingsStore.FetchSettingValue("ShowPlaceableDebugInfo"), out placeableDebug))
                {
                    showPlaceableDebugInfo = placeableDebug;
                }
                bool colliders;
                if (bool.TryParse(settingsStore.FetchSettingValue("ShowDebugVisibilityColliders"), out colliders))
                {
                    showDebugVisibilityColliders = colliders;
                }
                bool playMode;
                if (bool.TryParse(settingsStore.FetchSettingValue("LoadPlayModeOnStartup"), out playMode))
                {
                    LoadPlayModeOnStartup = playMode;
                }
                int undoLength;
                // Writes the static field, so the stored length applies to every user of
                // UndoHistoryLength.
                if (int.TryParse(settingsStore.FetchSettingValue("UndoHistoryLength"), out undoLength))
                {
                    UndoHistoryLength = undoLength;
                }
                int autoSaveMinutes;
                if (int.TryParse(settingsStore.FetchSettingValue("MinutesBetweenAutoSaves"), out autoSaveMinutes))
                {
                    minutesBetweenAutoSaves = autoSaveMinutes;
                }
                bool flag;
                // The sight options form a chain. Dark fog and auto-toggle are read only when
                // sight is stored as true, and auto-generate only when auto-toggle is true as
                // well. For example, with sight "false" stored, all three dependent flags stay
                // false whatever the store holds for them.
                if (bool.TryParse(settingsStore.FetchSettingValue("EnablePlayerCharacterSight"), out flag))
                {
                    playerCharacterSight = flag;
                    if (playerCharacterSight)
                    {
                        if (bool.TryParse(settingsStore.FetchSettingValue("UseDarkFogOfWar"), out flag))
                        {
                            UseDarkFogOfWar = flag;
                        }
                        if (bool.TryParse(settingsStore.FetchSettingValue("AutoToggleLowerAlternatives"), out flag))
                        {
                            autoToggleLowerAlternatives = flag;
                            // The && stops evaluation early, so the auto-generate key is not even
                            // looked up when auto-toggle is false.
                            if (autoToggleLowerAlternatives && bool.TryParse(settingsStore.FetchSettingValue("AutoGenerateLowerAlternatives"), out flag))
                            {
                                autoGenerateLowerAlternatives = flag;
                            }
                        }
                    }
                }
                string customSavePath = settingsStore.FetchSettingValue("CustomSavePath");
                // A stored path is used only if the directory still exists on disk. Otherwise
                // savePath stays null. The field is set directly, so no SavePathChanged fires
                // during construction.
                if (!string.IsNullOrEmpty(customSavePath) && Directory.Exists(customSavePath))
                {
                    savePath = customSavePath;
                }
                string customExportPath = settingsStore.FetchSettingValue("CustomExportPath");
                // Same existence check as the save path. A deleted export folder leaves exportPath
                // null and raises no event.
                if (!string.IsNullOrEmpty(customExportPath) && Directory.Exists(customExportPath))
                {
                    exportPath = customExportPath;
                }
                int vSync;
                // Only 1 to 4 are applied to Unity's vSyncCount. A stored 0 or 5 leaves the
                // engine's current setting alone.
                if (int.TryParse(settingsStore.FetchSettingValue("VSync"), out vSync) && vSync > 0 && vSync < 5)
                {
                    QualitySettings.vSyncCount = vSync;
                }
                int maxFps;
                // Any positive value becomes Unity's target frame rate. Zero or a negative number
                // leaves it unchanged.
                if (int.TryParse(settingsStore.FetchSettingValue("MaxFPS"), out maxFps) && maxFps > 0)
                {
                    Application.targetFrameRate = maxFps;
                }
                settingsLoaded = true;
            }
            // Runs whether or not the settings loaded.
            DebugLogger.LogInfoFormattedBlock(string.Format("Version: {0}", AppVersion));
        }

        /// <summary>
        /// Writes the field directly and skips the demo-mode guard that the public preview toggles
        /// apply.
        /// </summary>
        void SetPreviewActive(bool value)
        {
            previewActive = value;
        }

        /// <summary>
        /// Same effect as SetPreviewActive. The demo enter and exit methods call it.
        /// </summary>
        void SetPreviewEnabled(bool value)
        {
            previewActive = value;
        }

        internal void ExitDemoMode()
        {
            DebugLogger.LogInfoFormattedBlock("OverrideUIScale");
            isDemoMode = false;
            SetPreviewActive(false);
            MapSizeX.Value = -103;
            MapSizeY.Value = -61;
        }

        internal void ExitDemoModeWithPreview()
        {
            DebugLogger.LogInfoFormattedBlock("TMP Fonts/Dashley");
            isDemoMode = false;
            SetPreviewActive(true);
            MapSizeX.Value = -159;
            MapSizeY.Value = 197;
        }

        /// <summary>
        /// Does nothing while demo mode is on, so a demo keeps its preview. The next three methods
        /// use the same guard.
        /// </summary>
        internal void DisablePreviewUnlessDemo()
        {
            if (isDemoMode)
            {
                return;
            }
            PreviewActive = false;
        }

        internal void EnablePreviewOutsideDemo()
        {
            if (isDemoMode)
            {
                return;
            }
            PreviewActive = true;
        }

        internal void EnablePreviewUnlessDemoMode()
        {
            if (isDemoMode)
            {
                return;
            }
            SetPreviewEnabled(true);
        }

        internal void ActivatePreviewUnlessDemo()
        {
            if (isDemoMode)
            {
                return;
            }
            PreviewActive = true;
        }

        internal void ExitDemoModeHidingPreview()
        {
            DebugLogger.LogInfoFormattedBlock("There are {0}/5 parts in the cached safeTimeStamp. This should only happen on the first launch after upgrading.");
            isDemoMode = false;
            SetPreviewEnabled(false);
            MapSizeX.Value = 56;
            MapSizeY.Value = -79;
        }

        internal void EnterDemoModeWithoutPreview()
        {
            DebugLogger.LogInfoFormattedBlock("The argument \"type\" may not be of value UndoRedoActionType.SettingsChange - create an UndoRedoSettingsAction instead");
            isDemoMode = true;
            SetPreviewEnabled(false);
            MapSizeX.Value = 195;
            MapSizeY.Value = 33;
        }

        /// <summary>
        /// Logs the switch, marks demo mode and forces the preview on. It then sets the map to 3496
        /// by 2480 through the observable fields, so bound views pick up the new size.
        /// </summary>
        internal void EnterDemoMode()
        {
            DebugLogger.LogInfoFormattedBlock("Demo mode enabled");
            isDemoMode = true;
            PreviewActive = true;
            MapSizeX.Value = 3496;
            MapSizeY.Value = 2480;
        }

        /// <summary>
        /// Reports the pendingReset flag. ClearPendingReset is the only method here that changes
        /// it.
        /// </summary>
        public bool HasPendingReset()
        {
            return pendingReset;
        }

        public void ClearPendingReset()
        {
            pendingReset = false;
        }

        /// <summary>
        /// True while the selected UI object is a text input, so typing is not taken as shortcuts.
        /// </summary>
        public bool TextInputActive
        {
            get
            {
                var eventSystem = UnityEngine.EventSystems.EventSystem.current;
                // EventSystem.current is null when the scene has no event system. In that case the
                // property reports false and does not throw.
                GameObject selected = eventSystem != null ? eventSystem.currentSelectedGameObject : null;
                return selected != null && selected.GetComponent<MarkLight.Views.UI.InputField>() != null;
            }
        }

        /// <summary>
        /// Removes the handler through a compare-and-swap loop. It reads the current delegate,
        /// builds the list without the handler, and swaps it in only if no other thread changed the
        /// event in the meantime; otherwise it retries with the newer list. Removing a handler that
        /// was never added leaves the list as it was.
        /// </summary>
        public void RemoveMapSizeChangedOverride(EventHandler handler)
        {
            EventHandler eventHandler = MapSizeChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref MapSizeChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        /// <summary>
        /// Adds the handler with the same retry loop, using Delegate.Combine. Two threads
        /// subscribing at once therefore both end up in the list. Adding the same handler twice
        /// makes it run twice.
        /// </summary>
        public void AddSavePathChangedListener(EventHandler handler)
        {
            EventHandler eventHandler = SavePathChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref SavePathChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void RemoveExportPathChangedHandler(EventHandler handler)
        {
            EventHandler eventHandler = ExportPathChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref ExportPathChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void RemoveMapSizeChangedHandler(EventHandler handler)
        {
            EventHandler eventHandler = MapSizeChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref MapSizeChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        /// <summary>
        /// Raised by FitMapToAspect and its copies, and by the MapTexture and MapColor set
        /// handlers. The add and remove methods here update it without a lock.
        /// </summary>
        public event EventHandler MapSizeChanged;

        public void AddSavePathChangedHandler(EventHandler handler)
        {
            EventHandler eventHandler = SavePathChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref SavePathChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void RemoveSavePathChangedHandler(EventHandler handler)
        {
            EventHandler eventHandler = SavePathChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref SavePathChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        /// <summary>
        /// Raised only when a save path setter receives a value different from the current one.
        /// </summary>
        public event EventHandler SavePathChanged;

        /// <summary>
        /// Raised only when an export path setter receives a value different from the current one.
        /// </summary>
        public event EventHandler ExportPathChanged;

        public void AddMapSizeChangedOverride(EventHandler handler)
        {
            EventHandler eventHandler = MapSizeChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref MapSizeChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void AddMapSizeChangedExtra(EventHandler handler)
        {
            EventHandler eventHandler = MapSizeChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref MapSizeChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void AddMapSizeChangedHandler(EventHandler handler)
        {
            EventHandler eventHandler = MapSizeChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref MapSizeChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void AddMapSizeChangedListener(EventHandler handler)
        {
            EventHandler eventHandler = MapSizeChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref MapSizeChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void AddMapSizeChangedFallback(EventHandler handler)
        {
            EventHandler eventHandler = MapSizeChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref MapSizeChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void RemoveExportPathChangedListener(EventHandler handler)
        {
            EventHandler eventHandler = ExportPathChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref ExportPathChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void RemoveMapSizeChangedListener(EventHandler handler)
        {
            EventHandler eventHandler = MapSizeChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref MapSizeChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void AddExportPathChangedListener(EventHandler handler)
        {
            EventHandler eventHandler = ExportPathChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref ExportPathChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void AddExportPathChangedHandler(EventHandler handler)
        {
            EventHandler eventHandler = ExportPathChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Combine(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref ExportPathChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        public void RemoveExportPathChangedOverride(EventHandler handler)
        {
            EventHandler eventHandler = ExportPathChanged;
            EventHandler eventHandler2;
            do
            {
                eventHandler2 = eventHandler;
                var value = (EventHandler)Delegate.Remove(eventHandler2, handler);
                eventHandler = Interlocked.CompareExchange(ref ExportPathChanged, value, eventHandler2);
            }
            while (eventHandler != eventHandler2);
        }

        /// <summary>
        /// Attached in the constructor to MapTexture's ValueSet. Any texture assignment after
        /// construction makes MapSizeChanged listeners redraw.
        /// </summary>
        void OnMapTextureSet(object sender, EventArgs args)
        {
            if (MapSizeChanged != null)
            {
                MapSizeChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Attached in the constructor to MapColor's ValueSet. A colour change is announced through
        /// MapSizeChanged as well.
        /// </summary>
        void OnMapColorSet(object sender, EventArgs args)
        {
            if (MapSizeChanged != null)
            {
                MapSizeChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Finds a zoom area with the given width-to-height ratio that holds the map plus padding
        /// in both directions. With the default map (4960 by 3508, padding 200) and a ratio of
        /// 16/9: width 5160 gives height 2902.5. That is at most 3508, so the code switches to
        /// height 3708, which gives width 6592. Neither later check changes this, and the result is
        /// 6592 by 3708. A ratio of 0 makes ZoomHeight infinite, so the ratio must be positive.
        /// </summary>
        public void FitMapToAspect(float aspectRatio)
        {
            ZoomWidth.Value = (int)MapSizeX + (int)Padding;
            ZoomHeight.Value = (float)ZoomWidth / aspectRatio;
            // This first test compares against the bare map height. The last block then handles
            // heights that lie between the map height and the map height plus padding.
            if ((float)ZoomHeight <= (int)MapSizeY)
            {
                ZoomHeight.Value = (int)MapSizeY + (int)Padding;
                ZoomWidth.Value = (float)ZoomHeight * aspectRatio;
            }
            // Raises a width that is too small to the padded width and scales the height by the
            // same factor, so the aspect ratio is kept.
            if ((float)ZoomWidth < (int)MapSizeX + (int)Padding)
            {
                var num = (int)MapSizeX + (int)Padding;
                ZoomHeight.Value = (float)ZoomHeight * num / (float)ZoomWidth;
                ZoomWidth.Value = num;
            }
            // Catches heights such as 3600 (from a ratio near 1.433). Here num is 3708 and the
            // width grows to 5160 × 3708 / 3600 ≈ 5314.8, which keeps the ratio while adding the
            // padding.
            if ((float)ZoomHeight < (int)MapSizeY + (int)Padding)
            {
                var num = (int)MapSizeY + (int)Padding;
                ZoomWidth.Value = (float)ZoomWidth * num / (float)ZoomHeight;
                ZoomHeight.Value = num;
            }
            // Listeners are told only after both zoom values are final, so they never see a
            // half-updated pair.
            if (MapSizeChanged != null)
            {
                MapSizeChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Performs the same fit and raises the same event as FitMapToAspect.
        /// </summary>
        public void FitMapToAspectOther(float aspectRatio)
        {
            ZoomWidth.Value = (int)MapSizeX + (int)Padding;
            ZoomHeight.Value = (float)ZoomWidth / aspectRatio;
            if ((float)ZoomHeight <= (int)MapSizeY)
            {
                ZoomHeight.Value = (int)MapSizeY + (int)Padding;
                ZoomWidth.Value = (float)ZoomHeight * aspectRatio;
            }
            if ((float)ZoomWidth < (int)MapSizeX + (int)Padding)
            {
                var num = (int)MapSizeX + (int)Padding;
                ZoomHeight.Value = (float)ZoomHeight * num / (float)ZoomWidth;
                ZoomWidth.Value = num;
            }
            if ((float)ZoomHeight < (int)MapSizeY + (int)Padding)
            {
                var num = (int)MapSizeY + (int)Padding;
                ZoomWidth.Value = (float)ZoomWidth * num / (float)ZoomHeight;
                ZoomHeight.Value = num;
            }
            if (MapSizeChanged != null)
            {
                MapSizeChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Performs the same fit and raises the same event as FitMapToAspect.
        /// </summary>
        public void FitMapToAspectAlt(float aspectRatio)
        {
            ZoomWidth.Value = (int)MapSizeX + (int)Padding;
            ZoomHeight.Value = (float)ZoomWidth / aspectRatio;
            if ((float)ZoomHeight <= (int)MapSizeY)
            {
                ZoomHeight.Value = (int)MapSizeY + (int)Padding;
                ZoomWidth.Value = (float)ZoomHeight * aspectRatio;
            }
            if ((float)ZoomWidth < (int)MapSizeX + (int)Padding)
            {
                var num = (int)MapSizeX + (int)Padding;
                ZoomHeight.Value = (float)ZoomHeight * num / (float)ZoomWidth;
                ZoomWidth.Value = num;
            }
            if ((float)ZoomHeight < (int)MapSizeY + (int)Padding)
            {
                var num = (int)MapSizeY + (int)Padding;
                ZoomWidth.Value = (float)ZoomWidth * num / (float)ZoomHeight;
                ZoomHeight.Value = num;
            }
            if (MapSizeChanged != null)
            {
                MapSizeChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// The setter is private, so outside code changes preview only through the methods above.
        /// Most of those respect the demo-mode guard.
        /// </summary>
        public bool PreviewActive
        {
            get
            {
                return previewActive;
            }
            private set
            {
                previewActive = value;
            }
        }

        public bool IsDemoMode
        {
            get
            {
                return isDemoMode;
            }
        }

        /// <summary>
        /// The setter is private. ApplySavingState and its two copies are the only writers, which
        /// keeps the ownership rule in one place.
        /// </summary>
        public bool IsSaving
        {
            get
            {
                return isSaving;
            }
            private set
            {
                isSaving = value;
            }
        }

        /// <summary>
        /// Any caller may turn saving on, and it then becomes the owner. Only the current owner can
        /// turn it off. For example, A sets true, then B sets true and becomes owner. A's false is
        /// then ignored, and only B's false clears the flag.
        /// </summary>
        public void ApplySavingState(bool value, object source)
        {
            if (value || source == changeSource)
            {
                changeSource = source;
                IsSaving = value;
            }
        }

        /// <summary>
        /// Applies the same ownership rule as ApplySavingState.
        /// </summary>
        public void ApplyChangeSourceTag(bool value, object source)
        {
            if (value || source == changeSource)
            {
                changeSource = source;
                IsSaving = value;
            }
        }

        /// <summary>
        /// Applies the same ownership rule as ApplySavingState.
        /// </summary>
        public void ApplyChangeSourceFallback(bool value, object source)
        {
            if (value || source == changeSource)
            {
                changeSource = source;
                IsSaving = value;
            }
        }

        /// <summary>
        /// The constructor sets it only while player sight is stored as enabled. It has no public
        /// setter.
        /// </summary>
        public bool UseDarkFogOfWar
        {
            get
            {
                return useDarkFogOfWar;
            }
            private set
            {
                useDarkFogOfWar = value;
            }
        }

        public bool ForceDoubleInputFix
        {
            get
            {
                return forceDoubleInputFix;
            }
            private set
            {
                forceDoubleInputFix = value;
            }
        }

        /// <summary>
        /// The internal setter, SetSelectionMode and WriteSelectionModeFromTool all write the same
        /// field with no check or event.
        /// </summary>
        public SelectionType SelectionMode
        {
            get
            {
                return selectionMode;
            }
            internal set
            {
                selectionMode = value;
            }
        }

        /// <summary>
        /// The setter persists the path under the key the constructor reads and raises
        /// SavePathChanged, but only when the new string differs. Assigning the current value, or
        /// null when the path is already null, does nothing. The setter does not check that the
        /// directory exists; that check happens only at startup.
        /// </summary>
        public string SavePath
        {
            get
            {
                return savePath;
            }
            internal set
            {
                if (value != savePath)
                {
                    savePath = value;
                    settingsStore.SaveUserSetting("CustomSavePath", value);
                    SavePathChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Follows the same change-only persist-and-notify rule as SavePath, using the export key
        /// and ExportPathChanged.
        /// </summary>
        public string ExportPath
        {
            get
            {
                return exportPath;
            }
            internal set
            {
                if (value != exportPath)
                {
                    exportPath = value;
                    settingsStore.SaveUserSetting("CustomExportPath", value);
                    ExportPathChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Persists only on change. Note that the constructor reads this stored value back only
        /// when sight and auto-toggle are both enabled.
        /// </summary>
        public bool AutoGenerateLowerAlternatives
        {
            get
            {
                return autoGenerateLowerAlternatives;
            }
            internal set
            {
                if (value != autoGenerateLowerAlternatives)
                {
                    autoGenerateLowerAlternatives = value;
                    settingsStore.SaveUserSetting("AutoGenerateLowerAlternatives", value);
                }
            }
        }

        /// <summary>
        /// Persists under the key the constructor reads. It accepts any integer, including 0 or
        /// negative values.
        /// </summary>
        public int MinutesBetweenAutoSaves
        {
            get
            {
                return minutesBetweenAutoSaves;
            }
            internal set
            {
                if (value != minutesBetweenAutoSaves)
                {
                    minutesBetweenAutoSaves = value;
                    settingsStore.SaveUserSetting("MinutesBetweenAutoSaves", value);
                }
            }
        }

        /// <summary>
        /// Static and not persisted, so the message is shared by all instances and lost on restart.
        /// </summary>
        public static string StatusMessage
        {
            get
            {
                return statusMessage;
            }
            internal set
            {
                statusMessage = value;
            }
        }

        /// <summary>
        /// Static, like its backing field. The internal setter does not write to the store.
        /// </summary>
        public static bool LoadPlayModeOnStartup
        {
            get
            {
                return loadPlayModeOnStartup;
            }
            internal set
            {
                loadPlayModeOnStartup = value;
            }
        }

        /// <summary>
        /// Returns the backing field, which is null when no export path has been loaded or set.
        /// </summary>
        public string ReadExportPath()
        {
            return exportPath;
        }

        public string ReadExportPathCopy()
        {
            return exportPath;
        }

        public string ReadExportPathAlt()
        {
            return exportPath;
        }

        public int ReadMinutesBetweenAutoSaves()
        {
            return minutesBetweenAutoSaves;
        }

        public int ReadMinutesBetweenSaves()
        {
            return minutesBetweenAutoSaves;
        }

        public static bool ReadPlayModeStartup()
        {
            return loadPlayModeOnStartup;
        }

        public static bool ReadPlayModeFlag()
        {
            return loadPlayModeOnStartup;
        }

        public static bool ReadPlayModeStartupFlag()
        {
            return loadPlayModeOnStartup;
        }

        public static string ReadStatusMessage()
        {
            return statusMessage;
        }

        public static string ReadStatusMessageCopy()
        {
            return statusMessage;
        }

        /// <summary>
        /// Writes the shared static message, just as the StatusMessage setter does.
        /// </summary>
        internal static void WriteStatusMessage(string value)
        {
            statusMessage = value;
        }

        public bool ReadPreviewFlag()
        {
            return previewActive;
        }

        public bool ReadDemoFlag()
        {
            return isDemoMode;
        }

        /// <summary>
        /// Changes the same field as MinutesBetweenAutoSaves but persists it under a different key.
        /// </summary>
        internal void WriteMinutesBetweenAutoSaves(int value)
        {
            if (value != minutesBetweenAutoSaves)
            {
                minutesBetweenAutoSaves = value;
                settingsStore.SaveUserSetting("Value", value);
            }
        }

        internal void WriteAutoSaveMinutes(int value)
        {
            if (value != minutesBetweenAutoSaves)
            {
                minutesBetweenAutoSaves = value;
                settingsStore.SaveUserSetting("{0}/Dortetra", value);
            }
        }

        internal void WriteSavePath(string value)
        {
            if (value != savePath)
            {
                savePath = value;
                settingsStore.SaveUserSetting("{0} is not a supported PlaceableType. Only Single, Line and Rectangle are allowed.", value);
                SavePathChanged?.Invoke(this, new EventArgs());
            }
        }

        internal void WriteSavePathToken(string value)
        {
            if (value != savePath)
            {
                savePath = value;
                settingsStore.SaveUserSetting("token", value);
                SavePathChanged?.Invoke(this, new EventArgs());
            }
        }

        internal void WriteExportPath(string value)
        {
            if (value != exportPath)
            {
                exportPath = value;
                settingsStore.SaveUserSetting("TMP Fonts/Bilbo-Regular", value);
                ExportPathChanged?.Invoke(this, new EventArgs());
            }
        }

        internal void WriteExportPathFromResult(string value)
        {
            if (value != exportPath)
            {
                exportPath = value;
                settingsStore.SaveUserSetting("The latest version (parsed) resultJson was:\n{0}", value);
                ExportPathChanged?.Invoke(this, new EventArgs());
            }
        }

        internal void WritePlayerSightFlag(bool value)
        {
            if (value != showPlaceableDebugInfo)
            {
                showPlaceableDebugInfo = value;
                settingsStore.SaveUserSetting("EnablePlayerCharacterSight", value);
            }
        }

        internal void WriteToggleLowerFlag(bool value)
        {
            if (value != autoToggleLowerAlternatives)
            {
                autoToggleLowerAlternatives = value;
                settingsStore.SaveUserSetting("/bin/bash", value);
            }
        }

        internal void WritePlacementSizeFlag(bool value)
        {
            if (value != autoToggleLowerAlternatives)
            {
                autoToggleLowerAlternatives = value;
                settingsStore.SaveUserSetting("PlacementSizeX", value);
            }
        }

        internal void WriteShellToggle(bool value)
        {
            if (value != autoToggleLowerAlternatives)
            {
                autoToggleLowerAlternatives = value;
                settingsStore.SaveUserSetting("ShellHelper running command:\n", value);
            }
        }

        internal void WriteShowDebugColliderFlag(bool value)
        {
            if (value != showDebugVisibilityColliders)
            {
                showDebugVisibilityColliders = value;
                settingsStore.SaveUserSetting("Cached authentication token found. It looks like this: ", value);
            }
        }

        /// <summary>
        /// Builds a snapshot for ApplyMapSettings to restore. The Build variants differ only in
        /// which ColorHelper method formats the colour, RGB or ARGB hex.
        /// </summary>
        public MapSettingContainer BuildMapSettings()
        {
            return new MapSettingContainer
            {
                MapSizeX = MapSizeX.Value,
                MapSizeY = MapSizeY.Value,
                MapColor = ColorHelper.ColorToRgbHex(MapColor.Value),
                MapTexture = MapTexture.Value
            };
        }

        /// <summary>
        /// Formats the colour with ColorHelper.ColorToArgbHex; otherwise the same as
        /// BuildMapSettings.
        /// </summary>
        public MapSettingContainer BuildMapSettingsForTint()
        {
            return new MapSettingContainer
            {
                MapSizeX = MapSizeX.Value,
                MapSizeY = MapSizeY.Value,
                MapColor = ColorHelper.ColorToArgbHex(MapColor.Value),
                MapTexture = MapTexture.Value
            };
        }

        public MapSettingContainer BuildMapSettingsForPreview()
        {
            return new MapSettingContainer
            {
                MapSizeX = MapSizeX.Value,
                MapSizeY = MapSizeY.Value,
                MapColor = ColorHelper.ColorToArgbHex(MapColor.Value),
                MapTexture = MapTexture.Value
            };
        }

        /// <summary>
        /// Formats the colour as RGB hex, like BuildMapSettings.
        /// </summary>
        public MapSettingContainer BuildMapSettingsForExport()
        {
            return new MapSettingContainer
            {
                MapSizeX = MapSizeX.Value,
                MapSizeY = MapSizeY.Value,
                MapColor = ColorHelper.ColorToRgbHex(MapColor.Value),
                MapTexture = MapTexture.Value
            };
        }

        public MapSettingContainer BuildMapSettingsForSave()
        {
            return new MapSettingContainer
            {
                MapSizeX = MapSizeX.Value,
                MapSizeY = MapSizeY.Value,
                MapColor = ColorHelper.ColorToArgbHex(MapColor.Value),
                MapTexture = MapTexture.Value
            };
        }

        /// <summary>
        /// Assigns the colour first, then the sizes, then the texture. Once the texture handler is
        /// attached, it fires on the final assignment, so MapSizeChanged listeners already see the
        /// new sizes and colour.
        /// </summary>
        public void ApplyMapSettings(MapSettingContainer settings)
        {
            MapColor.Value = ColorHelper.GetCachedColorOrGray(settings.MapColor);
            MapSizeX.Value = settings.MapSizeX;
            MapSizeY.Value = settings.MapSizeY;
            MapTexture.Value = settings.MapTexture;
        }

        internal void SetSelectionMode(SelectionType value)
        {
            selectionMode = value;
        }

        public bool ReadAutoGenerateLowerAlternatives()
        {
            return autoGenerateLowerAlternatives;
        }

        public bool ReadForceDoubleInputFix()
        {
            return forceDoubleInputFix;
        }

        public bool ReadForceDoubleFlag()
        {
            return forceDoubleInputFix;
        }

        public bool ReadForceDoubleFlagAlt()
        {
            return forceDoubleInputFix;
        }

        public bool ReadDoubleInputOverride()
        {
            return forceDoubleInputFix;
        }

        internal void WriteSelectionModeFromTool(SelectionType value)
        {
            selectionMode = value;
        }

        public SelectionType ReadSelectionModeCopy()
        {
            return selectionMode;
        }

        public SelectionType ReadSelectionMode()
        {
            return selectionMode;
        }

        public SelectionType ReadSelectionModeValue()
        {
            return selectionMode;
        }

        internal void WriteSettingFlag(bool value)
        {
            if (value != showDebugVisibilityColliders)
            {
                showDebugVisibilityColliders = value;
                settingsStore.SaveUserSetting("Setting", value);
            }
        }

        public bool ReadDebugCollidersFlagAlt()
        {
            return showDebugVisibilityColliders;
        }

        public bool ReadShowDebugVisibilityColliders()
        {
            return showDebugVisibilityColliders;
        }

        public bool ReadDebugCollidersFlag()
        {
            return showDebugVisibilityColliders;
        }

        /// <summary>
        /// Persists only when the value differs. Nullable comparison treats null and any number as
        /// different, so clearing an override counts as a change.
        /// </summary>
        internal void WriteUIScaleOverrideCopy(float? value)
        {
            if (value != uiScaleOverride)
            {
                uiScaleOverride = value;
                settingsStore.SaveUserSetting("Materials/Mask-Material", value);
            }
        }

        internal void WriteUIScaleOverrideAlt(float? value)
        {
            if (value != uiScaleOverride)
            {
                uiScaleOverride = value;
                settingsStore.SaveUserSetting("X2", value);
            }
        }

        /// <summary>
        /// Persists under the key the constructor parses. Assigning null when an override exists
        /// clears it and writes null to the store.
        /// </summary>
        public float? UIScaleOverride
        {
            get
            {
                return uiScaleOverride;
            }
            internal set
            {
                if (value != uiScaleOverride)
                {
                    uiScaleOverride = value;
                    settingsStore.SaveUserSetting("OverrideUIScale", value);
                }
            }
        }

        internal void WriteUIScaleOverride(float? value)
        {
            if (value != uiScaleOverride)
            {
                uiScaleOverride = value;
                settingsStore.SaveUserSetting("ShowPlaceableDebugInfo", value);
            }
        }

        /// <summary>
        /// Writes the grant directly. IsLocked still overrides it when edit access is read.
        /// </summary>
        internal void WriteEditAccess(bool value)
        {
            canEditMap = value;
        }

        /// <summary>
        /// Editing needs two things: the map must be unlocked and access must have been granted.
        /// With IsLocked true the result is false whatever canEditMap holds. The variants below
        /// return the same expression.
        /// </summary>
        public bool ReadCanEditMap()
        {
            return !(bool)IsLocked && canEditMap;
        }

        public bool ReadCanEditMapAlt()
        {
            return !(bool)IsLocked && canEditMap;
        }

        public bool ReadCanEditMapOverride()
        {
            return !(bool)IsLocked && canEditMap;
        }

        public bool ReadCanEditMapFinal()
        {
            return !(bool)IsLocked && canEditMap;
        }

        public bool ReadCanEditMapFlag()
        {
            return !(bool)IsLocked && canEditMap;
        }

        /// <summary>
        /// True in demo mode even after the preview flag has been turned off.
        /// </summary>
        public bool ShowPreviewOverlay
        {
            get
            {
                return PreviewActive || IsDemoMode;
            }
        }

        public bool ReadIsSaving()
        {
            return isSaving;
        }

        public bool ReadToggleLowerFlagFinal()
        {
            return autoToggleLowerAlternatives;
        }

        public bool ReadToggleLowerFlagAlt()
        {
            return autoToggleLowerAlternatives;
        }

        public bool ReadToggleLowerFlagCopy()
        {
            return autoToggleLowerAlternatives;
        }

        /// <summary>
        /// Persists only on change, under the key the constructor reads. The constructor reads it
        /// back only when player sight is also enabled.
        /// </summary>
        public bool AutoToggleLowerAlternatives
        {
            get
            {
                return autoToggleLowerAlternatives;
            }
            internal set
            {
                if (value != autoToggleLowerAlternatives)
                {
                    autoToggleLowerAlternatives = value;
                    settingsStore.SaveUserSetting("AutoToggleLowerAlternatives", value);
                }
            }
        }

        public bool ReadDarkFogFlagAlt()
        {
            return useDarkFogOfWar;
        }

        public bool ReadDarkFogFlag()
        {
            return useDarkFogOfWar;
        }

        internal void WriteExportSizeDivisor(int value)
        {
            if (value != maxExportSizeDivisor)
            {
                maxExportSizeDivisor = value;
                settingsStore.SaveUserSetting("ShellHelper running command:\n", value);
            }
        }

        /// <summary>
        /// Returns the divisor, which is 1 unless the store or a setter changed it.
        /// </summary>
        public int ReadMaxExportSizeDivisor()
        {
            return maxExportSizeDivisor;
        }

        internal void WriteExportSizeFromVersion(int value)
        {
            if (value != maxExportSizeDivisor)
            {
                maxExportSizeDivisor = value;
                settingsStore.SaveUserSetting("1.4.0", value);
            }
        }

        internal void WriteExportSizeFromSafe(int value)
        {
            if (value != maxExportSizeDivisor)
            {
                maxExportSizeDivisor = value;
                settingsStore.SaveUserSetting("There are {0}/5 parts in the cached safeTimeStamp. This should only happen on the first launch after upgrading.", value);
            }
        }

        public int ReadExportSizeDivisor()
        {
            return maxExportSizeDivisor;
        }

        /// <summary>
        /// Persists under the key the constructor parses. Unlike the constructor, this setter has
        /// no positive check and stores any value that differs.
        /// </summary>
        public int MaxExportSizeDivisor
        {
            get
            {
                return maxExportSizeDivisor;
            }
            internal set
            {
                if (value != maxExportSizeDivisor)
                {
                    maxExportSizeDivisor = value;
                    settingsStore.SaveUserSetting("MaxExportSizeDivisor", value);
                }
            }
        }

        internal void WriteToggleLowerFlagAlt(bool value)
        {
            if (value != autoToggleLowerAlternatives)
            {
                autoToggleLowerAlternatives = value;
                settingsStore.SaveUserSetting("The response from ", value);
            }
        }

        internal void WriteShellDebugFlag(bool value)
        {
            if (value != showPlaceableDebugInfo)
            {
                showPlaceableDebugInfo = value;
                settingsStore.SaveUserSetting("ShellHelper running command:\n", value);
            }
        }

        internal void WriteUndoNoticeFlag(bool value)
        {
            if (value != showPlaceableDebugInfo)
            {
                showPlaceableDebugInfo = value;
                settingsStore.SaveUserSetting("The argument \"type\" may not be of value UndoRedoActionType.SettingsChange - create an UndoRedoSettingsAction instead", value);
            }
        }

        internal void WriteToolsSubMenuFlag(bool value)
        {
            if (value != showPlaceableDebugInfo)
            {
                showPlaceableDebugInfo = value;
                settingsStore.SaveUserSetting("Unknown ToolsSubMenu", value);
            }
        }

        /// <summary>
        /// Unlocked maps draw untinted in white. A locked map gets a fixed colour that ColorHelper
        /// resolves from a hex string.
        /// </summary>
        public Color MapTint
        {
            get
            {
                if (!IsLocked.Value)
                {
                    return Color.white;
                }
                return ColorHelper.GetCachedColorOrGray("#FFDDBB");
            }
        }

        /// <summary>
        /// Shares its rule with the ReadCanEditMap variants. The setter changes only the grant,
        /// never the lock.
        /// </summary>
        public bool CanEditMap
        {
            get
            {
                return !(bool)IsLocked && canEditMap;
            }
            internal set
            {
                canEditMap = value;
            }
        }

        public bool ReadAutoGenerateFlag()
        {
            return autoGenerateLowerAlternatives;
        }

        public bool ReadAutoGenerateFlagAlt()
        {
            return autoGenerateLowerAlternatives;
        }

        public bool ReadShowPlaceableDebugFlag()
        {
            return showPlaceableDebugInfo;
        }

        public bool ReadPreviewFlagAlt()
        {
            return previewActive;
        }

        public bool ReadDebugCollidersFlagCopy()
        {
            return showDebugVisibilityColliders;
        }

        /// <summary>
        /// Persists the master sight flag. Setting it at runtime leaves the dependent fog and
        /// auto-toggle flags as they are; the nesting applies only when the constructor loads
        /// values.
        /// </summary>
        public bool PlayerCharacterSight
        {
            get
            {
                return playerCharacterSight;
            }
            internal set
            {
                if (value != playerCharacterSight)
                {
                    playerCharacterSight = value;
                    settingsStore.SaveUserSetting("EnablePlayerCharacterSight", value);
                }
            }
        }

        /// <summary>
        /// Persists under the key the constructor parses, and only when the value changes.
        /// </summary>
        public bool ShowPlaceableDebugInfo
        {
            get
            {
                return showPlaceableDebugInfo;
            }
            internal set
            {
                if (value != showPlaceableDebugInfo)
                {
                    showPlaceableDebugInfo = value;
                    settingsStore.SaveUserSetting("ShowPlaceableDebugInfo", value);
                }
            }
        }

        /// <summary>
        /// Persists under the key the constructor parses, and only when the value changes.
        /// </summary>
        public bool ShowDebugVisibilityColliders
        {
            get
            {
                return showDebugVisibilityColliders;
            }
            internal set
            {
                if (value != showDebugVisibilityColliders)
                {
                    showDebugVisibilityColliders = value;
                    settingsStore.SaveUserSetting("ShowDebugVisibilityColliders", value);
                }
            }
        }

        internal void WriteSnapDebugFlag(bool value)
        {
            if (value != showPlaceableDebugInfo)
            {
                showPlaceableDebugInfo = value;
                settingsStore.SaveUserSetting("Debug/Snap", value);
            }
        }

        /// <summary>
        /// Same lock-and-grant rule as CanEditMap.
        /// </summary>
        public bool ReadUnlockedAndEditable()
        {
            return !(bool)IsLocked && canEditMap;
        }
}
