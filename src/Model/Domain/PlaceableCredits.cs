/*
 * Holds the credits for a placeable and renders them as text with translated labels. Each non-null
 * credit becomes a labelled piece ending in a period and five spaces. ToString joins these on one
 * line. ToStringMultiline uses tab-aligned pieces and turns the separators into line breaks when
 * at least two credits are present. The URL properties are not part of the text.
 */
namespace Model.Domain
{
    public class PlaceableCredits
    {
        // Display members
        public string Artist { get; set; }

        public string ArtistUrl { get; set; }

        public string Creator { get; set; }

        public string CreatorUrl { get; set; }

        public string ConceptCreator { get; set; }

        public string ConceptCreatorUrl { get; set; }

        public string ModName { get; set; }

        // Single-line texts
        string _artistText =>
            Artist != null
                ? string.Format("{0}: {1}.     ", LanguageCatalog.Translate("ArtBy"), Artist)
                : null;

        string _creatorText =>
                Creator != null
                    ? string.Format("{0}: {1}.     ", LanguageCatalog.Translate("AssetBy"), Creator)
                    : null;

        string _conceptText =>
                ConceptCreator != null
                    ? string.Format("{0}: {1}.     ", LanguageCatalog.Translate("ConceptBy"), ConceptCreator)
                    : null;

        string _modNameText =>
                ModName != null
                    ? string.Format("{0}: {1}.     ", LanguageCatalog.Translate("Mod"), ModName)
                    : null;

        // Tab-aligned texts for the multiline display
        string _artistTextForMultiline =>
            Artist != null
                ? string.Format("{0}:       \t{1}.     ", LanguageCatalog.Translate("ArtBy"), Artist)
                : null;

        string _creatorTextForMultiline =>
                Creator != null
                    ? string.Format("{0}:     \t{1}.     ", LanguageCatalog.Translate("AssetBy"), Creator)
                    : null;

        string _conceptTextForMultiline =>
                ConceptCreator != null
                    ? string.Format("{0}:\t{1}.     ", LanguageCatalog.Translate("ConceptBy"), ConceptCreator)
                    : null;

        string _modNameTextForMultiline =>
                ModName != null
                    ? string.Format("{0}:  \t{1}.     ", LanguageCatalog.Translate("ModName"), ModName)
                    : null;

        public PlaceableCredits()
        {
        }

        public PlaceableCredits(string artist, string artistUrl, string creator, string creatorUrl, string conceptCreator, string conceptCreatorUrl, string modName)
        {
            Artist = artist;
            ArtistUrl = artistUrl;
            Creator = creator;
            CreatorUrl = creatorUrl;
            ConceptCreator = conceptCreator;
            ConceptCreatorUrl = conceptCreatorUrl;
            ModName = modName;
        }

        /// <summary>
        /// Example: with Artist "Ann" and Creator "Bo" the joined text ends in "Bo.     ". Trimming
        /// spaces and periods removes that tail, and the remaining separator becomes "\n", giving
        /// two tab-aligned lines with no trailing break. With fewer than two credits it returns the
        /// single-line form.
        /// </summary>
        public string ToStringMultiline()
        {
            // We need to decide between a linebroken table style or a single-line display.
            // This depends on there being two or more non-null data entries to use a table style.
            var datumCount = 0;
            if (Artist != null)
            {
                datumCount++;
            }

            if (Creator != null)
            {
                datumCount++;
            }

            if (ConceptCreator != null)
            {
                datumCount++;
            }

            if (ModName != null)
            {
                datumCount++;
            }

            // String.Format writes null pieces as empty strings, so missing credits drop out,
            // leaving the order concept, artist, creator, mod.
            return (datumCount >= 2)
                ? string.Format("{0}{1}{2}{3}", _conceptTextForMultiline, _artistTextForMultiline, _creatorTextForMultiline, _modNameTextForMultiline) // Explicit line breaks in the middle of the string
                    .TrimEnd(' ', '.')
                    .Replace(".     ", "\n")
                : ToString();
        }

        /// <summary>
        /// Only trailing spaces are trimmed, so the last credit keeps its period: with only Artist
        /// "Ann" the result is the translated ArtBy label followed by ": Ann.". With no credits it
        /// is empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}{1}{2}{3}", _conceptText, _artistText, _creatorText, _modNameText)
                .TrimEnd(' ');
        }

        /// <summary>
        /// Joins the four names with no separator, nulls giving empty text, for matching searches;
        /// labels and URLs are left out.
        /// </summary>
        public string SearchableString => $"{ConceptCreator}{Artist}{Creator}{ModName}";
    }
}
