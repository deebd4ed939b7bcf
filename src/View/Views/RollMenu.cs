/*
 * Provides a dice roller for d4, d6, d8, d10, d12 and d20. Each die type has a count field clamped
 * to 1–100 when it is set. Its roll button starts a coroutine that writes the full result and a
 * possibly shortened copy, and its hover handler shows the full result, wrapped, as a tooltip. All
 * six die types share NumberChanged, RollClicked and MouseOver, and differ only in side count and
 * the fields they pass. The map color follows the session whenever the map size changes.
 */
using MarkLight;
using MarkLight.Views.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace View.Views
{
    public class RollMenu : UIView
    {
        #region Public Variables
        public _string NumberOfD4 = new _string();
        public _string ResultForD4 = new _string();
        public _string NumberOfD6 = new _string();
        public _string ResultForD6 = new _string();
        public _string NumberOfD8 = new _string();
        public _string ResultForD8 = new _string();
        public _string NumberOfD10 = new _string();
        public _string ResultForD10 = new _string();
        public _string NumberOfD12 = new _string();
        public _string ResultForD12 = new _string();
        public _string NumberOfD20 = new _string();
        public _string ResultForD20 = new _string();

        /// <summary>
        /// The complete roll text for each die, including the individual rolls; the public
        /// ResultFor fields may hold a shortened copy.
        /// </summary>
        private _string _fullResultForD4  = new _string();
        private _string _fullResultForD6  = new _string();
        private _string _fullResultForD8  = new _string();
        private _string _fullResultForD10 = new _string();
        private _string _fullResultForD12 = new _string();
        private _string _fullResultForD20 = new _string();
        
        public _Color           MapColor      = new _Color();
        #endregion

		#region Initialization
		public override void Initialize()
		{
            MapColor.Value = AppBootstrap.Session.MapColor.Value;
            AppBootstrap.Session.MapSizeChanged += (_, __) =>
            {
                MapColor.Value = AppBootstrap.Session.MapColor.Value;
            };

            // Counts start at 1, and the handlers are attached afterwards, so these first values
            // do not pass through NumberChanged.
            NumberOfD4.Value  = "1";
            NumberOfD6.Value  = "1";
            NumberOfD8.Value  = "1";
            NumberOfD10.Value = "1";
            NumberOfD12.Value = "1";
            NumberOfD20.Value = "1";

            NumberOfD4.ValueSet += NumberChanged;
            NumberOfD6.ValueSet += NumberChanged;
            NumberOfD8.ValueSet += NumberChanged;
            NumberOfD10.ValueSet += NumberChanged;
            NumberOfD12.ValueSet += NumberChanged;
            NumberOfD20.ValueSet += NumberChanged;

            base.Initialize();
		}

        /// <summary>
        /// Parses the count, with unparsable text reading as 0, and clamps it to 1..100, so "250"
        /// becomes "100" and "abc" becomes "1". The field is rewritten and bindings propagated only
        /// when the text changes.
        /// </summary>
        private void NumberChanged(object sender, System.EventArgs e)
		{
		    var setter    = (_string) sender;

            // Save old value in case we need it
		    var oldResult = setter.Value;
		    
            // Clamp value
		    int value;
		    int.TryParse(setter.Value, out value);
		    var newResult = Mathf.Clamp(value, 1, 100).ToString();
            
            // Propagate binding if necessary to update view
		    if (newResult != oldResult || value == 0)
		    {
		        setter.Value = newResult;
		        PropagateBindings();
            }
        }
        #endregion

        #region Methoden
        private void RollD4Clicked()
        {
            StartCoroutine(RollClicked(4, NumberOfD4.Value, ResultForD4, _fullResultForD4));
        }

        private void MouseOverD4Result()
        {
            MouseOver(_fullResultForD4);
        }
        
        private void RollD6Clicked()
		{
		    StartCoroutine(RollClicked(6, NumberOfD6.Value, ResultForD6, _fullResultForD6));
		}

        private void MouseOverD6Result()
        {
            MouseOver(_fullResultForD6);
        }

		private void RollD8Clicked()
		{
		    StartCoroutine(RollClicked(8, NumberOfD8.Value, ResultForD8, _fullResultForD8));
		}

        private void MouseOverD8Result()
        {
            MouseOver(_fullResultForD8);
        }

		private void RollD10Clicked()
		{
		    StartCoroutine(RollClicked(10, NumberOfD10.Value, ResultForD10, _fullResultForD10));
		}

        private void MouseOverD10Result()
        {
            MouseOver(_fullResultForD10);
        }

		private void RollD12Clicked()
		{
		    StartCoroutine(RollClicked(12, NumberOfD12.Value, ResultForD12, _fullResultForD12));
		}
		
		private void MouseOverD12Result()
		{
		    MouseOver(_fullResultForD12);
		}

		private void RollD20Clicked()
		{
		    StartCoroutine(RollClicked(20, NumberOfD20.Value, ResultForD20, _fullResultForD20));
		}
		
		private void MouseOverD20Result()
		{
		    MouseOver(_fullResultForD20);
		}

		/// <summary>
		/// Coroutine that shows a placeholder, waits half a second, rolls numberOfDice dice with
		/// maxRoll sides, then writes the full and shown results.
		/// </summary>
		private IEnumerator RollClicked(int maxRoll, string numberOfDice, _string shownResult, _string fullResult)
		{
            shownResult.Value = "Rolling...";

            yield return new WaitForSeconds(0.5f);

            var fullRolled = new List<string>();
			var total      = 0;
			
			// int.Parse relies on NumberChanged having kept the count numeric.
			int numberOfRolls = int.Parse(numberOfDice);
			for (int j = 0; j < numberOfRolls; j++)
			{
			    // Random.Range with ints excludes its upper bound, so maxRoll + 1 gives
			    // 1..maxRoll.
			    int rolled = UnityEngine.Random.Range(1, maxRoll + 1);
			    total  += rolled;
                fullRolled.Add(rolled.ToString());
			}
            
            // One die gives just the total, such as "7"; several give the total and the parts,
            // such as "9 (4 + 5)".
            fullResult.Value = numberOfRolls == 1 ? total.ToString() : string.Format("{0} ({1})", total.ToString(), string.Join(" + ", fullRolled.ToArray()));
            
            // Text of 16 or more characters is cut to its first 11 plus " ...", so "23 (6 + 6 + 5
            // + 6)" shows as "23 (6 + 6 + ..."; the hover tooltip shows the whole text.
            if (fullResult.Value.Length < 16)
                shownResult.Value = fullResult.Value;
            else
                shownResult.Value = string.Format("{0} ...", fullResult.Value.Substring(0, 11));

		}

        /// <summary>
        /// Does nothing before a roll. Text over 60 characters is wrapped: within each 43-character
        /// window it inserts a newline two characters past the last '+', right after "+ ", then
        /// resumes two characters on.
        /// </summary>
        private void MouseOver(string fullResult)
        {
            if (!string.IsNullOrEmpty(fullResult))
            {
                string result = fullResult;
                int index = 0;

                while (index + 43 < result.Length && result.Length > 60)
                {
                    var sub = result.Substring(index, 43);

                    var breakIndex = index + sub.LastIndexOf('+') + 2;

                    result = result.Insert(breakIndex, "\n");
                    index = breakIndex + 2;
                }

                // Removes the space left before each inserted newline, so wrapped lines end with
                // '+'.
                result = result.Replace(" \n", "\n");

                ToolTip.ShowToolTip(null, result, this);
            }
        }

        private void ResetTooltip()
        {
            ToolTip.RemoveToolTip(this);
        }
        #endregion
    }
}
