/*
 * Runs fog of war and play-mode hiding for the map canvas. When the session locks, it hides
 * placeables, and each LateUpdate every character with a positive sight radius reveals what its
 * rays reach. HandleFogOfWar spawns a checkered grid of sight-blocker sprites around a character
 * that moved. HandleSight then raycasts in all directions, destroys the blockers it crosses and
 * passes the placeables it hits to RevealPlaceables. Hiding and revealing only queue transforms in
 * fade-in and fade-out sets, which Update steps frame by frame, while objects beyond a character
 * can swap to their lower alternative, with linked neighbours following through KeepToggled.
 */
using Model.Domain;
using Model.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace View.Views.MapCanvas
{
    /// <summary>
    /// Holds all visibility state in instance sets. Other code reaches it through Instance, so only
    /// one active component is expected.
    /// </summary>
    public class MapCanvasVisibilityManager: MonoBehaviour
    {
        /// <summary>
        /// Assigned in Start, so it stays null for code that runs before this component's Start.
        /// </summary>
        public static MapCanvasVisibilityManager Instance { get; internal set; }
        /// <summary>
        /// Used by HandleSight's rays, which must see both placeable colliders and fog blockers.
        /// </summary>
        private LayerMask _collidersAndBlockersMask;
        /// <summary>
        /// Used by RevealPlaceables' polygon casts, which look for canvas objects and fog blockers
        /// overlapping a newly revealed object.
        /// </summary>
        private LayerMask _mapCanvasAndBlockersMask;

        private HashSet<Transform> _placeablesShowingAlt = new HashSet<Transform>();     // show high detail
        private HashSet<Transform> _placeablesToKeepInAlt = new HashSet<Transform>();    // needs detail that would be blocked by something
        private HashSet<Transform> _placeablesToFadeFromAlt = new HashSet<Transform>();  // off line of site


        private HashSet<Transform> _objectsToFadeOut = new HashSet<Transform>();         // visible -> hidden
        private HashSet<Transform> _objectsToFadeIn = new HashSet<Transform>();          // hidden -> visible

        private HashSet<Placeable> _hiddenPlaceables = new HashSet<Placeable>();          // hidden, not line of sight
        private HashSet<Placeable> _lineOfSightPlaceables = new HashSet<Placeable>();    
        private HashSet<Placeable> _revealedPlaceables = new HashSet<Placeable>();        // not hidden, may or may have been line of sight

        /// <summary>
        /// Grid positions that already hold a blocker, so repeated calls to GenerateSightBlockers
        /// never stack a second sprite on the same point. It is cleared only when the session
        /// unlocks.
        /// </summary>
        private HashSet<Vector2> _createdSightBlockers = new HashSet<Vector2>();

        /// <summary>
        /// Set by HandleTrigger, so the frame after a trigger recomputes sight a second time, as
        /// well as the frame right after it.
        /// </summary>
        private bool _forceSightAgainNextFrame = false;

        /// <summary>
        /// Snapped, unflipped grid positions of each seeing character from its last sight pass. A
        /// missing or different entry means the character moved and needs new blockers and rays.
        /// </summary>
        private Dictionary<PlaceableCharacter, Vector2> _lastKnownCharacterPositions = new Dictionary<PlaceableCharacter, Vector2>();

        /// <summary>
        /// Distance in world units that a ray keeps collecting hits past the first line-of-sight
        /// blocker, so the near face of a wall is still revealed.
        /// </summary>
        private const float _howFarYouCanSeeThroughWalls = .25f;
        /// <summary>
        /// Replacement placeables created by built-in trigger toggles. They are deleted when the
        /// session unlocks.
        /// </summary>
        private List<Placeable> _temporaryPlaceables = new List<Placeable>();

        /// <summary>
        /// True only while the session is locked. It gates LateUpdate's fog pass.
        /// </summary>
        private bool _handleFogOfWar;
        /// <summary>
        /// Guards against HandleFogOfWar re-entering itself while a pass is still running.
        /// </summary>
        private bool _processing;
        public Transform SightBlockerPrefab;
        public Transform SightBlockerPrefabWhite;
        public Transform SightBlockerParent;
        public IEnumerable<Placeable> HiddenPlaceables => _hiddenPlaceables;
        /// <summary>
        /// Maps an object to neighbours found under its polygon on reveal. When the object is kept
        /// in its alternative, KeepToggled swaps these neighbours too.
        /// </summary>
        private Dictionary<Transform, HashSet<Transform>> _placeablesToPlaceablesThatShouldFadeToAltWithIt = new Dictionary<Transform, HashSet<Transform>>();

        /// <summary>
        /// Counts the polygon casts RevealPlaceables makes during one HandleSight pass. It is reset
        /// just before that pass reveals.
        /// </summary>
        private int _revealColliderCasts;

        /// <summary>
        /// Subscribes to the session lock so that entering and leaving play mode drive all hiding
        /// and teardown.
        /// </summary>
        public void Start()
        {
            _collidersAndBlockersMask = LayerMask.GetMask("VisibilityColliders", "VisibilityBlockers");
            _mapCanvasAndBlockersMask = LayerMask.GetMask("MapCanvas", "VisibilityBlockers");
            AppBootstrap.Session.IsLocked.ValueSet += PlayModeActive_ValueSet;
            Instance = this;
        }

        /// <summary>
        /// Fades run every frame whether or not fog of war is active, so hiding from triggers or
        /// unlocking still animates.
        /// </summary>
        private void Update()
        {
            HandleFadeAnimations();
        }

        /// <summary>
        /// LateUpdate runs after every Update of the frame, so sight uses character positions
        /// already moved in this frame.
        /// </summary>
        private void LateUpdate()
        {
            if (AppBootstrap.Session.PlayerCharacterSight && _handleFogOfWar && !_processing)
            {
                _processing = true;
                HandleFogOfWar();
                _processing = false;
            }
        }

        /// <summary>
        /// Handles both directions of the lock. Locking prepares hidden state and starts fog;
        /// unlocking destroys every blocker and temporary placeable and reveals the whole map.
        /// </summary>
        private void PlayModeActive_ValueSet(object sender, EventArgs e)
        {
            if (AppBootstrap.Session.IsLocked)
            {
                // Groups marked HideOnPlay are hidden with the trigger flag, so they count as
                // manually hidden and sight alone won't show them.
                HidePlaceables(PlaceableGroupExpander.GroupElementIdsToPlaceables(PlaceableGroup.GetAll().Where(g => g.HideOnPlay)), true);
                if (AppBootstrap.Session.PlayerCharacterSight) // show temporary hide in design mode if has sight
                {
                    if (ViewModelMaster.MapCanvasViewModel.CharactersOnMap().Any(x => x.SightRadius > 0))
                    {
                        // Hides everything else without the manual flag, so a character's sight
                        // can reveal it again.
                        HidePlaceables(ViewModelMaster.MapCanvasViewModel.PlaceablesOnMap().Where(x => !x.ManuallyHidden), false);
                    }
                }
                // Clearing the known positions makes every character count as moved on the first
                // fog pass.
                _lastKnownCharacterPositions.Clear();
                _revealedPlaceables.Clear();
                _lineOfSightPlaceables.Clear();
                _handleFogOfWar = true;
            }
            else
            {
                _handleFogOfWar = false;
                // Forgetting blocker positions lets the next play session create a fresh grid
                // after the sprites below are destroyed.
                _createdSightBlockers.Clear();
                _revealedPlaceables.Clear();
                _placeablesToPlaceablesThatShouldFadeToAltWithIt.Clear();
                ViewModelMaster.MapCanvasViewModel.DeletePlaceables(_temporaryPlaceables, true);
                // Loops backwards over the children so that indices stay valid while objects are
                // being destroyed.
                for (var i = SightBlockerParent.childCount - 1; i >= 0; i--)
                {
                    Destroy(SightBlockerParent.GetChild(i).gameObject);
                }

                UnhideAll();
            }
        }

        /// <summary>
        /// The alternative sets are cleared before revealing because RevealPlaceables won't queue a
        /// fade-in for, or cancel a fade-out on, an object still in _placeablesShowingAlt.
        /// </summary>
        internal void UnhideAll()
        {
            _objectsToFadeOut.Clear();
            _placeablesToFadeFromAlt.Clear();
            _placeablesShowingAlt.Clear();
            // Passing no beholder reveals in show-all mode, which also clears ManuallyHidden on
            // every placeable.
            RevealPlaceables(ViewModelMaster.MapCanvasViewModel.PlaceablesOnMap());
        }

        /// <summary>
        /// Three passes over the seeing characters. The first builds blockers for movers, the
        /// second records positions and casts sight, and the third, if needed, picks which
        /// alternatives stay shown. Positions must not be stored in the first pass, or the second
        /// pass would see no movement.
        /// </summary>
        private void HandleFogOfWar()
        {
            Dictionary<PlaceableCharacter, Vector2> newCharacterPositions = new Dictionary<PlaceableCharacter, Vector2>();
            IEnumerable<PlaceableCharacter> characters = ViewModelMaster.MapCanvasViewModel.CharactersOnMap().Where(x => x.SightRadius > 0);
            foreach (PlaceableCharacter character in characters)
            {
                Vector3 characterPosition = PlacementOffsetMath.GetPlaceableWorldPosition(character);
                // Snapping to the grid means small moves within one tile don't count as movement
                // and don't trigger new rays.
                Vector2 positionToLookFrom = IsoPlacementMath.SnapToGrid(characterPosition.x, characterPosition.y, PlaceableTemplate.Default, null, true);
                if (!_lastKnownCharacterPositions.ContainsKey(character) || _lastKnownCharacterPositions[character] != positionToLookFrom)
                {
                    // Blockers are spawned before any HandleSight in this frame, so the rays can
                    // clear the new sprites at once.
                    GenerateSightBlockers((Vector2)VectorAxisFlipper.FlipYZ(positionToLookFrom), character.SightRadius);
                }
                newCharacterPositions[character] = positionToLookFrom;
            }

            bool someCharacterMoved = false;
            foreach (PlaceableCharacter character in characters)
            {
                Vector2 positionToLookFrom = newCharacterPositions[character];
                bool characterMoved = !_lastKnownCharacterPositions.ContainsKey(character) || _lastKnownCharacterPositions[character] != positionToLookFrom;
                // Must be stored before HandleSight, since RevealPlaceables reads this entry for
                // the beholder and the lookup would fail without it.
                _lastKnownCharacterPositions[character] = positionToLookFrom;
                if (characterMoved)
                {
                    someCharacterMoved = true;
                    HandleSight(character, (Vector2)VectorAxisFlipper.FlipYZ(positionToLookFrom));
                }
            }

            // Alternatives are re-chosen only after some movement. Every shown alternative loses
            // its keep mark, and only those still beyond some character within range are kept.
            if (AppBootstrap.Session.AutoToggleLowerAlternatives && someCharacterMoved)
            {
                _placeablesToKeepInAlt.Clear();
                foreach (PlaceableCharacter character in characters)
                {
                    Vector2 positionToLookFrom = newCharacterPositions[character];
                    Vector2 characterMapPosition = IsoPlacementMath.ToIsometric(positionToLookFrom.x, positionToLookFrom.y);
                    // Iterates over a snapshot because KeepToggled adds to _placeablesShowingAlt
                    // while this loop runs.
                    foreach (Transform objectShowingAlt in _placeablesShowingAlt.ToList())
                    {
                        Placeable placeable = MapCanvasGameObjectManager.GetGameObjectPlaceable(objectShowingAlt);
                        Vector2 offsetPositionInWorld = (Vector2)PlacementOffsetMath.GetPlaceableWorldPosition(placeable) - placeable.VisibilityColliderStackingOffset;
                        Vector2 objectPositionInWorld = IsoPlacementMath.ToIsometric(offsetPositionInWorld.x, offsetPositionInWorld.y);
                        // Keeps an object when it is within (SightRadius + 1) stack steps of the
                        // character and lies past it on y, or on x for a mirrored placeable. For
                        // example, with SightRadius 4 the limit is 5 × StackStep.
                        if (!_placeablesToKeepInAlt.Contains(objectShowingAlt) && !placeable.ManuallyHidden &&
                            (characterMapPosition - objectPositionInWorld).magnitude < (character.SightRadius + 1) * IsoPlacementMath.StackStep &&
                            (placeable.Mirror && objectPositionInWorld.x > characterMapPosition.x || !placeable.Mirror && objectPositionInWorld.y > characterMapPosition.y))
                        {
                            KeepToggled(objectShowingAlt, originalCall: true);
                        }
                    }
                }

                // Anything showing its alternative but not kept by any character fades back to its
                // normal form.
                foreach (Transform objectToKeepFromAlt in _placeablesShowingAlt.Except(_placeablesToKeepInAlt).ToList())
                {
                    ToggleFromAlt(objectToKeepFromAlt);
                }
            }

            // The positions are cleared after this pass, so the next frame treats every character
            // as moved again.
            if (_forceSightAgainNextFrame)
            {
                _lastKnownCharacterPositions.Clear();
                _forceSightAgainNextFrame = false;
            }
        }

        /// <summary>
        /// Swaps an object to its alternative, marks it as kept, and spreads the swap to its linked
        /// neighbours. On the original call every revealed, not manually hidden neighbour follows
        /// and recurses once with originalCall false. In that second level only neighbours that
        /// reveal with the placeable below qualify, and they are marked kept without further
        /// recursion, so the spread stops after two levels.
        /// </summary>
        private void KeepToggled(Transform transform, bool originalCall)
        {
            // The keep set doubles as a visited set, so an object is swapped at most once per
            // pass.
            if (!_placeablesToKeepInAlt.Contains(transform))
            {
                ToggleToAlt(transform);
                _placeablesToKeepInAlt.Add(transform);
            }
            if (_placeablesToPlaceablesThatShouldFadeToAltWithIt.ContainsKey(transform))
            {
                foreach (Transform objectShouldFadeToo in _placeablesToPlaceablesThatShouldFadeToAltWithIt[transform])
                {
                    Placeable placeableForFadingTraversal = MapCanvasGameObjectManager.GetGameObjectPlaceable(objectShouldFadeToo);
                    if (placeableForFadingTraversal != null &&
                        (originalCall || CanvasManager.PlaceableShouldRevealWithPlaceableBelow(placeableForFadingTraversal)) &&
                        _revealedPlaceables.Contains(placeableForFadingTraversal) &&
                        !placeableForFadingTraversal.ManuallyHidden)
                    {
                        if (!_placeablesShowingAlt.Contains(objectShouldFadeToo))
                        {
                            ToggleToAlt(objectShouldFadeToo);
                        }
                        if(originalCall)
                        {
                            KeepToggled(objectShouldFadeToo, false);
                        }
                        else
                        {
                            _placeablesToKeepInAlt.Add(objectShouldFadeToo);
                        }

                    }

                }
            }
        }

        /// <summary>
        /// Sight radius also sets ray density. count = Mathf.Round(SightRadius / 16 + 0.5), which
        /// rounds halves to even: radius 8 gives 1.0 and count 1, radius 16 gives 1.5 and count 2,
        /// radius 40 gives 3.0 and count 3.
        /// </summary>
        private void HandleSight(PlaceableCharacter character, Vector2 beholderWorldPosition)
        {
            // cast rays all around and collect the placeables whose colliders are hit before a blocker
            _lineOfSightPlaceables.Clear();
            float count = Mathf.Round(character.SightRadius / 16f + .5f);
            float i = 0;
            while (i < 360)
            {
                Vector3? blocker = null;
                // RaycastAll returns hits ordered by distance, which the blocker cut-off below
                // depends on.
                RaycastHit2D[] hits = Physics2D.RaycastAll(beholderWorldPosition, AngleMath.DegreesToDirection(i), 200 * character.SightRadius, _collidersAndBlockersMask);
                for (int j = 0; j < hits.Count(); j++)
                {
                    // After the first blocking placeable, hits are still read until one lies more
                    // than _howFarYouCanSeeThroughWalls beyond it, and then the ray stops.
                    if (blocker != null && (hits[j].point - (Vector2)blocker.Value).magnitude > _howFarYouCanSeeThroughWalls)
                    {
                        break;
                    }
                    // Dividing the vertical offset by TileAspect stretches the squashed isometric
                    // y back before the range test, so reach is judged alike in every direction.
                    Vector2 positionFromBeholder = new Vector2(hits[j].point.x - beholderWorldPosition.x, (hits[j].point.y - beholderWorldPosition.y) / IsoPlacementMath.TileAspect);
                    if (positionFromBeholder.magnitude < 196 * character.SightRadius)
                    {
                        if (hits[j].transform.gameObject.layer == 9) // found a visibility collider
                        {
                            Placeable hitPlaceable = MapCanvasGameObjectManager.GetGameObjectPlaceable(hits[j].transform.parent);
                            if (hitPlaceable != null && !hitPlaceable.ManuallyHidden)
                            {
                                if (!_lineOfSightPlaceables.Contains(hitPlaceable))
                                {
                                    // A placeable that reveals with the one below and sits on a
                                    // wall parent is left out here. RevealPlaceables reaches it
                                    // through its parent's wall decorations instead.
                                    if (!CanvasManager.PlaceableShouldRevealWithPlaceableBelow(hitPlaceable) || MapCanvasGameObjectManager.GetWallDecorationParent(hitPlaceable) == null)
                                    {
                                        _lineOfSightPlaceables.Add(hitPlaceable);
                                    }
                                }
                                // Only the first blocking hit sets the cut-off point; later ones
                                // are still collected while within range.
                                if (hitPlaceable.BlocksLineOfSight && blocker == null)
                                {
                                    blocker = hits[j].point;
                                }
                            }
                        }
                        else if (hits[j].transform.gameObject.layer == 10) // found visibility blocker
                        {
                            // Destroying fog sprites along the ray is what clears the fog
                            // permanently for this session.
                            Destroy(hits[j].transform.gameObject);
                        }
                    }
                }
                // The angle step shrinks close to 31, 151, 211 and 331 degrees and grows away from
                // them. With count 1 it is 0.025 degrees inside the narrowest band, 0.1, 0.2 and
                // 0.5 in the wider ones, and 1 degree elsewhere. Outside the bands, count 3 gives
                // 1 / round(√3) = 0.5 degrees.
                if (i > 30 && i < 32 || i > 150 && i < 152 || i > 210 && i < 212 || i > 330 && i < 332)
                {
                    i += .025f / count;
                }
                else if (i > 29 && i < 31 || i > 149 && i < 153 || i > 209 && i < 213 || i > 329 && i < 333)
                {
                    i += .1f / count;
                }
                else if (i > 26 && i < 36 || i > 146 && i < 156 || i > 206 && i < 216 || i > 326 && i < 336)
                {
                    i += .2f / count;
                }
                else if (i > 21 && i < 41 || i > 141 && i < 161 || i > 201 && i < 221 || i > 321 && i < 341)
                {
                    i += .50f / count;
                }
                else
                {
                    i += 1f / Mathf.Round(Mathf.Sqrt(count));
                }
            }
            // Sight is re-revealed as a whole set per character; placeables that fall out of sight
            // aren't hidden here, so revealed areas stay revealed.
            _revealColliderCasts = 0;
            RevealPlaceables(_lineOfSightPlaceables, character);
        }

        /// <summary>
        /// Covers a square around the character of side (SightRadius + 10) × 2 tile pairs with two
        /// offset lattices. For radius 5 the side is 30. The first lattice is 32 × 32 points spaced
        /// two tiles apart; the second, shifted one tile diagonally, is 33 × 33, and together they
        /// fill every other tile in a checker pattern.
        /// </summary>
        private void GenerateSightBlockers(Vector2 positionToLookFrom, int characterSightRangeInTiles)
        {
            int squareLength = (characterSightRangeInTiles + 10) * 2;
            Vector2 startingPoint = positionToLookFrom - new Vector2(IsoPlacementMath.TileWidth, -IsoPlacementMath.TileHeight) * (squareLength + 1);
            GenerateSightBlockerCheckers(squareLength, startingPoint, 1);
            startingPoint = startingPoint - new Vector2(IsoPlacementMath.TileWidth, -IsoPlacementMath.TileHeight);
            GenerateSightBlockerCheckers(squareLength, startingPoint, 2);
        }

        /// <summary>
        /// squareLength receives the square side from GenerateSightBlockers, not the
        /// sight radius.
        /// </summary>
        private void GenerateSightBlockerCheckers(int squareLength, Vector2 startingPoint, int additionalSquares)
        {
            // The loops are inclusive at both ends, so each axis has squareLength +
            // additionalSquares + 1 points.
            for (int i = 0; i <= squareLength + additionalSquares; i++)
            {
                for (int j = 0; j <= squareLength + additionalSquares; j++)
                {
                    Vector2 newPoint = startingPoint + new Vector2(i * IsoPlacementMath.TileWidth * 2, -j * IsoPlacementMath.TileHeight * 2);
                    // Skips points already filled and points more than two tiles outside the map.
                    // Map y runs downward from zero, hence the negated bound.
                    if (!_createdSightBlockers.Contains(newPoint) &&
                        newPoint.x > -2 * IsoPlacementMath.TileWidth &&
                        newPoint.x < (int)AppBootstrap.Session.MapSizeX + 2 * IsoPlacementMath.TileWidth &&
                        newPoint.y < 2 * IsoPlacementMath.TileHeight &&
                        newPoint.y > -1 * ((int)AppBootstrap.Session.MapSizeY + 2 * IsoPlacementMath.TileHeight))
                    {
                        Transform newSightBlocker = Instantiate(AppBootstrap.Session.UseDarkFogOfWar ? SightBlockerPrefab : SightBlockerPrefabWhite, SightBlockerParent);
                        // Tinting with the map colour lets the fog sprite match the map's
                        // background.
                        newSightBlocker.GetComponent<SpriteRenderer>().color = (Color)AppBootstrap.Session.MapColor;
                        newSightBlocker.position = new Vector3(newPoint.x, newPoint.y, -900); // under sight wavies
                        _createdSightBlockers.Add(newPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a placeable's trigger. It hides its hide-groups and possibly itself, reveals its
        /// reveal-groups, and swaps a built-in toggle template for a fresh placeable. A null
        /// placeable, or one without trigger settings, does nothing.
        /// </summary>
        public void HandleTrigger(Placeable triggeredPlaceable)
        {
            if (triggeredPlaceable != null && triggeredPlaceable.TriggerSettings != null)
            {
                List<Placeable> triggeredPlaceables = PlaceableGroupExpander.GroupElementIdsToPlaceables(PlaceableGroup.GetAll(triggeredPlaceable.TriggerSettings.GroupsToHideWhenTriggered));
                if (triggeredPlaceables == null)
                {
                    triggeredPlaceables = new List<Placeable>();
                }
                // The trigger hides itself only when it has no built-in toggle target, or that
                // toggle is disabled. Otherwise the swap below hides it instead.
                if (triggeredPlaceable.TriggerSettings.HideWhenTriggered && !triggeredPlaceables.Contains(triggeredPlaceable) &&
                     (triggeredPlaceable.Template.TogglesInPlayModeToPlaceableName == null || triggeredPlaceable.TriggerSettings.DisableBuiltinToggle))
                {
                    triggeredPlaceables.Add(triggeredPlaceable);
                }

                List<Placeable> triggeredRevealedPlaceables = PlaceableGroupExpander.GroupElementIdsToPlaceables(PlaceableGroup.GetAll(triggeredPlaceable.TriggerSettings.GroupsToRevealWhenTriggered));
                if (triggeredRevealedPlaceables != null)
                {
                    // Anything both revealed and hidden by the trigger stays hidden, because it is
                    // removed from the reveal list.
                    triggeredRevealedPlaceables = triggeredRevealedPlaceables.Except(triggeredPlaceables).ToList();
                }

                HidePlaceables(triggeredPlaceables, true);
                // Revealing without a beholder clears ManuallyHidden, so these objects show again
                // even outside any character's sight.
                RevealPlaceables(triggeredRevealedPlaceables);

                if (!triggeredPlaceable.TriggerSettings.DisableBuiltinToggle && triggeredPlaceable.Template.TogglesInPlayModeToPlaceableName != null) // one for one, grabs trigger settings from original
                {
                    TriggerSettings triggerSettings = triggeredPlaceable.TriggerSettings;
                    Vector3 originalPosition = PlacementOffsetMath.GetPlaceableWorldPosition(triggeredPlaceable);
                    // A master of that name must exist, or First throws.
                    PlaceableTemplate template = PlaceableTemplate.ExistingMasters.Values.First(t => t.Name == triggeredPlaceable.Template.TogglesInPlayModeToPlaceableName);
                    // The replacement is placed at the original's world position with the same
                    // mirroring and carries its trigger settings, so triggering it again can
                    // toggle back.
                    Placeable newPlaceable = ViewModelMaster.MapCanvasViewModel.CreatePreviewPlaceable(originalPosition.x, originalPosition.y, template, null, triggeredPlaceable.Mirror);
                    newPlaceable.TriggerSettings = triggerSettings;
                    HidePlaceables(new List<Placeable> { triggeredPlaceable }, true);
                    List<Placeable> newPlaceables = new List<Placeable>() { newPlaceable };
                    ViewModelMaster.MapCanvasViewModel.AddPlaceables(newPlaceables, true, false);
                    // Copies the original's z after adding, so draw depth matches the object it
                    // replaces.
                    newPlaceable.Position = new Vector3(newPlaceable.Position.x, newPlaceable.Position.y, triggeredPlaceable.Position.z);
                    _temporaryPlaceables.Add(newPlaceable);
                }

                // Forces every character to recompute sight now, and again on the frame after,
                // through _forceSightAgainNextFrame.
                _lastKnownCharacterPositions.Clear();
                _forceSightAgainNextFrame = true;
            }
        }
        /// <summary>
        /// Fade-in wins over fade-out: an object queued for both keeps only its fade-in before
        /// either set is stepped.
        /// </summary>
        private void HandleFadeAnimations()
        {
            _objectsToFadeOut.RemoveWhere(x => _objectsToFadeIn.Contains(x));
            HandleFadeAnimations(ref _objectsToFadeOut, true);
            HandleFadeAnimations(ref _objectsToFadeIn, false);
        }

        /// <summary>
        /// Alpha changes by 4 per second, so a full fade from 1 to 0 takes about a quarter second.
        /// Fade-in stops at the template's Opacity. With Opacity 0.6, alpha 0.55 and a 1/60 s
        /// frame, the step reaches 0.6167 and is corrected back by −0.0167 to 0.6. Once that
        /// happens, any active alternative is switched off.
        /// </summary>
        private void HandleFadeAnimations(ref HashSet<Transform> objectsToFade, bool fadeOut)
        {
            List<Transform> finished = new List<Transform>();
            int oneIfGoingUp = fadeOut ? -1 : 1;
            float newAlpha;
            foreach (Transform fader in objectsToFade)
            {
                ChangeAlpha(fader, oneIfGoingUp * Time.deltaTime * 4, out newAlpha);
                // The clamp in ChangeAlpha makes alpha land on exactly 0, so this equality test
                // ends a fade-out.
                if (fadeOut && newAlpha == 0) // fade out
                {
                    finished.Add(fader);
                }
                else if (!fadeOut && newAlpha >= MapCanvasGameObjectManager.GetGameObjectPlaceable(fader).Template.Opacity)
                {
                    ChangeAlpha(fader, MapCanvasGameObjectManager.GetGameObjectPlaceable(fader).Template.Opacity - newAlpha, out float _);
                    Transform correspondingAlt = MapCanvasGameObjectManager.GetGameObjectAlt(fader);
                    if (correspondingAlt != null && correspondingAlt.gameObject.activeSelf)
                    {
                        correspondingAlt.gameObject.SetActive(false);
                    }
                    finished.Add(fader);
                }
            }
            // Finished objects are collected first and removed afterwards, because a HashSet can't
            // be changed while it is being enumerated.
            objectsToFade.RemoveWhere(x => finished.Contains(x));
        }

        /// <summary>
        /// Works on a SpriteRenderer if the object has one and otherwise on a TextMeshPro. Alpha is
        /// clamped to the range 0 to 1 and returned through newAlpha.
        /// </summary>
        private void ChangeAlpha(Transform gameObject, float amount, out float newAlpha)
        {
            SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                newAlpha = Mathf.Clamp01(spriteRenderer.color.a + amount);
                spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, newAlpha);
            }
            else
            {
                TMPro.TextMeshPro textMeshPro = gameObject.GetComponent<TMPro.TextMeshPro>();
                newAlpha = Mathf.Clamp01(textMeshPro.alpha + amount);
                textMeshPro.alpha = newAlpha;
            }
        }

        /// <summary>
        /// Queues each placeable's object to fade out and records it as hidden. Trigger hides also
        /// set ManuallyHidden, which beholder reveals respect. A null sequence does nothing.
        /// </summary>
        public void HidePlaceables(IEnumerable<Placeable> placeablesToHide, bool hidingFromTrigger)
        {
            if (placeablesToHide != null)
            {
                foreach (Placeable placeable in placeablesToHide)
                {
                    if (hidingFromTrigger)
                    {
                        placeable.ManuallyHidden = true;
                    }
                    Transform placeableGameObject = MapCanvasGameObjectManager.GetPlaceableGameObject(placeable);
                    if (placeableGameObject != null)
                    {
                        // Cancels a pending fade-in, since otherwise HandleFadeAnimations would
                        // drop the fade-out in favour of it.
                        if (_objectsToFadeIn.Contains(placeableGameObject))
                        {
                            _objectsToFadeIn.Remove(placeableGameObject);
                        }
                        _objectsToFadeOut.Add(placeableGameObject);
                        _hiddenPlaceables.Add(placeable);
                        Transform alt = MapCanvasGameObjectManager.GetGameObjectAlt(placeableGameObject);
                        if (alt != null)
                        {
                            // The alternative is switched off at once rather than faded.
                            alt.gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With no beholder this reveals everything passed and clears ManuallyHidden. With a
        /// beholder it skips manually hidden placeables and uses the character's position to pick
        /// alternatives and wall decorations. The first reveal of each placeable also casts its
        /// polygon to lift overlapping fog and link neighbours for alternative swaps. The wall
        /// decorations it collects are then revealed by a recursive call.
        /// </summary>
        public void RevealPlaceables(IEnumerable<Placeable> placeablesToReveal, PlaceableCharacter beholder = null)
        {
            HashSet<Placeable> decorationsAdded = new HashSet<Placeable>();
            bool showingAll = beholder == null;
            Vector2 beholderWorldPosition = Vector2.zero;
            if (beholder != null)
            {
                // Requires an entry for the beholder, which HandleFogOfWar stores before calling
                // HandleSight.
                Vector2 characterPosition = _lastKnownCharacterPositions[beholder];
                beholderWorldPosition = IsoPlacementMath.ToIsometric(characterPosition.x, characterPosition.y);
            }
            if (placeablesToReveal != null)
            {
                foreach (Placeable placeable in placeablesToReveal)
                {
                    List<RaycastHit2D> wallHits = null;
                    if (showingAll || !placeable.ManuallyHidden)
                    {
                        if (showingAll)
                        {
                            placeable.ManuallyHidden = false;
                        }
                        Transform gameObject = MapCanvasGameObjectManager.GetPlaceableGameObject(placeable);
                        if (gameObject != null)
                        {
                            // An object currently in its alternative keeps fading out and isn't
                            // queued to fade in, so a reveal doesn't undo the swap.
                            if (_objectsToFadeOut.Contains(gameObject) && !_placeablesShowingAlt.Contains(gameObject))
                            {
                                _objectsToFadeOut.Remove(gameObject);
                            }
                            if (!_objectsToFadeIn.Contains(gameObject) && !_placeablesShowingAlt.Contains(gameObject))
                            {
                                _objectsToFadeIn.Add(gameObject);
                            }
                            // The polygon cast runs only on a placeable's first reveal in the
                            // session, since _revealedPlaceables is cleared only when the lock
                            // changes.
                            if (!_revealedPlaceables.Contains(placeable))
                            {
                                _revealedPlaceables.Add(placeable);
                                if (placeable.Template.Type != PlaceableType.Text)
                                {
                                    // Text placeables are skipped, so wallHits stays null for
                                    // them. Others use their PolygonCollider2D points moved into
                                    // world space.
                                    wallHits = PolygonCollisionUtility.CastPolygonOverlapsUnbounded(gameObject.GetComponent<PolygonCollider2D>().points.Select(x => (Vector2)gameObject.transform.TransformPoint(x)).ToList(),
                                        _mapCanvasAndBlockersMask, null);
                                    _revealColliderCasts++;
                                }
                                if (wallHits != null && !placeable.Template.ForceGradualReveal && !CanvasManager.PlaceableShouldRevealWithPlaceableBelow(placeable))
                                {
                                    foreach (RaycastHit2D hit in wallHits.Where(x => x.transform.gameObject.layer == 10))
                                    {
                                        // Fog blockers overlapping the object are raised to at
                                        // least three units above its z; blockers already at that
                                        // depth or higher are left alone.
                                        if (hit.transform.position.z < gameObject.position.z + 3)
                                        {
                                            hit.transform.position = new Vector3(hit.transform.position.x, hit.transform.position.y, gameObject.position.z + 3);
                                        }
                                    }
                                }
                            }
                            if (AppBootstrap.Session.AutoToggleLowerAlternatives && placeable.Template.NameOfLowerAlternative != null && !CanvasManager.PlaceableShouldRevealWithPlaceableBelow(placeable))
                            {
                                // With a beholder, the object goes straight to
                                // _placeablesShowingAlt when it lies beyond the character on y, or
                                // on x when mirrored, using the same test as HandleFogOfWar. The
                                // next movement pass then decides whether it is kept.
                                if (beholder != null)
                                {
                                    Vector2 offsetPositionInWorld = (Vector2)PlacementOffsetMath.GetPlaceableWorldPosition(placeable) - placeable.VisibilityColliderStackingOffset;
                                    Vector2 objectPositionInWorld = IsoPlacementMath.ToIsometric(offsetPositionInWorld.x, offsetPositionInWorld.y);
                                    Transform placeableGameObject = MapCanvasGameObjectManager.GetPlaceableGameObject(placeable);
                                    if (placeableGameObject != null && (placeable.Mirror && objectPositionInWorld.x > beholderWorldPosition.x || !placeable.Mirror && objectPositionInWorld.y > beholderWorldPosition.y))
                                    {
                                        _placeablesShowingAlt.Add(placeableGameObject);
                                    }
                                }
                                if (wallHits != null)
                                {
                                    // Each overlapping hit on layer 8 becomes a candidate
                                    // neighbour that should swap to the alternative with this
                                    // object.
                                    foreach (RaycastHit2D hit in wallHits.Where(x => x.transform.gameObject.layer == 8))
                                    {
                                        Placeable wallPlaceable = MapCanvasGameObjectManager.GetGameObjectPlaceable(hit.transform);
                                        AddToggleWithInformationIfValid(placeable, gameObject, hit, wallPlaceable);
                                    }
                                }
                            }
                        }
                    }
                    foreach (Placeable wallDecoration in MapCanvasGameObjectManager.GetWallDecorations(placeable))
                    {
                        // In show-all mode every decoration is taken. With a beholder, only
                        // both-sided decorations, joints, and those facing the character's side of
                        // their parent are taken. decorationsAdded stops a decoration shared by
                        // several parents from being revealed twice in one call.
                        if (!decorationsAdded.Contains(wallDecoration) && (beholder == null || wallDecoration.Template.Type == PlaceableType.WallDecorationBothSides || wallDecoration.Template.Type == PlaceableType.Joint || BeholderIsCloserToParentThanDecoration(beholder, placeable, wallDecoration)))
                        {
                            decorationsAdded.Add(wallDecoration);
                        }
                    }
                    if (_hiddenPlaceables.Contains(placeable))
                    {
                        _hiddenPlaceables.Remove(placeable);
                    }
                }
            }
            if (decorationsAdded.Any())
            {
                RevealPlaceables(decorationsAdded, beholder);
            }
        }

        /// <summary>
        /// Links a neighbour hit by the polygon cast to the object, so KeepToggled swaps it along.
        /// The neighbour must not belong to another wall parent, must not be both-sided, and must
        /// sit at a lower z than the object. It must also reveal with the placeable below, or else
        /// lie further down on snapped y and differ in mirroring or type.
        /// </summary>
        private void AddToggleWithInformationIfValid(Placeable placeable, Transform gameObject, RaycastHit2D hit, Placeable hitPlaceable)
        {
            if (AppBootstrap.Session.AutoToggleLowerAlternatives &&
                placeable != null && placeable.Template.NameOfLowerAlternative != null &&
                hitPlaceable != null)
            {
                Placeable parentForHitPlaceable = MapCanvasGameObjectManager.GetWallDecorationParent(hitPlaceable);
                if ((parentForHitPlaceable == null || parentForHitPlaceable == placeable) &&
                    hitPlaceable.Template.Type != PlaceableType.WallDecorationBothSides &&
                    hit.transform.position.z < gameObject.position.z &&
                    (CanvasManager.PlaceableShouldRevealWithPlaceableBelow(hitPlaceable) || hitPlaceable.SnappedPosition.y > placeable.SnappedPosition.y && (hitPlaceable.Mirror != placeable.Mirror || placeable.Template.Type != hitPlaceable.Template.Type)))
                {
                    if (!_placeablesToPlaceablesThatShouldFadeToAltWithIt.ContainsKey(gameObject))
                    {
                        _placeablesToPlaceablesThatShouldFadeToAltWithIt.Add(gameObject, new HashSet<Transform>());
                    }
                    if (!_placeablesToPlaceablesThatShouldFadeToAltWithIt[gameObject].Contains(hit.transform))
                    {
                        _placeablesToPlaceablesThatShouldFadeToAltWithIt[gameObject].Add(hit.transform);
                    }
                }
            }
        }

        /// <summary>
        /// Swaps an object to its lower alternative by fading the object out and recording it as
        /// showing its alternative. Templates without an alternative are left untouched. The
        /// alternative sprite is switched on only when the placeable has no stacking offset.
        /// </summary>
        private void ToggleToAlt(Transform placeableGameObject)
        {
            if (placeableGameObject != null)
            {
                Placeable placeable = MapCanvasGameObjectManager.GetGameObjectPlaceable(placeableGameObject);
                if (placeable.Template.NameOfLowerAlternative != null)
                {
                    if (placeable.VisibilityColliderStackingOffset == Vector2.zero)
                    {
                        Transform alt = MapCanvasGameObjectManager.GetGameObjectAlt(placeableGameObject);
                        if (alt != null && !alt.gameObject.activeSelf)
                        {
                            alt.gameObject.SetActive(true);
                        }
                    }
                    if (!_objectsToFadeOut.Contains(placeableGameObject))
                    {
                        _objectsToFadeOut.Add(placeableGameObject);
                    }
                    if (!_placeablesShowingAlt.Contains(placeableGameObject))
                    {
                        _placeablesShowingAlt.Add(placeableGameObject);
                    }
                    if (_placeablesToFadeFromAlt.Contains(placeableGameObject))
                    {
                        _placeablesToFadeFromAlt.Remove(placeableGameObject);
                    }
                    // Removing any pending fade-in matters because HandleFadeAnimations would
                    // otherwise cancel this fade-out.
                    if (_objectsToFadeIn.Contains(placeableGameObject))
                    {
                        _objectsToFadeIn.Remove(placeableGameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Reverses ToggleToAlt by queueing a fade-in and leaving _placeablesShowingAlt. The
        /// alternative itself is switched off by HandleFadeAnimations once the object reaches full
        /// opacity.
        /// </summary>
        private void ToggleFromAlt(Transform placeableGameObject)
        {
            if (placeableGameObject != null)
            {
                if (_objectsToFadeOut.Contains(placeableGameObject))
                {
                    _objectsToFadeOut.Remove(placeableGameObject);
                }
                if (!_placeablesToFadeFromAlt.Contains(placeableGameObject))
                {
                    _placeablesToFadeFromAlt.Add(placeableGameObject);
                }
                if (!_objectsToFadeIn.Contains(placeableGameObject))
                {
                    _objectsToFadeIn.Add(placeableGameObject);
                }
                if (_placeablesShowingAlt.Contains(placeableGameObject))
                {
                    _placeablesShowingAlt.Remove(placeableGameObject);
                }
            }
        }

        /// <summary>
        /// Compares map positions along one axis: x when the decoration is mirrored, or is text
        /// oriented IsoUpWall or IsoUpFloor, and y otherwise. The result is true only when beholder
        /// &gt; parent &gt; decoration strictly. For example, with y values 10, 6 and 5 it is true;
        /// with decoration y 7 it is false.
        /// </summary>
        private bool BeholderIsCloserToParentThanDecoration(Placeable beholder, Placeable parent, Placeable decoration)
        {
            Vector3 beholderPosition = PlacementOffsetMath.GetPlaceableWorldPosition(beholder);
            Vector3 parentPosition = PlacementOffsetMath.GetPlaceableWorldPosition(parent);
            Vector3 decorationPosition = PlacementOffsetMath.GetPlaceableWorldPosition(decoration);
            Vector2 mapForBeholder = IsoPlacementMath.ToIsometric(beholderPosition.x, beholderPosition.y);
            Vector2 mapForParent = IsoPlacementMath.ToIsometric(parentPosition.x, parentPosition.y);
            Vector2 mapForDecoration = IsoPlacementMath.ToIsometric(decorationPosition.x, decorationPosition.y);
            PlaceableText decorationAsText = decoration as PlaceableText;
            return (decorationAsText == null ? decoration.Mirror : decorationAsText.Orientation == TextOrientation.IsoUpWall || decorationAsText.Orientation == TextOrientation.IsoUpFloor) ?
                mapForBeholder.x > mapForParent.x && mapForParent.x > mapForDecoration.x : mapForBeholder.y > mapForParent.y && mapForParent.y > mapForDecoration.y;
        }
    }
}
