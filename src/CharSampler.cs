public static class CharSampler
{
    /// <summary>
    /// Work-around for input fields that receive every keystroke twice: keeps the characters at
    /// odd indices ("aabbcc" gives "abc"). Only while the ForceDoubleInputFix setting is on;
    /// otherwise the text is returned as it is.
    /// </summary>
    public static string TakeEverySecondCharFromSecond(string text)
    {
        if (text == null || AppBootstrap.Session?.ForceDoubleInputFix != true)
        {
            return text;
        }
        var result = new System.Text.StringBuilder();
        for (int i = 1; i < text.Length; i += 2)
        {
            result.Append(text[i]);
        }
        return result.ToString();
    }
}
