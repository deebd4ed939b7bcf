/*
 * Makes a multi-line input field grow with its text inside a scrolling panel and keeps the scroll
 * position tied to the caret. Two hidden labels take measurements: HeightHackLabel gives the
 * word-wrapped height, and WidthHackLabel yields a one-line filler that stands in for each newline
 * when the caret position is estimated. Each frame, Update refreshes these measurements if the
 * font or width changed. HandleTextInputHack then swaps the panel's ScrollRect for a
 * NoDragScrollRect over two frames and resizes the input. After that it sets the scrollbar handle
 * size and position. The input is hidden while a height change settles.
 */
using UnityEngine;
using MarkLight.Views.UI;
using MarkLight;
using UnityEngine.UI;
using System.Linq;
using Assets.View.Views;

namespace View.Views
{
    public class InputFieldMultiLine : UIView
    {
        public _ElementSize TextInputHeight = new _ElementSize();
        /// <summary>
        /// int.MinValue means not yet measured; the first ReplaceScrollRect call fills this and
        /// _heightHackMinHeight.
        /// </summary>
        int _heightHackDelta = int.MinValue;
        int _heightHackMinHeight = int.MinValue;

        [MapTo("BackgroundFrame.BackgroundColor")]
        public _Color BackgroundFrameColor;
        [MapTo("TextInput.Text")]
        public _string Text;
        public Panel TextInputPanel;
        public MarkLight.Views.UI.InputField TextInput;
        public Label WidthHackLabel;
        public Label HeightHackLabel;

        /// <summary>
        /// Pending normalized scroll target, null when there is none. PanelScroll reapplies it on
        /// every scrollbar change, and UpdateScrollBarPosition clears it once it has held for more
        /// than three frames.
        /// </summary>
        float? _textInputScrollPositionToSet;
        int _lastCaretPosition = 0;
        ScrollRectSnapshot? _oldScrollRectInfo;
        /// <summary>
        /// Widest prefix of the sample text that fits on one line, so each replaced newline counts
        /// as a full line of characters.
        /// </summary>
        string _newLineFiller;

        Font _lastKnownFont;
        float _lastKnownFontSize;
        float _lastKnownWidth;

        int _framesSinceLastHeightChange;
        int _framesSinceLastScrollChange;

        public override void Initialize()
        {
            base.Initialize();

            TextInputPanel.VerticalScrollbar.Value.ValueSet += PanelScroll;

            UpdateHackLabels();
        }

        void PanelScroll(object sender, System.EventArgs e)
        {
            if (_textInputScrollPositionToSet != null)
            {
                TextInputPanel.VerticalNormalizedPosition.Value = _textInputScrollPositionToSet.Value;
            }
        }

        protected void UpdateHackLabels()
        {
            //We use this one to determine the height, because it word-wraps
            HeightHackLabel.Font.Value = TextInput.Font.Value;
            HeightHackLabel.FontSize.Value = TextInput.FontSize.Value;
            HeightHackLabel.Width.Value = TextInput.InputText.ActualWidth;

            //We use this one to replace newlines with long text so they take up the whole width
            WidthHackLabel.Font.Value = TextInput.Font.Value;
            WidthHackLabel.FontSize.Value = TextInput.FontSize.Value;
            WidthHackLabel.Width.Value = TextInput.InputText.ActualWidth;
            WidthHackLabel.Text.Value = LongLoremIpsumTextForWidthCalculations;

            // Removes one character at a time until the label's preferred width fits the input's
            // width.
            while (WidthHackLabel.PreferredWidth > TextInput.InputText.ActualWidth)
            {
                WidthHackLabel.Text.Value = WidthHackLabel.Text.Value.Remove(WidthHackLabel.Text.Value.Length - 1);
            }

            _newLineFiller = WidthHackLabel.Text.Value;

            _lastKnownFont = TextInput.Font.Value;
            _lastKnownFontSize = TextInput.FontSize.Value;
            _lastKnownWidth = TextInput.InputText.ActualWidth;
        }

        private const string LongLoremIpsumTextForWidthCalculations = "Lorem ipsum dolor sit amet, te sed minimum torquatos, est noster praesent eu, pri tempor albucius ex. Mea vide choro te, has vocent facilisis scripserit eu, tota blandit ei sit. In erant aeque sit, sale inimicus his cu, id mel iusto splendide. Eu solum scribentur conclusionemque mea. Civibus instructior duo an, his atomorum torquatos intellegebat ei. Vim te aliquid eruditi adolescens, cu per commodo detraxit invenire. Ea phaedrum adversarium dissentiunt nec. Ea sea veri cetero. Postea deleniti ei eum, denique voluptatum mea et, mel ex eirmod denique.";

        public void Update()
        {
            // Any change to width, font or size invalidates the measured filler and label widths.
            if (_lastKnownWidth != TextInput.InputText.ActualWidth || _lastKnownFont != TextInput.Font.Value || _lastKnownFontSize != TextInput.FontSize.Value)
            {
                UpdateHackLabels();
            }

            HandleTextInputHack();
        }

#pragma warning disable 0612

        void HandleTextInputHack()
        {
            ReplaceScrollRect();

            if (isActiveAndEnabled)
            {
                // When the height changed this frame, scrollbar work waits for a later frame.
                if (!UpdateInputFieldHeight())
                {
                    // The input is shown and the handle sized only after the height has held for
                    // more than one frame.
                    if (_framesSinceLastHeightChange > 1)
                    {
                        SetValue(() => TextInput.IsVisible, true);
                        UpdateScrollBarSize();
                    }

                    CalculateNewScrollBarPosition();
                    UpdateScrollBarPosition();
                }

                _framesSinceLastHeightChange++;
                _framesSinceLastScrollChange++;
            }
        }

        private bool UpdateInputFieldHeight()
        {
            // Height is the rounded wrapped-label height plus the padding measured at start, never
            // below the minimum. A label of 40.4 with a delta of 12 and a minimum of 50 gives 52.
            var newHeight = Mathf.Max(Mathf.RoundToInt(HeightHackLabel.ActualHeight) + _heightHackDelta, _heightHackMinHeight);
            // Acts only when the rounded height differs. The handle is zeroed and the input hidden
            // until the new height has settled.
            if (newHeight >= _heightHackMinHeight && newHeight != Mathf.RoundToInt(TextInput.ActualHeight))
            {
                SetValue(() => TextInputHeight, new ElementSize((float)newHeight));
                SetValue(() => TextInputPanel.VerticalScrollbarHandleSize, 0);
                SetValue(() => TextInput.IsVisible, false);
                _framesSinceLastHeightChange = 0;
                return true;
            }

            return false;
        }

        private void UpdateScrollBarPosition()
        {
            if (_textInputScrollPositionToSet != null && TextInputPanel.VerticalScrollbar != null)
            {
                if (TextInputPanel.VerticalNormalizedPosition.Value != _textInputScrollPositionToSet.Value)
                {
                    SetValue(() => TextInputPanel.VerticalNormalizedPosition, _textInputScrollPositionToSet.Value);
                    // Resetting the counter each time the target has to be pushed keeps it pending
                    // until the panel holds it.
                    _framesSinceLastScrollChange = 0;
                }
                else if (_framesSinceLastScrollChange > 3)
                {
                    _textInputScrollPositionToSet = null;
                }
            }
        }

        private void UpdateScrollBarSize()
        {
            // At the minimum height all the text fits, so the handle fills the whole bar.
            if (TextInputHeight.Value.Value == _heightHackMinHeight)
            {
                SetValue(() => TextInputPanel.VerticalScrollbarHandleSize, 1f);
            }
            else
            {
                // Set when it differs by more than 0.001, so a handle zeroed during a height
                // change grows back. Panel 200 over input 800 gives a handle of 0.25.
                var visiblePercentage = TextInputPanel.VerticalScrollbarHandleSize.Value - TextInputPanel.ActualHeight / TextInputHeight.Value.Pixels;
                if (Mathf.Abs(visiblePercentage) > 0.001f)
                {
                    SetValue(() => TextInputPanel.VerticalScrollbarHandleSize, TextInputPanel.ActualHeight / TextInputHeight.Value.Pixels);
                }
            }
        }

        private void CalculateNewScrollBarPosition()
        {
            // Recomputes when the caret moves, and also whenever the panel sits at its top end.
            if ((int)TextInput.CaretPosition != _lastCaretPosition || TextInputPanel.VerticalNormalizedPosition.Value > 0.9999f)
            {
                _lastCaretPosition = (int)TextInput.CaretPosition;

                // The caret is used as a character index into Text, so it must not exceed the text
                // length.
                var textBeforeCursor = TextInput.Text.Value.Substring(0, (int)TextInput.CaretPosition);
                var textAfterCursor = TextInput.Text.Value.Substring((int)TextInput.CaretPosition);

                textBeforeCursor = textBeforeCursor.Replace("\n", _newLineFiller);
                textAfterCursor = textAfterCursor.Replace("\n", _newLineFiller);

                // Share of characters after the caret: at the start it is 1 (top), at the end 0
                // (bottom). 30 before and 10 after gives 0.25. Empty text is at the top.
                _textInputScrollPositionToSet = textBeforeCursor.Length + textAfterCursor.Length == 0 ? 1f : (float)textAfterCursor.Length / (textBeforeCursor.Length + textAfterCursor.Length);
            }
        }

        private void ReplaceScrollRect()
        {
            // The first call measures the padding and minimum height, then snapshots and destroys
            // the built-in ScrollRect. The replacement is added on the next call, because Unity's
            // Destroy takes effect only at the end of the frame.
            if (_heightHackDelta == int.MinValue)
            {
                _heightHackDelta = Mathf.RoundToInt(TextInput.ActualHeight - HeightHackLabel.ActualHeight);
                // The minimum input height is the view's own height less 8 pixels.
                _heightHackMinHeight = Mathf.RoundToInt(ActualHeight - 8);
                
                var scrollRect = TextInputPanel.ScrollRect.GetComponent<ScrollRect>();
                _oldScrollRectInfo = new ScrollRectSnapshot(scrollRect);

                GameObject.Destroy(scrollRect);
            }
            else if (_oldScrollRectInfo.HasValue)
            {
                var newRect = TextInputPanel.ScrollRect.gameObject.AddComponent<NoDragScrollRect>();
                newRect.ApplySnapshot(_oldScrollRectInfo.Value);
                TextInputPanel.ScrollRect.ScrollRectComponent = newRect;
                _oldScrollRectInfo = null;
                _framesSinceLastHeightChange = int.MaxValue;

                // Sizes the handle now that the replacement scroll rect is in place.
                UpdateScrollBarSize();
            }
        }

#pragma warning restore 0612
    }
}
