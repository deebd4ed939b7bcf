using System.Text.RegularExpressions;

public static class PadReplacementHelpers
{
    /// <summary>
    /// Sort key: every run of digits is zero-padded to ten places, so "Group 2" sorts before
    /// "Group 10".
    /// </summary>
    public static string ReplaceDigitRuns(string text)
    {
        return text == null ? null : Regex.Replace(text, @"\d+", m => m.Value.PadLeft(10, '0'));
    }
}
