/*
 * Holds the fixed string keys for item properties: names, image and collider paths, scales and
 * offsets, placement settings, flags, credit fields and joint variants. Each getter returns a
 * literal spelled exactly like its own property name, so every call yields the same text. Editing
 * a literal changes the key for every caller, but renaming a property leaves its key unchanged.
 */
using System;

public static class PropertyNames
{
    /// <summary>
    /// Name and SortingName are separate keys, so a stored sorting value can differ from the
    /// displayed name.
    /// </summary>
    public static string Name
    {
        get
        {
            return "Name";
        }
    }
    public static string SortingName
    {
        get
        {
            return "SortingName";
        }
    }
    public static string Type
    {
        get
        {
            return "Type";
        }
    }
    /// <summary>
    /// ImageScale sits beside separate X and Y keys; this class only supplies the names and says
    /// nothing about which one applies when several are present.
    /// </summary>
    public static string ImagePath
    {
        get
        {
            return "ImagePath";
        }
    }
    public static string ImageScale
    {
        get
        {
            return "ImageScale";
        }
    }
    public static string ImageScaleX
    {
        get
        {
            return "ImageScaleX";
        }
    }
    public static string ImageScaleY
    {
        get
        {
            return "ImageScaleY";
        }
    }
    public static string Category
    {
        get
        {
            return "Category";
        }
    }
    /// <summary>
    /// The collider keys follow the same pattern as the image keys above: a path, a single scale,
    /// and X and Y scales.
    /// </summary>
    public static string ColliderImagePath
    {
        get
        {
            return "ColliderImagePath";
        }
    }
    public static string ColliderImageScale
    {
        get
        {
            return "ColliderImageScale";
        }
    }
    public static string ColliderImageScaleX
    {
        get
        {
            return "ColliderImageScaleX";
        }
    }
    public static string ColliderImageScaleY
    {
        get
        {
            return "ColliderImageScaleY";
        }
    }
    /// <summary>
    /// Drawing offset has X, Y and Z keys, while the corner and collider offsets below have only X
    /// and Y.
    /// </summary>
    public static string DrawingOffsetX
    {
        get
        {
            return "DrawingOffsetX";
        }
    }
    public static string DrawingOffsetY
    {
        get
        {
            return "DrawingOffsetY";
        }
    }
    public static string DrawingOffsetZ
    {
        get
        {
            return "DrawingOffsetZ";
        }
    }
    public static string CornerOffsetX
    {
        get
        {
            return "CornerOffsetX";
        }
    }
    public static string CornerOffsetY
    {
        get
        {
            return "CornerOffsetY";
        }
    }
    public static string ColliderOffsetX
    {
        get
        {
            return "ColliderOffsetX";
        }
    }
    public static string ColliderOffsetY
    {
        get
        {
            return "ColliderOffsetY";
        }
    }
    /// <summary>
    /// PlacementType and SnapType are distinct keys, so each can be stored and read independently.
    /// </summary>
    public static string PlacementType
    {
        get
        {
            return "PlacementType";
        }
    }
    public static string SnapType
    {
        get
        {
            return "SnapType";
        }
    }
    /// <summary>
    /// The two stacking keys differ only in suffix; a lookup by either must use the exact spelling,
    /// since they share the same prefix.
    /// </summary>
    public static string StacksWithRelativeIsoPositions
    {
        get
        {
            return "StacksWithRelativeIsoPositions";
        }
    }
    public static string StacksWithImages
    {
        get
        {
            return "StacksWithImages";
        }
    }
    /// <summary>
    /// A run of keys named like yes-or-no settings follows, from BuiltIn through
    /// ForceGradualReveal; the class stores no type or default for any of them.
    /// </summary>
    public static string BuiltIn
    {
        get
        {
            return "BuiltIn";
        }
    }
    public static string IsText
    {
        get
        {
            return "IsText";
        }
    }
    public static string AllowsMirror
    {
        get
        {
            return "AllowsMirror";
        }
    }
    public static string PlayModeAsset
    {
        get
        {
            return "PlayModeAsset";
        }
    }
    public static string BlocksSight
    {
        get
        {
            return "BlocksSight";
        }
    }
    public static string ForceGradualReveal
    {
        get
        {
            return "ForceGradualReveal";
        }
    }
    /// <summary>
    /// ColorTint and Opacity are separate keys, so opacity can be set without touching the tint
    /// entry.
    /// </summary>
    public static string ColorTint
    {
        get
        {
            return "ColorTint";
        }
    }
    public static string Opacity
    {
        get
        {
            return "Opacity";
        }
    }
    /// <summary>
    /// Credit keys come in pairs, a name key followed by its URL key, for artist, creator and
    /// concept creator.
    /// </summary>
    public static string Artist
    {
        get
        {
            return "Artist";
        }
    }
    public static string ArtistURL
    {
        get
        {
            return "ArtistURL";
        }
    }
    public static string Creator
    {
        get
        {
            return "Creator";
        }
    }
    public static string CreatorURL
    {
        get
        {
            return "CreatorURL";
        }
    }
    public static string ConceptCreator
    {
        get
        {
            return "ConceptCreator";
        }
    }
    public static string ConceptCreatorURL
    {
        get
        {
            return "ConceptCreatorURL";
        }
    }
    /// <summary>
    /// ModName stands alone among the credit keys, with no URL partner.
    /// </summary>
    public static string ModName
    {
        get
        {
            return "ModName";
        }
    }
    /// <summary>
    /// Seven joint shape keys follow, then the joint collider path with its X and Y offsets,
    /// mirroring the plain collider keys above.
    /// </summary>
    public static string JointStraight
    {
        get
        {
            return "JointStraight";
        }
    }
    public static string JointTopAngle
    {
        get
        {
            return "JointTopAngle";
        }
    }
    public static string JointBottomAngle
    {
        get
        {
            return "JointBottomAngle";
        }
    }
    public static string JointSideAngle
    {
        get
        {
            return "JointSideAngle";
        }
    }
    public static string JointCross
    {
        get
        {
            return "JointCross";
        }
    }
    public static string JointTopHeavyT
    {
        get
        {
            return "JointTopHeavyT";
        }
    }
    public static string JointBottomHeavyT
    {
        get
        {
            return "JointBottomHeavyT";
        }
    }
    public static string JointColliderImagePath
    {
        get
        {
            return "JointColliderImagePath";
        }
    }
    public static string JointColliderOffsetX
    {
        get
        {
            return "JointColliderOffsetX";
        }
    }
    public static string JointColliderOffsetY
    {
        get
        {
            return "JointColliderOffsetY";
        }
    }
    /// <summary>
    /// TogglesTo and LowerAlternativeName end the list; like every key here, each returns its own
    /// property name as a literal.
    /// </summary>
    public static string TogglesTo
    {
        get
        {
            return "TogglesTo";
        }
    }
    public static string LowerAlternativeName
    {
        get
        {
            return "LowerAlternativeName";
        }
    }
}
