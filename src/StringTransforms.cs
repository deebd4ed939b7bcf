using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

public class StringTransforms {

	public static string ReplaceUnicodeEscapeSequences(string text) {
		return Regex.Replace(text, "\\\\u(?<Value>[0-9a-fA-F]{4})", StringTransforms.MatchDecoder.SharedEvaluator ?? (StringTransforms.MatchDecoder.SharedEvaluator = new MatchEvaluator(StringTransforms.MatchDecoder.Instance.DecodeValueWideMatch)));
	}

	public static string EscapeNonAsciiChars(string text) {
		StringBuilder stringBuilder = new StringBuilder();
		foreach (char character in text) {
			// Works per UTF-16 unit, so a character outside the BMP becomes two escapes, one per
			// surrogate.
			if (character > '\u007f') {
				stringBuilder.Append("\\u" + ((int)character).ToString("x4"));
			}
			else {
				stringBuilder.Append(character);
			}
		}
		return stringBuilder.ToString();
	}

	[Serializable]
	private sealed class MatchDecoder {

		public static readonly MatchDecoder Instance = new MatchDecoder();

		public static MatchEvaluator SharedEvaluator;

		internal string DecodeValueWideMatch(Match match) {
			// Four hex digits stay within 0..0xFFFF, so the cast to char keeps every bit.
			return ((char)int.Parse(match.Groups["Value"].Value, NumberStyles.HexNumber)).ToString();
		}
	}
}
