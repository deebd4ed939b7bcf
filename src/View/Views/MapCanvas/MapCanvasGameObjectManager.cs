using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using View.Converters;
using Conversion = View.Converters.Conversion;
using System;
using System.Linq;
using TMPro;
using Model.Domain;
using UnityEngine.UI;
using DigitalRuby.AdvancedPolygonCollider;

namespace View.Views.MapCanvas
{
    public class MapCanvasGameObjectManager : MonoBehaviour
    {
        /// <summary>
        /// Preview objects are tracked in this pair of maps, and committed objects in the pair
        /// below. Each pair is a forward and reverse index and must be changed together.
        /// PreviewCommitted moves an entry from one pair to the other, so an object is never in
        /// both at once.
        /// </summary>
        private readonly Dictionary<Placeable, Transform> _mapPreviewsToGameObjects = new Dictionary<Placeable, Transform>();
        private readonly Dictionary<Transform, Placeable> _mapGameObjectsToPreviews = new Dictionary<Transform, Placeable>();

        private readonly Dictionary<Placeable, Transform> _mapPlaceablesToGameObjects = new Dictionary<Placeable, Transform>();
        private readonly Dictionary<Transform, Placeable> _mapGameObjectsToPlaceables = new Dictionary<Transform, Placeable>();

        /// <summary>
        /// Keyed by LookupKey. The first non-text placeable with a new key builds a hidden template
        /// object here, and every later placeable with that key is cloned from it.
        /// </summary>
        private readonly Dictionary<string, GameObject> _cloneableGameObjects = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, PlaceableTemplate> _cloneablePlaceableTemplates = new Dictionary<string, PlaceableTemplate>();

        // A mapping of Wall Decoration Placeables to the Placeables under them.
        private readonly Dictionary<Placeable, Placeable> _wallDecorationsToParents = new Dictionary<Placeable, Placeable>();
        
        //// Prefabs, set in inspector.
        public Transform SpritePlaceablePrefab;
        public Transform TextPlaceablePrefab;
        public Transform TemplatesParentTransform;
        public Transform PlaceablesParentTransform;

        public static MapCanvasGameObjectManager Instance;

        //// Events
        public static event EventHandler<ValueEventArgs<List<Placeable>>> PreviewsAddedAndGameObjectCreated;

        //// ViewModels
        private PlacementController _mapCanvasViewModel;
        private MapSettingsController _settingsViewModel;

        //// Other
        private MapCanvasVisibilityManager _visibilityManager => MapCanvasVisibilityManager.Instance;
        private const string _colliderChildName = "Visibility Collider";
        private const string _alternativeChildName = "Lower Alternative";
        private Color _lastKnownMapColour;
        /// <summary>
        /// Only one text can be pending. A second assignment before the next Update replaces the
        /// first.
        /// </summary>
        private PlaceableText _dirtyText;

        /// <summary>
        /// Image paths whose template collider has already been checked, so the shape check runs
        /// once per path rather than once per clone.
        /// </summary>
        private HashSet<string> _verifiedImages = new HashSet<string>();

        /// <summary>
        /// Instance is set only here, after the subscriptions. Every static getter below
        /// dereferences it, so calling them before Start throws.
        /// </summary>
        void Start()
        {
            _mapCanvasViewModel = ViewModelMaster.MapCanvasViewModel;
            _mapCanvasViewModel.PreviewUpdated += PreviewsAdded;
            _mapCanvasViewModel.PreviewRemoved += PreviewsRemoved;
            _mapCanvasViewModel.PreviewCleared += PreviewsCleared;
            _mapCanvasViewModel.Finalized += PreviewCommitted;
            _mapCanvasViewModel.PlaceablesRemoved += PlaceablesDeleted;

            _settingsViewModel = AppBootstrap.Session;
            _lastKnownMapColour = (Color)_settingsViewModel.MapColor;
            _settingsViewModel.MapSizeChanged += MapSettingsChanged;

            Instance = this;
        }

        void Update()
        {
            // The font size is read back a frame later so that TextMeshPro auto sizing has already
            // changed fontSize before it is copied into the model.
            if (_dirtyText != null)
            {
                UpdateTextValues(_dirtyText);
                _dirtyText = null;
            }
        }

        private void UpdateTextValues(PlaceableText dirtyText)
        {
            // The text must still be in the committed map, or the indexer throws.
            var updatedTextMesh = _mapPlaceablesToGameObjects[dirtyText].GetComponent<TextMeshPro>();
            dirtyText.FontSize = updatedTextMesh.fontSize;
        }

        #region Convenience Methods

        /// <summary>
        /// Get the corresponding GameObject for the given Placeable. If there
        /// is a lookup key mismatch between the two, the GameObject will most likely be null.
        /// </summary>
        /// <param name="placeable">The Placeable containing a lookup key of some unknown GameObject.</param>
        /// <returns>The corresponding GameObject for the given Placeable, which may be null if the Placeable
        ///         belongs to a preview or is referenced incorrectly.</returns>
        public static Transform GetPlaceableGameObject(Placeable placeable)
        {
            if (!Instance._mapPlaceablesToGameObjects.ContainsKey(placeable))
                return null;

            return Instance._mapPlaceablesToGameObjects[placeable];
        }

        public static List<Transform> GetPlaceableGameObjects()
        {
            return Instance._mapPlaceablesToGameObjects.Values.ToList();
        }

        /// <summary>
        /// Get the corresponding GameObject for the given preview Placeable. If there
        /// is a lookup key mismatch between the two, the GameObject will most likely be null.
        /// </summary>
        /// <param name="placeable">The Placeable containing a lookup key of some unknown GameObject.</param>
        /// <returns>The corresponding GameObject for the given preview Placeable, which may be null if the Placeable
        ///         does not belong to a preview or is referenced incorrectly.</returns>
        public static Transform GetPreviewGameObject(Placeable placeable)
        {
            if (!Instance._mapPreviewsToGameObjects.ContainsKey(placeable))
                return null;

            return Instance._mapPreviewsToGameObjects[placeable];
        }

        public static List<Transform> GetPreviewGameObjects()
        {
            return Instance._mapPreviewsToGameObjects.Values.ToList();
        }

        /// <summary>
        /// Get the Placeable lookup key of the given game object. If the gameObject parameter is not
        /// associated with any Placeables, the returned key value will be a default.
        /// </summary>
        /// <param name="gameObject">The Placeable to query.</param>
        /// <returns>The Placeable that corresponds to the given GameObject, or null if the given
        ///          GameObject does not belong to a Placeable (ie a Preview).</returns>
        public static Placeable GetGameObjectPlaceable(Transform gameObject)
        {
            if (!Instance._mapGameObjectsToPlaceables.ContainsKey(gameObject))
                return null;
            
            return Instance._mapGameObjectsToPlaceables[gameObject];
        }

        /// <summary>
        /// Get the Placeable that caused creation of the given GameObject. If the GameObject
        /// is not associated with any preview returns null.
        /// </summary>
        /// <param name="gameObject">The gameObject to query.</param>
        /// <returns>The Placeable that corresponds to the given GameObject, or null if
        ///         the given GameObject does not have a preview GameObject association.</returns>
        public static Placeable GetGameObjectPreview(Transform gameObject)
        {
            if (!Instance._mapGameObjectsToPreviews.ContainsKey(gameObject))
                return null;

            return Instance._mapGameObjectsToPreviews[gameObject];
        }

        /// <summary>
        /// Get the given alternative GameObject for the given gameObject.
        /// </summary>
        /// <param name="gameObject">The gameObject to query.</param>
        /// <returns>The Transform of the child lower alternative, or null if none exists.</returns>
        public static Transform GetGameObjectAlt(Transform gameObject)
        {
            return gameObject.Find(_alternativeChildName);
        }

        /// <summary>
        /// Get a list of all Placeables that are currently considered previews.
        /// </summary>
        /// <returns>A list of all preview Placeables.</returns>
        public static List<Placeable> GetPreviews()
        {
            return Instance._mapGameObjectsToPreviews.Values.ToList();
        }

        /// <summary>
        /// Get all Wall Decorations currently attached to the given Placeable.
        /// Wall Decorations are attached by their position (i.e. the closest Placeable below them.
        /// </summary>
        /// <param name="placeable">The Placeable to query for wall decorations.</param>
        /// <returns>A list of Wall Decoration Placeables underneath the given Placeable.</returns>
        public static List<Placeable> GetWallDecorations(Placeable placeable)
        {
            // This scans every decoration on each call. Passing null returns the decorations that
            // have no parent.
            return Instance._wallDecorationsToParents.Keys.Where(x => Instance._wallDecorationsToParents[x] == placeable).ToList();
        }

        /// <summary>
        /// Get the only Wall Decoration Placeable parent for the given Placeable.
        /// </summary>
        /// <param name="placeable">The Wall Decoration to query for a parent.</param>
        /// <returns>A reference to the Placeable parent.</returns>
        public static Placeable GetWallDecorationParent(Placeable placeable)
        {
            if (!Instance._wallDecorationsToParents.ContainsKey(placeable))
                return null;

            return Instance._wallDecorationsToParents[placeable];
        }

        /// <summary>
        /// Get the tinted background colour for the given placeable, based on the placeable
        /// game object, its tint, and the general map settings.
        /// </summary>
        public static Color GetTintedBackroundColour(Placeable placeable)
        {
            // The colour tint of the object itself takes precedent over its template if set.
            var asCharacter = placeable as PlaceableCharacter;
            // A character's own tint is blended halfway (weight 0.5) with the map colour.
            // Otherwise the template's hex tint is used, falling back to the map colour when it
            // gives no colour.
            var backgroundColour = asCharacter != null && asCharacter.ColourTint != null
                    ? ColorHelper.BlendTowardGrayColorWeighted((Color)AppBootstrap.Session.MapColor, asCharacter.ColourTint, 0.5f)
                    : ColorHelper.TryGetCachedHexColorOrNull(placeable.Template.ColourTint) ?? AppBootstrap.Session.MapColor.Value;

            // Alpha always comes from the template opacity, whichever colour was chosen.
            return new Color(backgroundColour.r, backgroundColour.g, backgroundColour.b, placeable.Template.Opacity);
        }

        #endregion

        #region Placeable GameObject Creation/Setup

        /// <summary>
        /// Create a new in-scene GameObject representing the data model represented by the given Placeable.
        /// </summary>
        private Transform CreatePlaceableGameObject(Placeable newPlaceable, bool createdPlaceableShouldHaveCollider = true)
        {
            Transform placeableGameObject;
            // The converted position is applied only after either branch has built the object.
            var convertedPosition = VectorAxisFlipper.FlipYZ(newPlaceable.Position);

            var asText = newPlaceable as PlaceableText;
            if (asText == null)
            {
                // Text never uses the clone cache. Each text gets a fresh prefab instance.
                if (_cloneableGameObjects.ContainsKey(newPlaceable.LookupKey))
                {
                    // Clone game objects
                    var template = _cloneableGameObjects[newPlaceable.LookupKey];
                    var templatePolyCollider = template.GetComponent<PolygonCollider2D>();

                    // If the template's polygon collider produced no shapes, its sprite and both
                    // polygon components are replaced with a box collider. Because this changes
                    // the shared template, every later clone of this key inherits it.
                    if (!_verifiedImages.Contains(newPlaceable.ImagePath))
                    {
                        // If we've loaded an image that doesn't have a collider for some reason,
                        // make sure the errors are at least obvious.
                        if (templatePolyCollider != null && templatePolyCollider.shapeCount == 0)
                        {
                            Destroy(template.GetComponent<AdvancedPolygonCollider2D>());
                            Destroy(templatePolyCollider);
                            template.GetComponent<SpriteRenderer>().sprite = FilePathToSpriteConverter.ToSprite("ImageSucks", true);
                            template.AddComponent<BoxCollider2D>();
                        }

                        _verifiedImages.Add(newPlaceable.ImagePath);
                    }

                    placeableGameObject = Instantiate(template, PlaceablesParentTransform).transform;
                    var mirrorFactor = newPlaceable.Mirror ? -1 : 1;
                    placeableGameObject.localScale = GetLocalScale(newPlaceable, newPlaceable.CustomScale, mirrorFactor);
                    placeableGameObject.name = $"Placeable: {newPlaceable.Name}";

                    //// NOTE - keep in line with the prefab image settings.
                    var spriteRenderer = placeableGameObject.GetComponent<SpriteRenderer>();
                    // Previews are blended toward the selection colour by SelectedAlpha. Committed
                    // objects start with the plain map colour, and PreviewCommitted retints them
                    // later.
                    var backgroundColour = newPlaceable.IsPreview
                        ? ColorHelper.BlendTowardGrayColorWeighted(GetTintedBackroundColour(newPlaceable), _settingsViewModel.SelectedColor, _settingsViewModel.SelectedAlpha)
                        : (Color)_settingsViewModel.MapColor;
                    spriteRenderer.color = new Color(backgroundColour.r, backgroundColour.g, backgroundColour.b, newPlaceable.Template.Opacity);

                    // Reset map visibility if we're in map mode.
                    if (_settingsViewModel.PlayerCharacterSight)
                    {
                        // Same formula as GenerateVisibilityCollider, with only the x offset
                        // mirrored. For example, with position (3,4,0), offset (1,2) mirrored to
                        // (-1,2), and stacking offset (0,0.5), the collider ends up at
                        // (2,6.5,-100).
                        var offsetX = new Vector2(mirrorFactor * newPlaceable.Template.VisibilityColliderOffset.x,
                            newPlaceable.Template.VisibilityColliderOffset.y);
                        placeableGameObject.Find(_colliderChildName).transform.position =
                            placeableGameObject.position - new Vector3(0, 0, 100) + (Vector3) offsetX +
                            (Vector3) newPlaceable.VisibilityColliderStackingOffset;
                    }
                }
                else
                {
                    placeableGameObject = Instantiate(SpritePlaceablePrefab, PlaceablesParentTransform);

                    var mirrorFactor = newPlaceable.Mirror ? -1 : 1;
                    placeableGameObject.localScale = GetLocalScale(newPlaceable, newPlaceable.CustomScale, mirrorFactor);

                    var actualSprite = Conversion.PlaceableToSprite(newPlaceable);

                    //// NOTE - keep in line with the prefab image settings.
                    var spriteRenderer = placeableGameObject.GetComponent<SpriteRenderer>();
                    spriteRenderer.sprite = actualSprite;
                    var backgroundColour = newPlaceable.IsPreview
                        ? ColorHelper.BlendTowardGrayColorWeighted(GetTintedBackroundColour(newPlaceable), _settingsViewModel.SelectedColor, _settingsViewModel.SelectedAlpha)
                        : (Color)_settingsViewModel.MapColor;
                    spriteRenderer.color = new Color(backgroundColour.r, backgroundColour.g, backgroundColour.b, newPlaceable.Template.Opacity);

                    // Sprite area as a fraction of 4,000,000 pixels, clamped to 0..1. The
                    // expression 2p - p² rises quickly and then flattens. For a 1000x1000 sprite,
                    // p = 0.25, giving 30 * (0.5 - 0.0625) = 13.125, so DistanceThreshold = 18. An
                    // empty sprite gives 5, and anything of 2000x2000 or larger gives 35.
                    var pixelSize = Mathf.Clamp(actualSprite.rect.width * actualSprite.rect.height, 0, 4000000) / 4000000;
                    var extraDistanceThreshold = 30 * ((2 * pixelSize) - Math.Pow(pixelSize, 2));

                    Transform lowerAlternative = null;
                    // The alternative is copied before the polygon collider is added, so the copy
                    // carries no AdvancedPolygonCollider2D.
                    if (_settingsViewModel.PlayerCharacterSight && _settingsViewModel.AutoGenerateLowerAlternatives)
                        lowerAlternative = GetLowerAlternative(newPlaceable, ref placeableGameObject);

                    // Only DistanceThreshold depends on sprite size. AlphaTolerance stays fixed at
                    // 25.
                    var polygonCollider = placeableGameObject.gameObject.AddComponent<AdvancedPolygonCollider2D>();
                    polygonCollider.AlphaTolerance = 25;
                    polygonCollider.DistanceThreshold = 5 + (int)extraDistanceThreshold;
                    polygonCollider.UseCache = true;
                    polygonCollider.RunOnceNextUpdate = true;

                    // This must come after the polygon collider is added, because
                    // GenerateVisibilityCollider copies this object and reconfigures the copied
                    // AdvancedPolygonCollider2D.
                    if (_settingsViewModel.PlayerCharacterSight)
                    {
                        // As a child object so their scale is based on the main collider.
                        GenerateVisibilityCollider(newPlaceable, ref placeableGameObject);

                        // The alternative is parented only after the visibility collider has been
                        // copied, so that copy does not contain the alternative. The alternative
                        // starts hidden.
                        if (lowerAlternative != null)
                        {
                            lowerAlternative.SetParent(placeableGameObject);
                            lowerAlternative.gameObject.SetActive(false);
                        }
                    }

                    // The template is copied last so it includes the collider and alternative
                    // children. It is tinted like a preview, and only later clones of it are
                    // retinted.
                    var templateClone = Instantiate(placeableGameObject.gameObject, TemplatesParentTransform);
                    
                    var templateSpriteRenderer = templateClone.GetComponent<SpriteRenderer>();
                    backgroundColour = ColorHelper.BlendTowardGrayColorWeighted(GetTintedBackroundColour(newPlaceable), _settingsViewModel.SelectedColor, _settingsViewModel.SelectedAlpha);
                    templateSpriteRenderer.color = new Color(backgroundColour.r, backgroundColour.g, backgroundColour.b, newPlaceable.Template.Opacity);

                    // The template is parked far from the map at (-10000, 10000, 0).
                    templateClone.transform.         position = new Vector3(-10000, 10000, 0);
                    templateClone.name  = $"Template: {newPlaceable.Name}";
                    // Adding a duplicate key would throw. The ContainsKey branch above always
                    // catches a repeated key first.
                    _cloneableGameObjects.Add(newPlaceable.LookupKey, templateClone);
                    _cloneablePlaceableTemplates.Add(newPlaceable.LookupKey, newPlaceable.Template);
                }

                placeableGameObject.transform.position = convertedPosition;
                // Destroy is deferred until the end of the frame, so the child still exists for
                // the rest of this call.
                if (!createdPlaceableShouldHaveCollider)
                    Destroy(placeableGameObject.Find(_colliderChildName));
            }
            else
            {
                //// Placeable is a text node

                placeableGameObject = Instantiate(TextPlaceablePrefab, PlaceablesParentTransform);

                var textComponent = placeableGameObject.GetComponent<TextMeshPro>();

                // The literal two-character sequence backslash-n, "<br/>" and "<br>" all become
                // real line breaks. The "Text" property handler repeats the same three
                // replacements.
                var sanitisedText = asText.Text.Replace("\\n", "\n");
                sanitisedText = sanitisedText.Replace("<br/>", "\n");
                sanitisedText = sanitisedText.Replace("<br>", "\n");

                textComponent.text = sanitisedText;
                textComponent.color = newPlaceable.IsPreview
                    ? ColorHelper.BlendTowardGrayColorWeighted(
                        ColorHelper.BlendTowardGrayColorWeighted(GetTintedBackroundColour(newPlaceable), _settingsViewModel.SelectedColor, _settingsViewModel.SelectedAlpha),
                        asText.Color, 1f)
                    : ColorHelper.GetCachedColorOrGray(asText.Color);
                textComponent.enableWordWrapping = asText.WrapText;
                textComponent.rectTransform.sizeDelta = new Vector2(asText.Width, asText.Height);
                textComponent.alignment = TmpFontProvider.ToAlignmentOptions(asText.TextAlignment);
                textComponent.font = TmpFontProvider.GetFontAssetFromFolderAlt(asText.Font);
                textComponent.enableAutoSizing = asText.AutoSize;
                textComponent.fontSize = asText.FontSize;
                // The mesh is rebuilt now so auto sizing and wrapping are applied before the box
                // collider is sized from the rect.
                textComponent.ForceMeshUpdate(true);

                placeableGameObject.GetComponent<BoxCollider2D>().size = textComponent.rectTransform.rect.size;
                placeableGameObject.transform.position = convertedPosition;
                placeableGameObject.transform.rotation = IsoPlacementMath.GetTextOrientationRotation(asText.Orientation);
                placeableGameObject.name = $"Placeable: Text";
            }

            return placeableGameObject;
        }

        /// <summary>
        /// Get the proper local scale for the given placeable.
        /// </summary>
        /// <param name="placeable">The placeable to query for scalre.</param>
        /// <param name="customScale">The custom scale of the given placeable.</param>
        /// <param name="mirrorFactor">1 or -1 if the placeable is mirrored.</param>
        private static Vector3 GetLocalScale(Placeable placeable, float customScale, int mirrorFactor)
        {
            // The x axis is negated when mirrored, and both axes are multiplied by customScale.
            // For example, ImageScale (2,3) with customScale 1.5 mirrored gives (-3, 4.5, 1.5).
            return customScale * new Vector3(mirrorFactor * placeable.Template.ImageScale.x, placeable.Template.ImageScale.y, 1);
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Handlers are attached only when a preview is committed, so the sender is expected to be
        /// in the committed map.
        /// </summary>
        private void PlaceablePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var ownerPlaceable = (Placeable) sender;
            var asText = sender as PlaceableText;

            var mirrorFactor = ownerPlaceable.Mirror ? -1 : 1;
            switch (e.PropertyName)
            {
                case "Position":
                    // Moving, mirroring, rescaling or rotating can change what lies under a wall
                    // decoration, so its parent is recalculated after each.
                    _mapPlaceablesToGameObjects[ownerPlaceable].transform.position = VectorAxisFlipper.FlipYZ(ownerPlaceable.Position);
                    if (asText != null)
                        CanvasManager.UpdateTextHighlight(asText, null);
                    UpdateWallDecorationParent(ownerPlaceable);
                    break;
                case "Mirror":
                    _mapPlaceablesToGameObjects[ownerPlaceable].localScale = GetLocalScale(ownerPlaceable, ownerPlaceable.CustomScale, mirrorFactor);
                    UpdateWallDecorationParent(ownerPlaceable);
                    break;
                case "CustomScale":
                    _mapPlaceablesToGameObjects[ownerPlaceable].transform.localScale = GetLocalScale(ownerPlaceable, ownerPlaceable.CustomScale, mirrorFactor);
                    UpdateWallDecorationParent(ownerPlaceable);
                    break;
                case "Text":
                    // Auto sizing is enabled only when the text is longer than one character and
                    // AutoSize is set.
                    _mapPlaceablesToGameObjects[ownerPlaceable].GetComponent<TextMeshPro>().enableAutoSizing =
                        asText.Text.Length > 1 && asText.AutoSize;
                    _mapPlaceablesToGameObjects[ownerPlaceable].GetComponent<TextMeshPro>().text =
                        asText.Text.Replace("\\n","\n").Replace("<br/>", "\n").Replace("<br>", "\n");
                    break;
                case "AutoSize":
                    _mapPlaceablesToGameObjects[ownerPlaceable].GetComponent<TextMeshPro>().enableAutoSizing = asText.AutoSize;
                    _dirtyText = asText;
                    break;
                case "WrapText":
                    _mapPlaceablesToGameObjects[ownerPlaceable].GetComponent<TextMeshPro>().enableWordWrapping = asText.WrapText;
                    // The isn't a great way to efficiently recalculate wrapping, so adjust it slightly.
                    _mapPlaceablesToGameObjects[ownerPlaceable].GetComponent<TextMeshPro>().wordWrappingRatios = 0.01f;
                    // Turning wrap on adds 1 to the width and height, and turning it off subtracts
                    // 1, so toggling on and then off leaves the size unchanged.
                    if (asText.WrapText) { asText.Width += 1; asText.Height += 1; }
                    else { asText.Width -= 1; asText.Height -= 1; }
                    break;
                case "FontSize":
                    _mapPlaceablesToGameObjects[ownerPlaceable].GetComponent<TextMeshPro>().fontSize = asText.FontSize;
                    break;
                case "Font":
                    _mapPlaceablesToGameObjects[ownerPlaceable].GetComponent<TextMeshPro>().font = TmpFontProvider.GetFontAssetFromFolderAlt(asText.Font);
                    break;
                case "Color":
                    _mapPlaceablesToGameObjects[ownerPlaceable].GetComponent<TextMeshPro>().color = ColorHelper.GetCachedColorOrGray(asText.Color);
                    break;
                case "TextAlignment":
                    if (asText == null) break;
                    _mapPlaceablesToGameObjects[ownerPlaceable].GetComponent<TextMeshPro>().alignment = TmpFontProvider.ToAlignmentOptions(asText.TextAlignment);
                    break;
                case "VisibilityColliderStackingOffset":
                    var gameObject = _mapPlaceablesToGameObjects[ownerPlaceable];
                    if (gameObject.childCount != 1) break; // This probably must be a preview.

                    // Reset map visibility if we're in map mode.
                    var offsetX = new Vector2(mirrorFactor * ownerPlaceable.Template.VisibilityColliderOffset.x,
                        ownerPlaceable.Template.VisibilityColliderOffset.y);
                    gameObject.Find(_colliderChildName).transform.position =
                        gameObject.position - new Vector3(0, 0, 100) + (Vector3) offsetX +
                        (Vector3) ownerPlaceable.VisibilityColliderStackingOffset;
                    break;
                case "Width":
                case "Height":
                    var rectTransform = (RectTransform)_mapPlaceablesToGameObjects[ownerPlaceable];
                    var newSize = new Vector2(asText.Width, asText.Height);
                    rectTransform.sizeDelta = newSize;

                    _mapPlaceablesToGameObjects[ownerPlaceable].GetComponent<BoxCollider2D>().size = newSize;
                    if (asText == null) break;
                    CanvasManager.UpdateTextHighlight(asText, (Vector3)newSize);
                    break;
                case "Orientation":
                    _mapPlaceablesToGameObjects[ownerPlaceable].rotation = IsoPlacementMath.GetTextOrientationRotation(asText.Orientation);
                    if (asText != null)
                        CanvasManager.UpdateTextHighlight(asText, null);
                    UpdateWallDecorationParent(ownerPlaceable);
                    break;
            }

            // Any change to a text queues its font size readback for the next Update and forces an
            // immediate mesh rebuild.
            if (asText != null)
            {
                _dirtyText = asText;
                _mapPlaceablesToGameObjects[ownerPlaceable].GetComponent<TextMeshPro>().ForceMeshUpdate(true);
            }
        }

        private void PreviewsAdded(object sender, ValueEventArgs<List<Placeable>> e)
        {
            foreach (var placeable in e.Value)
            {
                // Previews are created with the default that keeps the visibility collider child.
                var newGameObject = CreatePlaceableGameObject(placeable);
                _mapPreviewsToGameObjects[placeable] = newGameObject;
                _mapGameObjectsToPreviews[newGameObject] = placeable;
            }

            // Subscribers receive the same list once every preview in it has an object.
            PreviewsAddedAndGameObjectCreated?.Invoke(this, e);
        }

        /// <summary>
        /// Remove the given placeables as previews from the canvas.
        /// </summary>
        /// <param name="placeablesToRemove">The placeables to remove as previews.</param>
        private void RemovePreviews(IEnumerable<Placeable> placeablesToRemove)
        {
            foreach (var placeable in placeablesToRemove)
            {
                // Placeables that are not current previews are skipped.
                if (_mapPreviewsToGameObjects.ContainsKey(placeable))
                {
                    var gameObject = _mapPreviewsToGameObjects[placeable];
                    _mapPreviewsToGameObjects.Remove(placeable);
                    _mapGameObjectsToPreviews.Remove(gameObject);
                    Destroy(gameObject.gameObject);
                }
            }
        }

        private void PreviewsRemoved(object sender, ValueEventArgs<List<Placeable>> e)
        {
            RemovePreviews(e.Value);
        }

        /// <summary>
        /// Called when the entire preview set of the MapCanvasViewModel is cleared.
        /// </summary>
        /// <param name="sender">The MapCanvasViewModel.</param>
        /// <param name="e">Remove event arguments.</param>
        private void PreviewsCleared(object sender, EventArgs e)
        {
            // A copied key list is passed because RemovePreviews deletes from this dictionary
            // while iterating.
            RemovePreviews(_mapPreviewsToGameObjects.Keys.ToList());
        }

        /// <summary>
        /// Called when the current previews of the MapCanvasViewModel are committed as real placeables.
        /// </summary>
        /// <param name="sender">The MapCanvasViewModel.</param>
        /// <param name="e">Empty event args.</param>
        private void PreviewCommitted(object sender, EventArgs e)
        {
            // We're not really removing these previews from the scene, we're just converting them into
            // 'real' objects.
            foreach (var placeable in _mapPreviewsToGameObjects.Keys.ToList())
            {
                var gameObject = _mapPreviewsToGameObjects[placeable];
                _mapPreviewsToGameObjects.Remove(placeable);
                _mapGameObjectsToPreviews.Remove(gameObject);

                _mapPlaceablesToGameObjects[placeable] = gameObject;
                _mapGameObjectsToPlaceables[gameObject] = placeable;

                // Subscribed once per commit. PlaceablesDeleted removes the handler.
                placeable.PropertyChanged += PlaceablePropertyChanged;

                // Make sure placeable colours are better configured. This doesn't happen automatically
                //   because they only have one parent, and not a TemplatesParentTransform.
                var spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                    spriteRenderer.color = GetTintedBackroundColour(placeable);
                var textMesh = gameObject.GetComponent<TextMeshPro>();
                if (textMesh != null)
                {
                    textMesh.color = ColorHelper.GetCachedColorOrGray(((PlaceableText) placeable).Color);
                    _dirtyText = (PlaceableText) placeable;
                }
                // This must run after the placeable is in the committed map; otherwise
                // UpdateWallDecorationParent drops the entry without finding a parent.
                UpdateWallDecorationParent(placeable);
            }
        }

        /// <summary>
        /// Attempts to update the current potential parent of the given Placeable.
        /// </summary>
        /// <param name="placeable">The Placeable to query for a new parent.</param>
        private void UpdateWallDecorationParent(Placeable placeable)
        {
            // Wall decoration settings is stored in settings not the template, so that
            // they can be applied to anything.
            if (_settingsViewModel.PlayerCharacterSight && placeable != null && CanvasManager.PlaceableShouldRevealWithPlaceableBelow(placeable))
            {
                // Remove it as a parent if it exists.
                if (_wallDecorationsToParents.ContainsKey(placeable))
                    _wallDecorationsToParents.Remove(placeable);

                // Regardless, re-calculate placeables to be looked-like.
                if (_mapPlaceablesToGameObjects.ContainsKey(placeable))
                {
                    // The chosen parent is the first colliding placeable that is not itself a
                    // decoration, is not this placeable, and sits lower in z. When nothing
                    // qualifies, null is stored as the parent.
                    var potentialParent = CanvasManager
                                         .GetCollidingPlaceables(_mapPlaceablesToGameObjects[placeable], false)
                                         .FirstOrDefault(x => !CanvasManager.PlaceableShouldRevealWithPlaceableBelow(x) && x != placeable && x.Position.z < placeable.Position.z);
                    _wallDecorationsToParents[placeable] = potentialParent;
                }
            }
        }

        private void PlaceablesDeleted(object sender, ValueEventArgs<List<Placeable>> e)
        {
            foreach (var placeable in e.Value)
            {
                // Placeables that are not committed, such as previews, are ignored here.
                if (_mapPlaceablesToGameObjects.ContainsKey(placeable))
                {
                    var gameObject = _mapPlaceablesToGameObjects[placeable];
                    _mapPlaceablesToGameObjects.Remove(placeable);
                    _mapGameObjectsToPlaceables.Remove(gameObject);
                    Destroy(gameObject.gameObject);

                    placeable.PropertyChanged -= PlaceablePropertyChanged;
                }
            }
        }

        private void MapSettingsChanged(object sender, EventArgs e)
        {
            UpdatePlaceableColors();
        }

        private void UpdatePlaceableColors()
        {
            // Only update placeable colors if they're going to change.
            if (_lastKnownMapColour != (Color)_settingsViewModel.MapColor)
            {
                _lastKnownMapColour = (Color)_settingsViewModel.MapColor;
                foreach (var placeableGameObject in _mapPlaceablesToGameObjects.Values)
                {
                    // Everything but the container itself must have a sprite renderer.
                    var spriteRenderer = placeableGameObject.GetComponent<SpriteRenderer>();
                    if (spriteRenderer != null)
                    {
                        // The current alpha is kept rather than reapplying the template opacity.
                        // Text objects have no SpriteRenderer and are skipped.
                        var currentAlpha = spriteRenderer.color.a;
                        var newBackground = GetTintedBackroundColour(_mapGameObjectsToPlaceables[placeableGameObject]);
                        spriteRenderer.color = new Color(newBackground.r, newBackground.g, newBackground.b, currentAlpha);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Generatevisibility collider will generate a new visibility collider for the given placeable
        ///     based around its current visibility settings for the result Transform.
        /// </summary>
        /// <param name="newPlaceable">The placeable to next generate a visibility collider for.</param>
        /// <param name="result">The outer container transform whose visibility will be updated.</param>
        private void GenerateVisibilityCollider(Placeable newPlaceable, ref Transform result)
        {
            // The copy includes the caller's AdvancedPolygonCollider2D, which is reconfigured here
            // for the collider image.
            var newGameObject = Instantiate(result);
            var spriteRenderer = newGameObject.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = FilePathToSpriteConverter.ToSprite(newPlaceable.Template.VisibilityColliderImagePath, newPlaceable.Template.IsBuiltIn);

                var polygonCollider = newGameObject.GetComponent<AdvancedPolygonCollider2D>();
                
                polygonCollider.UseCache = false;
                // A separate collider image gets finer thresholds and a translucent white tint.
                // When the collider reuses the main image, it is tinted translucent magenta
                // instead.
                if (newPlaceable.Template.VisibilityColliderImagePath != newPlaceable.Template.ImagePath)
                {
                    polygonCollider.DistanceThreshold = 2;
                    polygonCollider.AlphaTolerance = 10;
                    spriteRenderer.color = new Color(1, 1, 1, 0.5f);
                }
                else
                {
                    spriteRenderer.color = new Color(1, 0, 1, 0.5f);
                }

                polygonCollider.RunOnceNextUpdate = true;

                // Move the visibility collider a smidge to the back.
                var mirrorFactor = newPlaceable.Mirror ? -1 : 1;
                var offsetX = new Vector2(mirrorFactor * newPlaceable.Template.VisibilityColliderOffset.x,
                    newPlaceable.Template.VisibilityColliderOffset.y);
                newGameObject.position = result.position - new Vector3(0, 0, 100) + (Vector3) offsetX + (Vector3)newPlaceable.VisibilityColliderStackingOffset;
                newGameObject.name = _colliderChildName;

                // Finalize the settings.
                newGameObject.SetParent(result);
                newGameObject.gameObject.layer = 9; // Map Visibility Polygons BG Layer.
            }
        }

        private Transform GetLowerAlternative(Placeable newPlaceable, ref Transform parent)
        {
            Transform newGameObject = null;
            var lowerAlternativeTemplate = newPlaceable.Template.LowerAlternativeTemplate;
            // Returns null when the template has no lower alternative.
            if (lowerAlternativeTemplate != null)
            {
                //// This placeable has visible alternatives.
                newGameObject = Instantiate(parent);
                var spriteRenderer = newGameObject.GetComponent<SpriteRenderer>();
                if (spriteRenderer != null)
                {
                    spriteRenderer.sprite = FilePathToSpriteConverter.ToSprite(lowerAlternativeTemplate.ImagePath, lowerAlternativeTemplate.IsBuiltIn);
                    spriteRenderer.color = (Color)_settingsViewModel.MapColor;
                    
                    var mirrorFactor = newPlaceable.Mirror ? -1 : 1;
                    var parentOffset = new Vector2(mirrorFactor * newPlaceable.Template.DrawingOffset.x, -newPlaceable.Template.DrawingOffset.y);
                    var offset = new Vector2(mirrorFactor * lowerAlternativeTemplate.DrawingOffset.x, -lowerAlternativeTemplate.DrawingOffset.y);
                    // Drawing offsets have y negated and x mirrored. The parent's offset is
                    // subtracted and the alternative's added, with a 0.01 step in z. For example,
                    // a parent offset of (2,3) and an alternative offset of (1,1), unmirrored,
                    // move the copy by (-1, 2, 0.01).
                    newGameObject.position = parent.position + new Vector3(0, 0, 0.01f) + (Vector3)offset - (Vector3)parentOffset;
                    newGameObject.name = _alternativeChildName;
                }
            }

            return newGameObject;
        }
    }
}
