/*
 * Describes a kind of placeable: its image, offsets, snapping, wall joints, stacking, play-mode
 * behaviour and translated names. Create builds a template and registers it in the static
 * ExistingMasters dictionary under its lookup key, which is how a placed item finds it through
 * Placeable.Template. For walls, Create also registers one joint template under a key for each
 * joint image. A Default template, built in the static constructor and never registered, serves
 * when no key matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model.Enums;
using UnityEngine;

namespace Model.Domain
{
    public class PlaceableTemplate : Placeable
    {
        /// <summary>
        /// Asks the catalog for "p " plus the whole text. The code treats a result equal to that
        /// key as no translation and then translates word by word. For example "Tree (2)" looks up
        /// "p Tree" and, if that gives "Baum", becomes "Baum (2)". Returns null when nothing
        /// changed, so callers can tell untranslated text apart.
        /// </summary>
        private string Translate(string text)
        {
            if (text == null)
            {
                return null;
            }
            // Try a translation of the whole text first.
            var hyperText = $"p {text}";
            var trans = LanguageCatalog.Translate(hyperText);
            if (trans == hyperText)
            {
                // Otherwise translate word by word, ignoring digits and brackets.
                trans = text;

                var wordsToLookUp = string.Empty;
                foreach (var letter in text)
                {
                    // Digits and parentheses are removed before splitting, so numbered names such
                    // as "Tree (2)" still give the plain word to look up.
                    if (!Char.IsDigit(letter) && letter != '(' && letter != ')')
                    {
                        wordsToLookUp += letter.ToString();
                    }
                }

                var words = wordsToLookUp.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                foreach (var word in words)
                {
                    var wordHyperText = $"p {word}";
                    var wordTranslated = LanguageCatalog.Translate(wordHyperText);
                    // The comparison ignores case, so an answer from the catalog that differs from
                    // the key only in case counts as missing.
                    if (wordTranslated?.ToLowerInvariant() != wordHyperText.ToLowerInvariant())
                    {
                        // Replace changes every place the word occurs in the running result, not
                        // only its first occurrence.
                        trans = trans.Replace(word, wordTranslated);
                    }
                }
            }

            return trans != text ? trans : null;
        }

        /// <summary>
        /// Image used for the sight colliders; the constructor falls back to ImagePath when none is
        /// given.
        /// </summary>
        public string VisibilityColliderImagePath;

        public Vector2 VisibilityColliderImageScale;

        public string Category { get; private set; }

        public string SortingName { get; private set; }

        public string TranslatedName { get; private set; }

        /// <summary>
        ///     Name of the placeable this template switches to in play mode.
        /// </summary>
        public string TogglesInPlayModeToPlaceableName { get; private set; }

        /// <summary>
        ///     The actual lower alternative name, in case _lowerAlternativeTemplate has not been fully populated yet.
        /// </summary>
        public string NameOfLowerAlternative { get; private set; }

        /// <summary>
        /// Public cache behind LowerAlternativeTemplate; once it is set, the name lookup is
        /// skipped.
        /// </summary>
        public PlaceableTemplate _lowerAlternativeTemplate;

        /// <summary>
        ///     The template of the lower alternative, looked up by name on first use.
        /// </summary>
        public PlaceableTemplate LowerAlternativeTemplate
        {
            get
            {
                // Resolved lazily and cached once found. The match is the first key in enumeration
                // order that starts with NameOfLowerAlternative, lower-cased as the keys are. With
                // no match, null is returned and the search repeats on the next read.
                if (_lowerAlternativeTemplate == null && NameOfLowerAlternative != null)
                {
                    var matchingKey = ExistingMasters.Keys.FirstOrDefault(x => x.StartsWith(NameOfLowerAlternative.ToLowerInvariant()));
                    if (matchingKey != null)
                    {
                        _lowerAlternativeTemplate = ExistingMasters[matchingKey];
                    }
                }

                return _lowerAlternativeTemplate;
            }
        }

        /// <summary>
        ///     Represents the offset of a Placeable's visual colliders in relation to its sprite itself.
        /// </summary>
        public Vector2 VisibilityColliderOffset { get; internal set; }

        public WallJointInfo WallGroup { get; private set; }

        /// <summary>
        ///     Represents the offset to snap against in terms of a placeable's Snap From anchor point.
        /// </summary>
        public Vector2 CornerOffset { get; private set; }

        /// <summary>
        ///     Represents the position offset when the image is actually drawn.
        /// </summary>
        public Vector3 DrawingOffset { get; private set; }

        public PlacementType PlacementType { get; set; }

        public WallJointInfo WallJoints { get; private set; }

        public List<StackingInfo> StackingInfo { get; private set; }

        public PlaceableType Type { get; private set; }

        public SnapType SnapType { get; set; }

        /// <summary>
        ///     Represents a capability to put the sprite into the negative x axis for a given Placeable.
        /// </summary>
        public bool AllowsMirror { get; internal set; }

        /// <summary>
        ///     Erasers need to be shown against a dark background in list windows.
        /// </summary>
        public bool RequiresDarkBackgroundInLists => Name.Contains("Eraser");

        /// <summary>
        /// Private, so templates come only from Create and the static constructor. SortingName adds
        /// the translation when there is one: "Rock" with translation "Stein" gives "Rock Stein",
        /// and with none the trailing space is trimmed to "Rock". The collider image scale is used
        /// only when a separate collider image is given; otherwise the sprite's own scale applies.
        /// CustomScale starts at 1.
        /// </summary>
        private PlaceableTemplate(string name, string sortingName, string imagePath, string category, string visibilityColliderImagePath, PlaceableCredits credits, Vector3 drawingOffset, Vector2 cornerOffset, Vector2 visibilityColliderOffset, PlacementType placementType, SnapType snapType, WallJointInfo wallJoints, List<StackingInfo> stackingInfo, bool isBuiltIn, PlaceableType type, bool allowsMirror, Vector2 imageScale, Vector2 colliderImageScale, bool playModeAsset, bool blocksSight, bool forceGradualReveal, string togglesTo, string nameOfLowerAlternative, string colorTint, float opacity)
        {
            Name = name;
            SortingName = $"{sortingName} {Translate(sortingName)}".TrimEnd();
            TranslatedName = Translate(name);
            ImagePath = imagePath;
            Category = category;
            Credits = credits;
            DrawingOffset = drawingOffset;
            CornerOffset = cornerOffset;
            Position = new Vector3();
            PlacementType = placementType;
            SnapType = snapType;
            WallJoints = wallJoints;
            StackingInfo = stackingInfo;
            IsBuiltIn = isBuiltIn;
            Type = type;
            AllowsMirror = allowsMirror;
            ImageScale = imageScale;
            PlayModeAsset = playModeAsset;
            BlocksLineOfSight = blocksSight;
            ForceGradualReveal = forceGradualReveal;
            VisibilityColliderImagePath = visibilityColliderImagePath ?? imagePath;
            VisibilityColliderOffset = visibilityColliderOffset;
            VisibilityColliderImageScale =
                visibilityColliderImagePath != null ? colliderImageScale : imageScale;
            TogglesInPlayModeToPlaceableName = togglesTo;
            NameOfLowerAlternative = nameOfLowerAlternative;
            // This sets the template's own ColourTint, which is what Placeable.ColourTint reads
            // through Template as its fallback tint.
            ColourTint = colorTint;
            Opacity = opacity;
            CustomScale = 1f;
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Default has no image, credits, joints or stacking, snaps at its center, and is built
        /// with the constructor directly, so it is never added to ExistingMasters.
        /// </summary>
        static PlaceableTemplate()
        {
            Default = new PlaceableTemplate("Default", "Default", null, null, null, null, Vector3.zero,
                    Vector2.zero, Vector2.zero, PlacementType.Single, SnapType.Center, null, null, true, PlaceableType.Default, false,
                    Vector2.one, Vector2.one, false, false, false, null, null, null, 1f);
        }

        /// <summary>
        /// Keys are the lower-cased "name/path" strings from GetLookupKey; a later Create with the
        /// same key replaces the earlier entry.
        /// </summary>
        public static Dictionary<string, PlaceableTemplate> ExistingMasters = new Dictionary<string, PlaceableTemplate>();

        /// <summary>
        ///     Creation method for all Placeable Templates
        /// </summary>
        internal static PlaceableTemplate Create(string name, string sortingName, string imagePath, string category, string visibilityColliderImagePath, PlaceableCredits credits, Vector3 drawingOffset, Vector2 cornerOffset, Vector2 visibilityColliderOffset, PlacementType placementType, SnapType snapType, WallJointInfo wallJoints, List<StackingInfo> stackingInfo, bool isBuiltIn, PlaceableType type, bool allowsMirror, Vector2 imageScale, Vector2 colliderImageScale, bool playModeAsset, bool blocksSight, bool forceGradualReveal, string togglesTo, string nameOfLowerAlternative, string colorTint, float opacity)
        {
            var newTemplate = new PlaceableTemplate(name, sortingName, imagePath, category, visibilityColliderImagePath, credits, drawingOffset, cornerOffset, visibilityColliderOffset, placementType, snapType, wallJoints, stackingInfo, isBuiltIn, type, allowsMirror, imageScale, colliderImageScale, playModeAsset, blocksSight, forceGradualReveal, togglesTo, nameOfLowerAlternative, colorTint, opacity);
            // Registering under name plus image path needs a non-null imagePath.
            ExistingMasters[newTemplate.LookupKey] = newTemplate;

            // A wall also gets a joint variant with the same art and settings, but with a suffixed
            // name, corner snapping, the Joint type, no blocking of line of sight and no play-mode
            // toggle. Its collider image and offset come from the joint info.
            if (wallJoints != null)
            {
                var lookupName = WallJointBuilder.AppendJointSuffix(name);
                // The lower alternative's name gets the same suffix, so the variant's
                // lower-alternative lookup uses the suffixed form, like the joint keys.
                var nameInLookup = nameOfLowerAlternative != null
                    ? WallJointBuilder.AppendJointSuffix(nameOfLowerAlternative)
                    : null;
                var wallTypeTemplate = new PlaceableTemplate(lookupName, sortingName, imagePath, category,
                    wallJoints.VisibilityColliderImagePath, credits, drawingOffset,
                    cornerOffset, wallJoints.VisibilityColliderOffset, placementType, SnapType.Corner, wallJoints, stackingInfo,
                    isBuiltIn, PlaceableType.Joint, allowsMirror, imageScale, colliderImageScale, playModeAsset, false,
                    forceGradualReveal, null, nameInLookup, colorTint, opacity);

                // One shared joint template is registered under a key for each joint image that is
                // set, so every joint sprite of this wall finds the same template; null joint
                // images get no key.
                if (wallJoints.BottomAngleJoint != null)
                {
                    ExistingMasters[GetLookupKey(lookupName, wallJoints.BottomAngleJoint)] = wallTypeTemplate;
                }
                if (wallJoints.BottomHeavyTJoint != null)
                {
                    ExistingMasters[GetLookupKey(lookupName, wallJoints.BottomHeavyTJoint)] = wallTypeTemplate;
                }
                if (wallJoints.CrossJoint != null)
                {
                    ExistingMasters[GetLookupKey(lookupName, wallJoints.CrossJoint)] = wallTypeTemplate;
                }
                if (wallJoints.SideAngleJoint != null)
                {
                    ExistingMasters[GetLookupKey(lookupName, wallJoints.SideAngleJoint)] = wallTypeTemplate;
                }
                if (wallJoints.StraightJoint != null)
                {
                    ExistingMasters[GetLookupKey(lookupName, wallJoints.StraightJoint)] = wallTypeTemplate;
                }
                if (wallJoints.TopAngleJoint != null)
                {
                    ExistingMasters[GetLookupKey(lookupName, wallJoints.TopAngleJoint)] = wallTypeTemplate;
                }
                if (wallJoints.TopHeavyTJoint != null)
                {
                    ExistingMasters[GetLookupKey(lookupName, wallJoints.TopHeavyTJoint)] = wallTypeTemplate;
                }
            }
            // Only the main template is returned; the joint variant can be reached only through
            // ExistingMasters.
            return newTemplate;
        }

        /// <summary>
        /// Set in the static constructor and used by Placeable.Template whenever a key is not
        /// registered.
        /// </summary>
        public static PlaceableTemplate Default { get; internal set; }

        public bool PlayModeAsset { get; private set; }

        public bool ForceGradualReveal { get; private set; }

        /// <summary>
        /// Hides the inherited ColourTint, so code holding a PlaceableTemplate reads this stored
        /// value rather than the base fallback logic.
        /// </summary>
        public string ColourTint { get; private set; }
    }
}
