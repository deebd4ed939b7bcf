/*
 * Turns placeable definitions into PlaceableTemplate objects. Each definition is a dictionary of
 * string properties that a DefinitionReader reads from XML text. There are two entry points: one
 * loads text assets from Unity Resources for a path that starts with the custom-dir placeholder,
 * and the other walks a filesystem directory recursively for .xml files. Both hand each dictionary
 * to CreatePlaceableTemplate, which calls the private Get helpers to convert one property each,
 * with defaults. Image paths depend on the BuiltIn flag: built-in paths lose their extension, and
 * the rest are lowercased and put under the custom directory fixed in the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Model.Domain;
using Model.Enums;
using UnityEngine;

/// <summary>
/// Handles the parsing of Placeable data.
/// </summary>
public class PlaceableTemplateLoader
{
    /// <summary>
    /// Shared reader; both load methods use it to turn file text or a file path into name-keyed
    /// property dictionaries.
    /// </summary>
    private DefinitionReader _definitionReader;
    /// <summary>
    /// Absolute custom folder. It replaces the placeholder in directory paths and prefixes every
    /// non-built-in image path.
    /// </summary>
    private string _customDirectoryPath;

    #region FromFiles

    public PlaceableTemplateLoader(DefinitionReader definitionReader)
    {
        _definitionReader = definitionReader;
        // Use Unix-style slashes to keep the paths cross compatible
        _customDirectoryPath = $"{StoragePaths.CurrentWorkingPath}/custom";
    }

    /// <summary>
    /// Placeholder for the custom directory in placeable paths.
    /// </summary>
    private const string CustomDirPlaceholder = "[CustomDir]";

    /// <summary>
    /// A missing or unrecognised Type yields Default rather than throwing, unlike placement and
    /// snap types. Matching is case-sensitive, so "wall" gives Default.
    /// </summary>
    private Model.Enums.PlaceableType GetPlaceableType(Dictionary<string, string> values)
    {
        PlaceableType placeableType = Model.Enums.PlaceableType.Default;
        if (values.ContainsKey(PropertyNames.Type))
        {
            switch (values[PropertyNames.Type])
            {
                case "Wall":
                    placeableType = Model.Enums.PlaceableType.Wall;
                    break;
                case "Decoration":
                    placeableType = Model.Enums.PlaceableType.Decoration;
                    break;
                case "WallDecorationBothSides":
                    placeableType = Model.Enums.PlaceableType.WallDecorationBothSides;
                    break;
                case "Character":
                    placeableType = Model.Enums.PlaceableType.Character;
                    break;
                case "Text":
                    placeableType = Model.Enums.PlaceableType.Text;
                    break;
            }
        }

        return placeableType;
    }

    /// <summary>
    /// Returns null unless at least one of the seven joint image keys is present. The collider
    /// image and offset alone never make a result.
    /// </summary>
    private WallJointInfo GetWallJoints(Dictionary<string, string> values)
    {
        // Every joint path is resolved with the same built-in rule as the main image.
        bool builtIn = IsBuiltIn(values);

        bool nonNulls = false;
        WallJointInfo joints = new WallJointInfo();

        if (values.ContainsKey(PropertyNames.JointStraight))
        {
            joints.StraightJoint = GetImagePath(values[PropertyNames.JointStraight], builtIn);
            nonNulls = true;
        }

        if (values.ContainsKey(PropertyNames.JointCross))
        {
            joints.CrossJoint = GetImagePath(values[PropertyNames.JointCross], builtIn);
            nonNulls = true;
        }

        if (values.ContainsKey(PropertyNames.JointBottomAngle))
        {
            joints.BottomAngleJoint = GetImagePath(values[PropertyNames.JointBottomAngle], builtIn);
            nonNulls = true;
        }

        if (values.ContainsKey(PropertyNames.JointTopAngle))
        {
            joints.TopAngleJoint = GetImagePath(values[PropertyNames.JointTopAngle], builtIn);
            nonNulls = true;
        }

        if (values.ContainsKey(PropertyNames.JointSideAngle))
        {
            joints.SideAngleJoint = GetImagePath(values[PropertyNames.JointSideAngle], builtIn);
            nonNulls = true;
        }

        if (values.ContainsKey(PropertyNames.JointBottomHeavyT))
        {
            joints.BottomHeavyTJoint = GetImagePath(values[PropertyNames.JointBottomHeavyT], builtIn);
            nonNulls = true;
        }

        if (values.ContainsKey(PropertyNames.JointTopHeavyT))
        {
            joints.TopHeavyTJoint = GetImagePath(values[PropertyNames.JointTopHeavyT], builtIn);
            nonNulls = true;
        }

        if (values.ContainsKey(PropertyNames.JointColliderImagePath))
        {
            // An explicit collider image wins. Otherwise the cross joint's already-resolved path
            // is reused, which may itself be null.
            joints.VisibilityColliderImagePath = GetImagePath(values[PropertyNames.JointColliderImagePath], builtIn);
        }
        else
        {
            joints.VisibilityColliderImagePath = joints.CrossJoint;
        }

        Vector2 offset = Vector2.zero;
        if (values.ContainsKey(PropertyNames.JointColliderOffsetX))
        {
            // float.Parse uses the current culture and throws on unreadable text, so a bad offset
            // aborts the whole definition rather than falling back to a default.
            offset.x = float.Parse(values[PropertyNames.JointColliderOffsetX]);
        }

        if (values.ContainsKey(PropertyNames.JointColliderOffsetY))
        {
            // The Y offset is negated: a file value of 4 is stored as -4. The X offset keeps its
            // sign.
            offset.y = -float.Parse(values[PropertyNames.JointColliderOffsetY]);
        }

        joints.VisibilityColliderOffset = offset;

        // The collider fields set above are discarded when no joint image was given.
        if (!nonNulls)
        {
            return null;
        }

        return joints;
    }

    /// <summary>
    /// An empty string value counts as present, so any one of the seven keys existing is enough to
    /// produce a credits object.
    /// </summary>
    private PlaceableCredits GetCredits(Dictionary<string, string> values)
    {
        string artist = GetString(values, PropertyNames.Artist);
        string artistUrl = GetString(values, PropertyNames.ArtistURL);
        string creator = GetString(values, PropertyNames.Creator);
        string creatorUrl = GetString(values, PropertyNames.CreatorURL);
        string conceptCreator = GetString(values, PropertyNames.ConceptCreator);
        string conceptCreatorUrl = GetString(values, PropertyNames.ConceptCreatorURL);
        string modName = GetString(values, PropertyNames.ModName);

        if (artist != null ||
            artistUrl != null ||
            creator != null ||
            creatorUrl != null ||
            conceptCreator != null ||
            conceptCreatorUrl != null ||
            modName != null)
        {
            return new PlaceableCredits(artist, artistUrl, creator, creatorUrl, conceptCreator,
                conceptCreatorUrl, modName);
        }

        return null;
    }

    /// <summary>
    /// The per-axis keys are tried first. The uniform ImageScale is used only when both resolve to
    /// 1. For example, ImageScaleX=2 gives (2,1) and ImageScale is ignored, while ImageScaleX=1
    /// with ImageScale=3 gives (3,3).
    /// </summary>
    private Vector2 GetImageScale(Dictionary<string, string> values)
    {
        Vector2 scale = new Vector2(GetFloat(values, PropertyNames.ImageScaleX, 1),
            GetFloat(values, PropertyNames.ImageScaleY, 1));
        if (scale == Vector2.one)
        {
            scale = new Vector2(GetFloat(values, PropertyNames.ImageScale, 1),
                GetFloat(values, PropertyNames.ImageScale, 1));
        }

        return scale;
    }

    /// <summary>
    /// The default is returned only for a missing key; a present empty value is returned as is.
    /// </summary>
    private string GetString(Dictionary<string, string> values, string key, string defaultValue = null)
    {
        string retval = defaultValue;
        if (values.ContainsKey(key))
        {
            retval = values[key];
        }

        return retval;
    }

    /// <summary>
    /// A missing key gives the caller's default. Any value other than the exact, case-sensitive
    /// names below throws NotSupportedException.
    /// </summary>
    private PlacementType GetPlacementType(Dictionary<string, string> values,
        PlacementType defaultValue)
    {
        PlacementType placementType = defaultValue;
        if (values.ContainsKey(PropertyNames.PlacementType))
        {
            switch (values[PropertyNames.PlacementType])
            {
                case "Single":
                    placementType = PlacementType.Single;
                    break;
                case "Line":
                    placementType = PlacementType.Line;
                    break;
                case "Rectangle":
                    placementType = PlacementType.Rectangle;
                    break;
                default:
                    throw new NotSupportedException(
                        $"{values[PropertyNames.PlacementType]} is not a supported {nameof(PlaceableType)}. Only " +
                        $"{nameof(PlacementType.Single)}, {nameof(PlacementType.Line)} and " +
                        $"{nameof(PlacementType.Rectangle)} are allowed.");
            }
        }

        return placementType;
    }

    private bool GetBool(Dictionary<string, string> values, string key)
    {
        // Only the exact text "True" counts; "true" or "1" read as false.
        return values.ContainsKey(key) && values[key] == "True";
    }

    /// <summary>
    /// Name, ImagePath and Category are read with the indexer, so a definition lacking any of them
    /// throws KeyNotFoundException. SortingName falls back to Name. The arguments are positional
    /// and must stay in the order PlaceableTemplate.Create expects.
    /// </summary>
    private PlaceableTemplate CreatePlaceableTemplate(Dictionary<string, string> values)
    {
        bool builtIn = IsBuiltIn(values);

        return PlaceableTemplate.Create(values[PropertyNames.Name],
            GetString(values, PropertyNames.SortingName, values[PropertyNames.Name]),
            GetImagePath(values[PropertyNames.ImagePath], builtIn), values[PropertyNames.Category],
            GetColliderImagePath(values, builtIn),
            GetCredits(values),
            GetDrawingOffset(values), GetCornerOffset(values), GetColliderOffset(values),
            GetPlacementType(values, PlacementType.Single), GetSnapType(values, Model.Enums.SnapType.None),
            GetWallJoints(values),
            GetStackingInfos(values), builtIn, GetPlaceableType(values), GetAllowsMirror(values),
            GetImageScale(values), GetColliderImageScale(values),
            GetBool(values, PropertyNames.PlayModeAsset), GetBool(values, PropertyNames.BlocksSight),
            GetBool(values, PropertyNames.ForceGradualReveal),
            GetString(values, PropertyNames.TogglesTo, null),
            GetString(values, PropertyNames.LowerAlternativeName, null),
            GetString(values, PropertyNames.ColorTint, null),
            GetFloat(values, PropertyNames.Opacity, 1));
    }

    private string GetColliderImagePath(Dictionary<string, string> values, bool builtIn)
    {
        // No collider image key means null, not a fallback to the main image.
        if (!values.ContainsKey(PropertyNames.ColliderImagePath))
        {
            return null;
        }

        return GetImagePath(values[PropertyNames.ColliderImagePath], builtIn);
    }

    private bool IsBuiltIn(Dictionary<string, string> values)
    {
        // Decides how every image path in the definition is resolved; same exact "True" rule as
        // GetBool.
        return values.ContainsKey(PropertyNames.BuiltIn) && values[PropertyNames.BuiltIn] == "True";
    }

    /// <summary>
    /// As with placement types, an absent key gives the default and any unlisted or differently
    /// cased value throws.
    /// </summary>
    private Model.Enums.SnapType GetSnapType(Dictionary<string, string> values,
        SnapType defaultValue)
    {
        SnapType snapType = defaultValue;
        if (values.ContainsKey(PropertyNames.SnapType))
        {
            switch (values[PropertyNames.SnapType])
            {
                case "None":
                    snapType = Model.Enums.SnapType.None;
                    break;
                case "Center":
                    snapType = Model.Enums.SnapType.Center;
                    break;
                case "Edge":
                    snapType = Model.Enums.SnapType.Edge;
                    break;
                case "Corner":
                    snapType = Model.Enums.SnapType.Corner;
                    break;
                case "EdgeOrCorner":
                    snapType = Model.Enums.SnapType.EdgeOrCorner;
                    break;
                default:
                    throw new NotSupportedException(
                        $"{values[PropertyNames.SnapType]} is not a supported {nameof(Model.Enums.SnapType)}. Only " +
                        $"{nameof(Model.Enums.SnapType.None)}, {nameof(Model.Enums.SnapType.Center)} and " +
                        $"{nameof(Model.Enums.SnapType.Edge)} are allowed.");
            }
        }

        return snapType;
    }

    /// <summary>
    /// Retrieves Placeables from a directory. Loads each file that ends in
    /// '.xml' and produces output as though nested folders don't exist.
    /// </summary>
    /// <param name="placeableDirectoryPath">Path to the directory containing
    /// the files to load.</param>
    /// <returns>All Placeables contained within all files that end in 'xml',
    /// all nested directories are processed like all files are in the base
    /// directory.</returns>
    public List<PlaceableTemplate> LoadTemplatesFromCustomResources(string placeableDirectoryPath)
    {
        if (placeableDirectoryPath == null)
        {
            throw new ArgumentNullException(nameof(placeableDirectoryPath));
        }

        // Trailing separators are removed first so the later step does not leave a dangling slash.
        placeableDirectoryPath = placeableDirectoryPath.TrimEnd('/', '\\');
        // Drops the placeholder plus one separator, on the assumption that the path starts with
        // it. For example, "[CustomDir]/walls/" becomes "[CustomDir]/walls", then "walls". A
        // string no longer than the placeholder makes Substring throw.
        placeableDirectoryPath = placeableDirectoryPath.Substring(CustomDirPlaceholder.Length + 1);

        List<PlaceableTemplate> templates = new List<PlaceableTemplate>();

        // Each loaded TextAsset's text is parsed in memory rather than from a file path.
        foreach (TextAsset textAsset in Resources.LoadAll<TextAsset>(placeableDirectoryPath))
        {
            Dictionary<string, Dictionary<string, string>> definitions =
                _definitionReader.ReadPlaceableSettings(textAsset.text, false);
            // There is no try/catch here, so one bad definition aborts the whole load, unlike the
            // directory loader.
            foreach (Dictionary<string, string> placeableValues in definitions.Values)
            {
                templates.Add(CreatePlaceableTemplate(placeableValues));
            }
        }

        return templates;
    }

    /// <summary>
    /// An explicit AllowsMirror value wins; otherwise mirroring is allowed for every type except
    /// Text.
    /// </summary>
    private bool GetAllowsMirror(Dictionary<string, string> values)
    {
        if (values.ContainsKey(PropertyNames.AllowsMirror))
        {
            return values[PropertyNames.AllowsMirror] == "True";
        }

        return GetPlaceableType(values) != Model.Enums.PlaceableType.Text;
    }

    public List<PlaceableTemplate> LoadTemplatesFromCustomDirectory(string placeableDirectoryPath)
    {
        if (placeableDirectoryPath == null)
        {
            throw new ArgumentNullException(nameof(placeableDirectoryPath));
        }

        placeableDirectoryPath = placeableDirectoryPath.TrimEnd('/', '\\');
        // Swaps the placeholder for the absolute custom folder. On recursive calls the path is
        // already absolute, so this does nothing.
        placeableDirectoryPath = placeableDirectoryPath.Replace(CustomDirPlaceholder, _customDirectoryPath);

        List<PlaceableTemplate> templates = new List<PlaceableTemplate>();

        // There's no way to tell if an empty directory string was provided,
        // or it was a deliberate decision not to use a custom directory. So
        // we'll always try to load the custom directory, regardless.

        DebugLogger.LogInfoFormattedBlock($"About to read files in {placeableDirectoryPath}");

        // The suffix check is case-sensitive, so ".XML" files are skipped. Directory.GetFiles
        // throws if the folder does not exist, and that is not caught here.
        foreach (string filePath in Directory.GetFiles(placeableDirectoryPath).Where(file => file.EndsWith(".xml")))
        {
            // A failure inside a file is logged and only ends that file. Templates already added
            // from it stay, so if its third definition throws, the first two are kept.
            try
            {
                Dictionary<string, Dictionary<string, string>> definitions =
                    _definitionReader.LoadPlaceableSettingsFile(filePath);

                foreach (Dictionary<string, string> placeableValues in definitions.Values)
                {
                    templates.Add(CreatePlaceableTemplate(placeableValues));
                }
            }
            catch (Exception e)
            {
                DebugLogger.LogErrorFormattedBlock($"Error reading {filePath}");
                DebugLogger.LogErrorFormattedBlock(e.Message);
            }
        }

        // Recurses depth-first, so templates appear in the list after those of the parent folder.
        foreach (string subDirectory in Directory.GetDirectories(placeableDirectoryPath))
        {
            templates.AddRange(LoadTemplatesFromCustomDirectory(subDirectory));
        }

        return templates;
    }

    /// <summary>
    /// Unlike the collider offsets, no axis is negated. Missing axes stay 0, and a present but
    /// unreadable value throws.
    /// </summary>
    private Vector3 GetDrawingOffset(Dictionary<string, string> values)
    {
        Vector3 offset = default(Vector3);

        if (values.ContainsKey(PropertyNames.DrawingOffsetX))
        {
            offset.x = float.Parse(values[PropertyNames.DrawingOffsetX]);
        }

        if (values.ContainsKey(PropertyNames.DrawingOffsetY))
        {
            offset.y = float.Parse(values[PropertyNames.DrawingOffsetY]);
        }

        if (values.ContainsKey(PropertyNames.DrawingOffsetZ))
        {
            offset.z = float.Parse(values[PropertyNames.DrawingOffsetZ]);
        }

        return offset;
    }

    /// <summary>
    /// Needs both keys. The two lists are split on ';' and paired by index. Spaces are stripped
    /// from positions only, so tags keep any surrounding spaces.
    /// </summary>
    private List<StackingInfo> GetStackingInfos(Dictionary<string, string> values)
    {
        List<StackingInfo> stackingInfos = new List<StackingInfo>();

        if (values.ContainsKey(PropertyNames.StacksWithRelativeIsoPositions) && values.ContainsKey(PropertyNames.StacksWithImages))
        {
            string[] positions = values[PropertyNames.StacksWithRelativeIsoPositions].Replace(" ", "")
                .Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            string[] tags = values[PropertyNames.StacksWithImages].Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

            // Iterates over the longer list. The last tag and coordinates carry forward, so
            // positions "1,2;3,4" with tags "a" give (a,(1,2)) and (a,(3,4)).
            int count = Math.Max(positions.Length, tags.Length);

            string tag = null;
            float? x = null;
            float? y = null;

            for (int index = 0; index < count; index++)
            {
                if (positions.Length > index)
                {
                    string[] coordinates = positions[index].Split(new char[] { ',' });

                    // An entry without exactly one comma is skipped and the previous coordinates
                    // are reused. If no valid pair has appeared yet, nothing is added.
                    if (coordinates.Length == 2)
                    {
                        x = float.Parse(coordinates[0]);
                        y = float.Parse(coordinates[1]);
                    }
                }

                if (tags.Length > index)
                {
                    tag = tags[index];
                }

                if (tag != null && x.HasValue && y.HasValue)
                {
                    stackingInfos.Add(new StackingInfo(tag,
                        new Vector2(x.Value, y.Value)));
                }
            }
        }

        // An empty result becomes null, so callers see either null or a non-empty list.
        if (stackingInfos.Count == 0)
        {
            return null;
        }

        return stackingInfos;
    }

    /// <summary>
    /// Both axes keep their file sign; absent axes stay 0.
    /// </summary>
    private Vector2 GetCornerOffset(Dictionary<string, string> values)
    {
        Vector2 offset = default(Vector2);

        if (values.ContainsKey(PropertyNames.CornerOffsetX))
        {
            offset.x = float.Parse(values[PropertyNames.CornerOffsetX]);
        }

        if (values.ContainsKey(PropertyNames.CornerOffsetY))
        {
            offset.y = float.Parse(values[PropertyNames.CornerOffsetY]);
        }

        return offset;
    }

    /// <summary>
    /// Same rule as GetImageScale: the uniform ColliderImageScale is consulted only when both
    /// per-axis values resolve to 1.
    /// </summary>
    private Vector2 GetColliderImageScale(Dictionary<string, string> values)
    {
        Vector2 scale = new Vector2(GetFloat(values, PropertyNames.ColliderImageScaleX, 1),
            GetFloat(values, PropertyNames.ColliderImageScaleY, 1));
        if (scale == Vector2.one)
        {
            scale = new Vector2(GetFloat(values, PropertyNames.ColliderImageScale, 1),
                GetFloat(values, PropertyNames.ColliderImageScale, 1));
        }

        return scale;
    }

    /// <summary>
    /// A missing key returns defaultValue. A present but unparseable value returns 1 whatever the
    /// default. TryParse writes 0 to retval on failure, which the next line overwrites.
    /// </summary>
    private float GetFloat(Dictionary<string, string> values, string key, float defaultValue = 1)
    {
        float retval = defaultValue;
        if (values.ContainsKey(key) && !float.TryParse(values[key], out retval))
        {
            retval = 1;
        }

        return retval;
    }

    /// <summary>
    /// Y is negated as in the wall-joint collider offset: a value of 4 is stored as -4.
    /// </summary>
    private Vector2 GetColliderOffset(Dictionary<string, string> values)
    {
        Vector2 offset = default(Vector2);

        if (values.ContainsKey(PropertyNames.ColliderOffsetX))
        {
            offset.x = float.Parse(values[PropertyNames.ColliderOffsetX]);
        }

        if (values.ContainsKey(PropertyNames.ColliderOffsetY))
        {
            offset.y = -float.Parse(values[PropertyNames.ColliderOffsetY]);
        }

        return offset;
    }

    private string GetImagePath(string imagePath, bool builtIn)
    {
        string result;
        if (builtIn)
        {
            // Built-in paths keep their case and lose everything from the last dot, so
            // "walls/stone.png" becomes "walls/stone". A path with no dot makes Substring throw.
            result = imagePath.Substring(0, imagePath.LastIndexOf('.'));
            return result;
        }

        // Custom paths are lowercased and placed under the custom folder, so "Walls/Stone.PNG"
        // becomes "{custom}/walls/stone.png". Forward slashes match the constructor's path format.
        result = $"{_customDirectoryPath}/{imagePath.ToLowerInvariant()}";
        return result;
    }

    #endregion
}
