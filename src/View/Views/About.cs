/*
 * Shows an About window with the version, translated labels and a scrolling credits list.
 * Initialize builds every credits chunk into a private list and sets the labels. Update watches
 * the static ShowAbout flag. On the first frame the flag is set while the view is hidden, Update
 * refreshes the version, labels and color, freezes the canvas, and, only if nothing was loaded
 * yet, starts a coroutine that moves the chunks into the bound list one per frame. CloseWindow
 * clears the flag and unfreezes the canvas. Escape calls CloseWindow while the window is shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;

using MarkLight;
using MarkLight.Views.UI;

using Model.Enums;

using UnityEngine;

namespace View.Views
{
    public class About : UIView
    {
        #region Fields

        /// <summary>
        /// Open request shared across instances. Update copies it into IsVisible every frame, so
        /// setting it to true opens the view and CloseWindow's false hides it.
        /// </summary>
        public static bool ShowAbout;
        public _Color MapColor = new _Color();
        public _string Version = new _string();

		public _string LabelAbout = new _string();
		public _string LabelBeforeYouStart = new _string();
		public _string LabelIssueTracker = new _string();
        public _string LabelLoading = new _string();

        /// <summary>
        /// Bound list the credits view shows. It stays empty until LoadCredits copies
        /// _applicationCredits into it, and once it has any entry it is never reloaded.
        /// </summary>
        public ObservableList<string> ApplicationCredits = new ObservableList<string>();
        public _bool DoneLoading = new _bool();

        /// <summary>
        /// Rich-text credit chunks built once by BuildCredits. Each string becomes one entry of
        /// ApplicationCredits.
        /// </summary>
        private List<string> _applicationCredits;

        #endregion

        #region Methods

        public override void Initialize()
        {
            MapColor.Value = AppBootstrap.Session.MapColor;
            // BuildCredits must fill _applicationCredits here, before any Update can start
            // LoadCredits, which iterates that list.
            BuildCredits();
            UpdateLabels();
            base.Initialize();
        }

        private void CloseWindow()
        {
            ShowAbout = false;
            // Undoes the Freeze that Update applied when the window opened.
            CanvasManager.UnFreeze(this);
        }

        #region Button Clicks

        public void FeedbackClicked()
        {
            Process.Start("https://tracker.example/dungeon-builder/issues/new");
        }

        #endregion

        #region Mouse Events

        public void LinkMouseEnter()
        {
            CursorManager.SetCursor(CursorType.Link);
        }

        public void LinkMouseExit()
        {
            CursorManager.SetCursor(CursorType.Normal);
        }

        #endregion

        private void Update()
        {
            if (!IsVisible.Value && ShowAbout)
            {
                // A second opening finds entries already present, even if the first load has not
                // finished, so the coroutine is never started twice.
                if (!ApplicationCredits.Any())
                {
                    StartCoroutine(LoadCredits());
                }
                // Produces the translated word "Version" and the app version. When
                // ShowPreviewOverlay is on, it appends " - " and the translated LimitedDemo text.
                Version.Value = $"{LanguageCatalog.Translate("Version")} {MapSettingsController.AppVersion}{(AppBootstrap.Session.ShowPreviewOverlay ? $" - {LanguageCatalog.Translate("LimitedDemo")}" : string.Empty)}";
                UpdateLabels();
                MapColor.Value = AppBootstrap.Session.MapColor;
                CanvasManager.Freeze(this);
            }

            IsVisible.Value = ShowAbout;

            if (IsVisible)
            {
                // Escape is checked only while the window is visible.
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    CloseWindow();
                }
            }
        }

        /// <summary>
        /// Adds one chunk per frame and scrolls back to the top after each add. DoneLoading turns
        /// true only after the last chunk has been added.
        /// </summary>
        private IEnumerator LoadCredits()
        {
            foreach (var credit in _applicationCredits)
            {
                ApplicationCredits.Add(credit);
                ApplicationCredits.ScrollTo(0, ElementAlignment.Top, null);
                yield return 0;
            }

            DoneLoading.Value = true;
        }
        
        private void UpdateLabels()
        {
            // These are re-translated on every opening, so the labels follow the current language
            // setting.
            this.SetValue(() => LabelAbout, LanguageCatalog.Translate("AboutDungeonBuilder"));
            this.SetValue(() => LabelIssueTracker, LanguageCatalog.Translate("IssueTracker"));
            this.SetValue(() => LabelLoading, LanguageCatalog.Translate("Loading"));

            // Builds one rich-text block: a bold BeforeYouStart heading, its message, a blank
            // line, a bold "Feedback:" heading and the issue text.
            var labelText = $"<b>{LanguageCatalog.Translate("BeforeYouStart")}</b>\n";
            labelText += $"{LanguageCatalog.Translate("BeforeYouStartMessage")}\n\n";
            labelText += $"<b>{LanguageCatalog.Translate("Feedback")}:</b>\n";
            labelText += $"{LanguageCatalog.Translate("IfYouFindIssues")}";

            this.SetValue(() => LabelBeforeYouStart, labelText);


        }

        private void BuildCredits()
        {
            _applicationCredits = new List<string>();
            var creditString = string.Empty;

            // The first chunk holds the Credits title, role credits and the Kickstarter thanks,
            // wrapped in size and bold tags.
            creditString += "<size=20>\n<b>";
            creditString += LanguageCatalog.Translate("Credits");
            creditString += "\n\n</b></size><size=18><b>";
			// The translator credit is added only when the language setting, read as a string, is
			// not "English".
			if ((string)MapSettingsController.LanguageSetting != "English")
			{
				creditString += LanguageCatalog.Translate("LanguageTranslation");
				creditString += "\n</b></size><size=16>";
				creditString += LanguageCatalog.Translate("TranslatedBy");
				creditString += "\n\n</size><size=18><b>";
			}

            creditString += LanguageCatalog.Translate("ArtLead");
            creditString += "\n</b></size><size=16>Jordan Artist\n\n</size><size=18><b>";
            creditString += LanguageCatalog.Translate("RobinsJob");
            creditString += "\n</b></size><size=16>Robin Coder\n\n\n</size><size=16><b><i>";
            creditString += LanguageCatalog.Translate("KickstarterThanks");
            creditString += "\n\n\n\n\n\n</i></b></size>";

            _applicationCredits.Add(creditString);

            // Each TextAsset under the Resources folder "Credits" becomes one section. The heading
            // drops the first three characters of the asset name, so "02 Backers" becomes
            // "Backers". Names shorter than three characters make Substring throw.
            var creditsFiles = Resources.LoadAll<TextAsset>("Credits");
            foreach (var file in creditsFiles)
            {
                var name = file.name.Substring(3);
                creditString = "<size=18><b>" + name + "</b></size>";

                creditString += "<size=16>";

                // Each line is one name, and the lines are sorted with the default string
                // comparer. Empty lines, such as one after a trailing newline, are kept.
                var credits = file.text.Split('\n').OrderBy(x => x).ToList();

                for (var i = 0; i < credits.Count; i++)
                {
                    // Names up to 48 characters keep size 16, and longer names shrink in
                    // proportion. For 60 characters: 48/60 = 0.8, and 16 × 0.8 = 12.8, truncated
                    // to 12. An empty line divides by zero, which gives infinity, and Clamp01
                    // turns that into 1, so the size is 16.
                    var size = (int)(16 * Mathf.Clamp01(16 * 3 / (float)credits[i].Length));

                    // Every 100 names the current chunk is closed and stored and a new one is
                    // started. A chunk therefore holds at most 100 names, and the first chunk also
                    // holds the heading.
                    if (i != 0 && i % 100 == 0)
                    {
                        creditString += "\n</size>";
                        _applicationCredits.Add(creditString);
                        creditString = "<size=16>";
                    }

                    if (size == 16)
                    {
                        creditString += "\n" + credits[i];
                    }
                    else
                    {
                        // A shrunk name closes the size-16 tag, takes its own size tag, and
                        // reopens size 16 for the names that follow.
                        creditString += $"\n</size><size={size}>{credits[i]}</size><size=16>";
                    }

                }

                // Closes and stores the section's last, possibly partial, chunk.
                creditString += "\n\n\n</size>";
                _applicationCredits.Add(creditString);
            }

            // The final chunk holds the LastButNotLeast heading and a personal thank-you message.
            creditString = "<size=18>\n\n<b>";
            creditString += LanguageCatalog.Translate("LastButNotLeast");
            creditString += "\n</b></size><size=16>Taylor Helper\n\n</size>";
            creditString += "<size=16><b><i>" +
                            "You made this entire project possible by providing\n" +
                            "your invaluable encouragement, feedback and help\n" +
                            "since way before the Kickstarter was even planned\n" +
                            "and all the way through the project.\n\n" +
                            "Thank you, honey!\n" +
                            "</i></b></size>";

            _applicationCredits.Add(creditString);
        }

        #endregion
    }
}
