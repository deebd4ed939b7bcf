/*
 * Loads every .xml file in a directory into a table from segment name to lower-cased entry keys
 * and their texts. The segment is the file name up to its first '#', or the name without ".xml",
 * so "Menu#2.xml" and "Menu.xml" both feed "Menu". Files with the same segment are merged, and a
 * key keeps the first text read for it.
 */
using System.Collections.Generic;
using System.Xml.Linq;

public class LocalizationLoader
{
    const string EntryElement = "Entry";
    const string KeyAttribute = "Key";

    public Dictionary<string, Dictionary<string, string>> LoadXmlFiles(string directory)
    {
        if (!System.IO.Directory.Exists(directory))
        {
            throw new System.IO.IOException(string.Format("The directory {0} does not exist", directory));
        }

        Dictionary<string, Dictionary<string, string>> languages = new Dictionary<string, Dictionary<string, string>>();

        string[] files = System.IO.Directory.GetFiles(directory);
        foreach (string filePath in files)
        {
            string fileName = System.IO.Path.GetFileName(filePath);
            if (fileName.ToLowerInvariant().EndsWith(".xml"))
            {
                // The extension check ignores case, so "Menu.XML" is loaded and gives segment
                // "Menu".
                string segmentName = fileName.Contains("#") ? fileName.Substring(0, fileName.IndexOf("#")) : fileName.Substring(0, fileName.Length - 4);
                if (languages.ContainsKey(segmentName))
                {
                    MergeEntries(languages[segmentName], ParseEntries(System.IO.File.ReadAllText(filePath)));
                }
                else
                    languages.Add(segmentName, ParseEntries(System.IO.File.ReadAllText(filePath)));
            }
        }

        return languages;
    }

    public LocalizationLoader()
    {
    }

    void MergeEntries(Dictionary<string, string> target, Dictionary<string, string> source)
    {
        foreach (string key in source.Keys)
        {
            if (!target.ContainsKey(key))
                target.Add(key, source[key]);
        }
    }

    Dictionary<string, string> ParseEntries(string xml)
    {
        Dictionary<string, string> entries = new Dictionary<string, string>();

        var root = XElement.Parse(xml);
        var segmentEntries = root.Elements(EntryElement);
        foreach (XElement entry in segmentEntries)
        {
            // Keys are stored in lower case, so lookups must also use lower case. An entry without
            // a Key attribute throws.
            string key = entry.Attribute(KeyAttribute).Value.ToLowerInvariant();
            string text = entry.Value.Replace("[LINEBREAK]", "\n");
            // Within one file a repeated key keeps its last text, unlike across files, where the
            // first text is kept.
            entries[key] = text;
        }

        return entries;
    }
}
