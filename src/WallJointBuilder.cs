/*
 * Derives joint pieces for line-placed walls from the neighbours of one wall piece.
 * BuildWallJoints checks the template and that there is something to join. GenerateJointsIfNeeded
 * then probes six grid cells around the piece, in both the pending line and the current level, and
 * picks up to two joint images from the neighbours it finds. Each candidate joint is a copy of the
 * wall piece, shifted by half a tile and raised in z. It is then reconciled with whatever already
 * stands at its snapped spot: identical joints are skipped, and a lower-ranked piece in the line
 * list may be removed so that a higher-ranked joint replaces it. The caller's line list can shrink
 * as a side effect, and the result is null rather than empty when no joints are produced.
 */
using System.Collections.Generic;
using System.Linq;
using Model;
using Model.Domain;
using Model.Enums;
using UnityEngine;

/*
 * Menggenerate placeable lain berdasarkan rules
 * 
 * Misal: 
 * - Wall -> Joints
         Joints:
         ▲ ▲  ▲   ▲    ▲      ▲▲
        ▶+◀ ▶+ ▶+◀ ▶+◀ ▶+ ▶+◀ ▶+◀
         ▼ ▼  ▼   ▼    ▼      ▼▼
 */

public static class WallJointBuilder
{
    /// <summary>
    /// Suffix with a leading space that marks joint names; AppendJointSuffix and HasJointSuffix
    /// both read it, so names built with one value are only recognised while it stays the same.
    /// </summary>
    private static string JointMarker => " Joint";

    /// <summary>
    /// Main entry: returns the joints to add for one wall piece, or null. linePlaceables are the
    /// pieces of the line being drawn, and currentLevelPlaceables maps snapped positions to pieces
    /// already in the level.
    /// </summary>
    public static List<Placeable> BuildWallJoints(
        Placeable placeable,
        PlaceableTemplate template,
        List<Placeable> linePlaceables,
        Dictionary<Vector2, Placeable> currentLevelPlaceables
    )
    {
        List<Placeable> generatedPlaceables = null;

        // Joints are only built for line templates that define joint images, and only when there
        // is something to join: at least two line pieces, or any piece in the level. A
        // single-piece line on an empty level returns null without probing.
        if (
            template.PlacementType == PlacementType.Line
            && template.WallJoints != null
            && (
                (linePlaceables != null && linePlaceables.Count > 1)
                || currentLevelPlaceables.Count > 0
            )
        ) {
            generatedPlaceables = GenerateJointsIfNeeded(
                placeable,
                template,
                linePlaceables,
                currentLevelPlaceables
            );

            // An empty list is turned into null, so callers see null both when joints don't apply
            // and when none are needed.
            if (generatedPlaceables.Count == 0)
            {
                generatedPlaceables = null;
            }
        }

        return generatedPlaceables;
    }


    /// <summary>
    /// Probes the six neighbour cells, then builds at most two joints: one from the first set of
    /// neighbours at -H/2 in y, one from the second at +H/2. The first is handled before the
    /// second, so a line piece removed for the first is already gone when the second is reconciled.
    /// </summary>
    private static List<Placeable> GenerateJointsIfNeeded(
        Placeable placeable,
        PlaceableTemplate template,
        List<Placeable> linePlaceables,
        Dictionary<Vector2, Placeable> currentLevelPlaceables
    ) {
        var generatedPlaceables = new List<Placeable>();

        // Mirrored pieces swap the x sign of the diagonal probes and of the joint offsets; the
        // straight above, below, left and right probes are identical in both branches.
        if (placeable.Mirror)
        {
            // With W = TileWidth, H = TileHeight and snapped (x, y), the diagonals probed here are
            // (x+W, y-H) and (x-W, y+H).
            var aboveLeftGridSnap = new Vector2(
                placeable.SnappedPosition.x + IsoPlacementMath.TileWidth,
                placeable.SnappedPosition.y - IsoPlacementMath.TileHeight
            );
            var belowRightGridSnap = new Vector2(
                placeable.SnappedPosition.x - IsoPlacementMath.TileWidth,
                placeable.SnappedPosition.y + IsoPlacementMath.TileHeight
            );
            var aboveGridSnap = new Vector2(
                placeable.SnappedPosition.x,
                placeable.SnappedPosition.y + IsoPlacementMath.TileHeight
            );
            var belowGridSnap = new Vector2(
                placeable.SnappedPosition.x,
                placeable.SnappedPosition.y - IsoPlacementMath.TileHeight
            );
            var leftGridSnap = new Vector2(
                placeable.SnappedPosition.x - IsoPlacementMath.TileWidth,
                placeable.SnappedPosition.y
            );
            var rightGridSnap = new Vector2(
                placeable.SnappedPosition.x + IsoPlacementMath.TileWidth,
                placeable.SnappedPosition.y
            );

            var hasAboveLeftPlaceable = HasPlaceableAtGridSnap(
                placeable, aboveLeftGridSnap, linePlaceables, currentLevelPlaceables
            );
            var hasBelowRightPlaceable = HasPlaceableAtGridSnap(
                placeable, belowRightGridSnap, linePlaceables, currentLevelPlaceables
            );
            var hasAbovePlaceable = HasPlaceableAtGridSnap(
                placeable, aboveGridSnap, linePlaceables, currentLevelPlaceables
            );
            var hasBelowPlaceable = HasPlaceableAtGridSnap(
                placeable, belowGridSnap, linePlaceables, currentLevelPlaceables
            );
            var hasLeftPlaceable = HasPlaceableAtGridSnap(
                placeable, leftGridSnap, linePlaceables, currentLevelPlaceables
            );
            var hasRightPlaceable = HasPlaceableAtGridSnap(
                placeable, rightGridSnap, linePlaceables, currentLevelPlaceables
            );


            // The first joint is driven by the (x+W, y-H) diagonal, the cell below and the right
            // cell, passed as the above, below and right flags of the five-argument overload.
            var generatedPlaceable = CreateJointPlaceableIfNeeded(
                placeable
                , template
                , hasAboveLeftPlaceable
                , hasBelowPlaceable
                , hasRightPlaceable
            );
            if (generatedPlaceable != null)
            {
                HandleIfExistingPlaceableFoundOrAddIfNotFound(
                    ref generatedPlaceables
                    , template
                    , linePlaceables
                    , generatedPlaceable
                    , currentLevelPlaceables
                );
            }


            // The second overload takes the opposite diagonal as its above flag, the cell above as
            // its below flag and the left cell as its left flag.
            generatedPlaceable = CreateJointPlaceableIfNeeded(
                placeable
                , template
                , generatedPlaceables
                , hasBelowRightPlaceable
                , hasAbovePlaceable
                , hasLeftPlaceable
            );
            if (generatedPlaceable != null)
            {
                HandleIfExistingPlaceableFoundOrAddIfNotFound(
                    ref generatedPlaceables
                    , template
                    , linePlaceables
                    , generatedPlaceable
                    , currentLevelPlaceables
                );
            }
        }
        else
        {
            // Unmirrored diagonals are (x-W, y-H) and (x+W, y+H).
            var aboveLeftGridSnap = new Vector2(
                placeable.SnappedPosition.x - IsoPlacementMath.TileWidth,
                placeable.SnappedPosition.y - IsoPlacementMath.TileHeight
            );
            var belowRightGridSnap = new Vector2(
                placeable.SnappedPosition.x + IsoPlacementMath.TileWidth,
                placeable.SnappedPosition.y + IsoPlacementMath.TileHeight
            );
            var aboveGridSnap = new Vector2(
                placeable.SnappedPosition.x,
                placeable.SnappedPosition.y + IsoPlacementMath.TileHeight
            );
            var belowGridSnap = new Vector2(
                placeable.SnappedPosition.x,
                placeable.SnappedPosition.y - IsoPlacementMath.TileHeight
            );
            var leftGridSnap = new Vector2(
                placeable.SnappedPosition.x - IsoPlacementMath.TileWidth,
                placeable.SnappedPosition.y
            );
            var rightGridSnap = new Vector2(
                placeable.SnappedPosition.x + IsoPlacementMath.TileWidth,
                placeable.SnappedPosition.y
            );

            var hasAboveLeftPlaceable = HasPlaceableAtGridSnap(
                placeable, aboveLeftGridSnap, linePlaceables, currentLevelPlaceables
            );
            var hasBelowRightPlaceable = HasPlaceableAtGridSnap(
                placeable, belowRightGridSnap, linePlaceables, currentLevelPlaceables
            );
            var hasAbovePlaceable = HasPlaceableAtGridSnap(
                placeable, aboveGridSnap, linePlaceables, currentLevelPlaceables
            );
            var hasBelowPlaceable = HasPlaceableAtGridSnap(
                placeable, belowGridSnap, linePlaceables, currentLevelPlaceables
            );
            var hasLeftPlaceable = HasPlaceableAtGridSnap(
                placeable, leftGridSnap, linePlaceables, currentLevelPlaceables
            );
            var hasRightPlaceable = HasPlaceableAtGridSnap(
                placeable, rightGridSnap, linePlaceables, currentLevelPlaceables
            );

            // Here the left cell, not the right, feeds the right flag of the first overload, the
            // reverse of the mirrored branch.
            var generatedPlaceable = CreateJointPlaceableIfNeeded(
                placeable
                , template
                , hasAboveLeftPlaceable
                , hasBelowPlaceable
                , hasLeftPlaceable
            );
            if (generatedPlaceable != null)
            {
                HandleIfExistingPlaceableFoundOrAddIfNotFound(
                    ref generatedPlaceables
                    , template
                    , linePlaceables
                    , generatedPlaceable
                    , currentLevelPlaceables
                );
            }


            // Likewise the right cell feeds the left flag for the second joint.
            generatedPlaceable = CreateJointPlaceableIfNeeded(
                placeable
                , template
                , generatedPlaceables
                , hasBelowRightPlaceable
                , hasAbovePlaceable
                , hasRightPlaceable
            );
            if (generatedPlaceable != null)
            {
                HandleIfExistingPlaceableFoundOrAddIfNotFound(
                    ref generatedPlaceables
                    , template
                    , linePlaceables
                    , generatedPlaceable
                    , currentLevelPlaceables
                );
            }
        }

        return generatedPlaceables;
    }

    /// <summary>
    /// Adds the joint unless the level already holds the same joint (image and mirror flag) at
    /// that spot or a piece there outranks it (see IsTJointToRemove). This can remove entries from
    /// the caller's linePlaceables.
    /// </summary>
    private static void HandleIfExistingPlaceableFoundOrAddIfNotFound(
        ref List<Placeable> generatedPlaceables
        , PlaceableTemplate template
        , List<Placeable> linePlaceables
        , Placeable generatedPlaceable
        , Dictionary<Vector2, Placeable> currentLevelPlaceables
    ) {
        if (currentLevelPlaceables.TryGetValue(generatedPlaceable.SnappedPosition, out var samePlaceable)
            && samePlaceable.ImagePath == generatedPlaceable.ImagePath && samePlaceable.Mirror == generatedPlaceable.Mirror)
        {
            return;
        }

        if (linePlaceables != null)
        {
            // The line lookup takes the first line piece at the same snapped position.
            var existingLinePlaceable = linePlaceables.FirstOrDefault(
                t => t.SnappedPosition == generatedPlaceable.SnappedPosition
            );
            if (existingLinePlaceable != null)
            {
                // If the new joint ranks at least as high, the line piece is dropped from the
                // caller's list and the joint takes its place; otherwise the line piece wins and
                // no joint is added.
                if (IsTJointToRemove(generatedPlaceable, template, existingLinePlaceable))
                {
                    linePlaceables.Remove(existingLinePlaceable);
                }
                else
                {
                    return;
                }
            }
        }

        // A level piece at the spot only matters when its Name matches; pieces with other names
        // never stop the joint from being added.
        if (currentLevelPlaceables.ContainsKey(generatedPlaceable.SnappedPosition))
        {
            var existingLevelPlaceable = currentLevelPlaceables[generatedPlaceable.SnappedPosition];

            if (existingLevelPlaceable.Name == generatedPlaceable.Name)
            {
                if (IsTJointToRemove(generatedPlaceable, template, existingLevelPlaceable))
                {
                    // When the joint replaces a same-named level piece but would sit at or below
                    // its z, it is lifted to that z plus 0.5, e.g. existing 4.003 and new 4.003
                    // gives 4.503.
                    if (existingLevelPlaceable.Position.z >= generatedPlaceable.Position.z)
                    {
                        generatedPlaceable.Position = existingLevelPlaceable.Position + new Vector3(0, 0, 0.5f);
                    }
                }
                else
                {
                    return;
                }
            }
        }

        generatedPlaceables.Add(generatedPlaceable);
    }

    /// <summary>
    /// Ranks joints as cross 200, either T 100 and any other image 0, and returns true when the
    /// generated piece may replace the existing one. Ties favour the new piece, so a T over a T or
    /// a straight joint over any non-joint image returns true, while a T against a cross returns
    /// false.
    /// </summary>
    private static bool IsTJointToRemove(
        Placeable generatedPlaceable
        , PlaceableTemplate template
        , Placeable existingPlaceable
    ) {
        // A generated piece more than 10 z units above the existing one always replaces it
        // regardless of rank; e.g. 15.003 against 5 is true, while 14 against 5 goes on to the
        // ranking.
        if (generatedPlaceable.Position.z > existingPlaceable.Position.z + 10)
        {
            return true;
        }

        int generatedTJointLevel = 0;
        if (generatedPlaceable.ImagePath == template.WallJoints.CrossJoint)
        {
            generatedTJointLevel = 200;
        }
        else if (
            generatedPlaceable.ImagePath == template.WallJoints.TopHeavyTJoint
            || generatedPlaceable.ImagePath == template.WallJoints.BottomHeavyTJoint
        ) {
            generatedTJointLevel = 100;
        }

        int existingTJointLevel = 0;
        if (existingPlaceable.ImagePath == template.WallJoints.CrossJoint)
        {
            existingTJointLevel = 200;
        }
        else if (
            existingPlaceable.ImagePath == template.WallJoints.TopHeavyTJoint
            || existingPlaceable.ImagePath == template.WallJoints.BottomHeavyTJoint
        ) {
            existingTJointLevel = 100;
        }


        return generatedTJointLevel >= existingTJointLevel;
    }

    /// <summary>
    /// Chooses the joint for the first corner from three neighbour flags. Above and right without
    /// below gives the bottom-heavy T with rotate set; right and below without above gives the same
    /// image unrotated. Above alone gives the straight joint at z offset 0, and no flags at all
    /// gives null.
    /// </summary>
    private static Placeable CreateJointPlaceableIfNeeded(
        Placeable placeable
        , PlaceableTemplate template
        , bool withAbovePlaceable
        , bool withBelowPlaceable
        , bool withRightPlaceable
    ) {
        string imagePath = null;
        bool rotate = false;
        // Small z offsets grow with the number of joined arms: 0.001 for angles, 0.003 for Ts and
        // 0.005 for the cross.
        var zIndex = 0f;

        if (withAbovePlaceable)
        {
            if (withRightPlaceable)
            {
                if (withBelowPlaceable)
                {
                    imagePath = template.WallJoints.CrossJoint;

                    zIndex = 0.005f;
                }
                else
                {
                    imagePath = template.WallJoints.BottomHeavyTJoint;
                    rotate = true;

                    zIndex = 0.003f;
                }
            }
            else if (withBelowPlaceable)
            {
                imagePath = template.WallJoints.TopHeavyTJoint;

                zIndex = 0.003f;
            }
            else
            {
                imagePath = template.WallJoints.StraightJoint;
            }
        }
        else if (withRightPlaceable)
        {
            if (withBelowPlaceable)
            {
                imagePath = template.WallJoints.BottomHeavyTJoint;
                zIndex = 0.003f;
            }
            else
            {
                imagePath = template.WallJoints.TopAngleJoint;
                zIndex = 0.001f;
            }
        }
        else if (withBelowPlaceable)
        {
            imagePath = template.WallJoints.SideAngleJoint;
            
            zIndex = 0.001f;
        }

        Placeable generatedPlaceable = null;
        if (imagePath != null)
        {
            // The x offset follows the piece's Mirror: +W/2 when mirrored, -W/2 otherwise, with y
            // always -H/2. aboveWall is passed true, so CreateJointPlaceable adds 1 to z rather
            // than 3.
            if (placeable.Mirror)
            {
                generatedPlaceable = CreateJointPlaceable(
                    placeable, 
                    template, 
                    imagePath, 
                    new Vector3(IsoPlacementMath.TileWidth / 2f, -IsoPlacementMath.TileHeight / 2f, zIndex),
                    rotate,
                    true
                );
            }
            else
            {
                generatedPlaceable = CreateJointPlaceable(
                    placeable, 
                    template, 
                    imagePath, 
                    new Vector3(-IsoPlacementMath.TileWidth / 2f, -IsoPlacementMath.TileHeight / 2f, zIndex),
                    rotate,
                    true
                );
            }

            // Joints from this overload are set not to block line of sight.
            generatedPlaceable.BlocksLineOfSight = false;
        }

        return generatedPlaceable;
    }

    /// <summary>
    /// Chooses the joint for the second corner, where the mirror flag flips the copy's Mirror.
    /// Above and below without left gives the mirrored bottom-heavy T, and left and below without
    /// above gives the mirrored top-heavy T. Below alone gives the mirrored side angle, and left
    /// alone gives the bottom angle at 0.001.
    /// </summary>
    private static Placeable CreateJointPlaceableIfNeeded(
        Placeable placeable
        , PlaceableTemplate template
        , List<Placeable> generatedPlaceables
        , bool withAbovePlaceable
        , bool withBelowPlaceable
        , bool withLeftPlaceable
    ) {
        string imagePath = null;
        bool mirror = false;
        float zIndex = 0f;

        if (withAbovePlaceable)
        {
            if (withLeftPlaceable)
            {
                if (withBelowPlaceable)
                {
                    imagePath = template.WallJoints.CrossJoint;

                    zIndex = 0.005f;
                }
                else
                {
                    imagePath = template.WallJoints.TopHeavyTJoint;
                    
                    zIndex = 0.003f;
                }
            }
            else if (withBelowPlaceable)
            {
                imagePath = template.WallJoints.BottomHeavyTJoint;
                mirror = true;
                
                zIndex = 0.003f;
            }
            else
            {
                imagePath = template.WallJoints.StraightJoint;
            }
        }
        else if (withLeftPlaceable)
        {
            if (withBelowPlaceable)
            {
                imagePath = template.WallJoints.TopHeavyTJoint;
                mirror = true;
                
                zIndex = 0.003f;
            }
            else
            {
                imagePath = template.WallJoints.BottomAngleJoint;
                
                zIndex = 0.001f;
            }
        }
        else if (withBelowPlaceable)
        {
            imagePath = template.WallJoints.SideAngleJoint;
            mirror = true;
            
            zIndex = 0.001f;
        }

        Placeable generatedPlaceable = null;
        if (imagePath != null)
        {
            // The x offset is -W/2 when mirrored and +W/2 otherwise, the opposite sign to the
            // first corner, with y +H/2. aboveWall stays false, so z gets +3; e.g. source z 2 with
            // a cross gives 2 + 0.005 + 3 = 5.005.
            if (placeable.Mirror)
            {
                generatedPlaceable = CreateJointPlaceable(
                    placeable, 
                    template, 
                    imagePath, 
                    new Vector3(-IsoPlacementMath.TileWidth / 2f, IsoPlacementMath.TileHeight / 2f, zIndex),
                    mirror
                );
            }
            else
            {
                generatedPlaceable = CreateJointPlaceable(
                    placeable, 
                    template, 
                    imagePath, 
                    new Vector3(IsoPlacementMath.TileWidth / 2f, IsoPlacementMath.TileHeight / 2f, zIndex),
                    mirror
                );
            }
        }

        return generatedPlaceable;
    }

    /// <summary>
    /// Overload without a line list: only level neighbours are probed, so it returns null whenever
    /// the level is empty.
    /// </summary>
    public static List<Placeable> BuildWallJoints(
        Placeable firstLinePlaceable,
        PlaceableTemplate template,
        Dictionary<Vector2, Placeable> currentLevelPlaceables
    )
    {
        return BuildWallJoints(firstLinePlaceable, template, null, currentLevelPlaceables);
    }


    /// <summary>
    /// A joint name is the source name plus the marker, e.g. "Wall" becomes "Wall Joint".
    /// </summary>
    public static string AppendJointSuffix(string placeableName)
    {
        return string.Format("{0}{1}", placeableName, JointMarker);
    }

    /// <summary>
    /// Null names return false; the match needs the marker's leading space, so a name ending in
    /// "Joint" without it does not match.
    /// </summary>
    public static bool HasJointSuffix(string placeableName)
    {
        return placeableName != null && placeableName.EndsWith(JointMarker);
    }

    /// <summary>
    /// A cell counts as occupied if any pending line piece sits exactly at it, or if a level piece
    /// there has an image path that this piece's path ends with and a z within 2.85 of this piece's
    /// z. E.g. z 5 against a neighbour at 7.5 counts (difference 2.5), but against 8 it does not
    /// (3). Line pieces are matched on position only, with no image or z check.
    /// </summary>
    private static bool HasPlaceableAtGridSnap(
        Placeable placeable, 
        Vector2 gridSnap, 
        List<Placeable> linePlaceables, 
        Dictionary<Vector2, Placeable> currentLevelPlaceables
    ) {
        return (
            // Cek kalo ada placeable di koordinat line creation
            linePlaceables != null && linePlaceables.Any(t => t.SnappedPosition.x == gridSnap.x && t.SnappedPosition.y == gridSnap.y) 

            // Cek kalo ada placeable di canvas
            || (
                currentLevelPlaceables.ContainsKey(gridSnap)
                && placeable.ImagePath.EndsWith(currentLevelPlaceables[gridSnap].ImagePath) // Biar tmebok juga gak terpengaruh
                && Mathf.Abs(placeable.Position.z - currentLevelPlaceables[gridSnap].Position.z) < 2.85 // Selisih z di ambang batas
            )
        );
    }
    /// <summary>
    /// Builds a joint from a new Placeable made from the source, with the marker appended to its
    /// name and the given image. Position and SnappedPosition are both shifted by the offset's x
    /// and y, so snapped (x, y) with offset (-W/2, -H/2) becomes (x - W/2, y - H/2).
    /// </summary>
    private static Placeable CreateJointPlaceable(
        Placeable placeable,
        PlaceableTemplate template,
        string imagePath,
        Vector3 offset,
        bool rotate,
        bool aboveWall = false // Placeable di atas apa placeable di bawah
    ) {
        var newJointPlaceable = new Placeable(placeable);
        newJointPlaceable.Name = AppendJointSuffix(newJointPlaceable.Name);
        newJointPlaceable.ImagePath = imagePath;
        var x = newJointPlaceable.Position.x + offset.x;
        var y = newJointPlaceable.Position.y + offset.y;
        newJointPlaceable.SnappedPosition = new Vector2(
            placeable.SnappedPosition.x + offset.x,
            placeable.SnappedPosition.y + offset.y
        );
        
        // z is the source z plus offset.z, plus 1 when aboveWall and 3 otherwise, so second-corner
        // joints sit 2 higher than first-corner ones with the same offset.
        var z = placeable.Position.z + offset.z;
        if (aboveWall)
        {
            z += 1;
        }
        else
        {
            z += 3;
        }

        newJointPlaceable.Position = new Vector3(
            x,
            y,
            z
        );

        // rotate only flips the copy's Mirror; no rotation value is set.
        if (rotate)
        {
            newJointPlaceable.Mirror = !newJointPlaceable.Mirror;
        }

        return newJointPlaceable;
    }
}
