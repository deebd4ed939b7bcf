using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

public class StringTransforms {

	public static string ReplaceUnicodeEscapeSequences(string POJFMICKBHI) {
		return Regex.Replace(POJFMICKBHI, "\\\\u(?<Value>[0-9a-fA-F]{4})", StringTransforms.MatchDecoder.SharedEvaluator ?? (StringTransforms.MatchDecoder.SharedEvaluator = new MatchEvaluator(StringTransforms.MatchDecoder.Instance.DecodeValueWideMatch)));
	}

	public static string EscapeNonAsciiChars(string POJFMICKBHI) {
		StringBuilder stringBuilder = new StringBuilder();
		foreach (char customTransmogItems in POJFMICKBHI) {
			if (customTransmogItems > '\u007f') {
				stringBuilder.Append("\\u" + ((int)customTransmogItems).ToString("x4"));
			}
			else {
				stringBuilder.Append(customTransmogItems);
			}
		}
		return stringBuilder.ToString();
	}

	[Serializable]
	private sealed class MatchDecoder {

		public static readonly MatchDecoder Instance = new MatchDecoder();

		public static MatchEvaluator SharedEvaluator;

		internal string DecodeValueWideMatch(Match GCHDGNAMHDO) {
			// Four hex digits never exceed 0xFFFF, so the char cast cannot truncate.
			return ((char)int.Parse(GCHDGNAMHDO.Groups["Value"].Value, NumberStyles.HexNumber)).ToString();
		}
	}
}
