/*
 * Builds a left-only margin of minMargin plus indentations times pixelsPerIndentation, e.g. 5 +
 * 2×10 = 25.
 */
using MarkLight;
using UnityEngine;

namespace View.Converters
{
    public class IndentationsToMarginConverter
    {
        public static ElementMargin GetMargin(int indentations, int minMargin, int pixelsPerIndentation)
        {
            return new ElementMargin(minMargin + indentations * pixelsPerIndentation, 0, 0, 0);
        }
    }
}
