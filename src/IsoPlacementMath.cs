/*
 * Converts between screen-plane cartesian coordinates and an isometric grid of 139 by 77 tile
 * diamonds, snaps placement points onto that grid and computes draw depth. ComputeDrawPosition is
 * the main path. SnapToGrid picks the tile point, the template's drawing offset is applied, and
 * CalculateDepth derives z from the offset point, raised above any placeable it stacks on.
 * Stacking reads the shared PlacementController.positionIndexes dictionaries by exact Vector2 key,
 * so stored positions and snapped lookup points have to come from the same snapping rules.
 */
using System;
using System.Collections.Generic;
using Model.Domain;
using Model.Enums;
using UnityEngine;

public static class IsoPlacementMath {
	/// <summary>Width of a tile diamond viewed from the isometric angle</summary>
	public static readonly float TileWidth = 139f;
	/// <summary>Height of a tile diamond viewed from the isometric angle</summary>
	public static readonly float TileHeight = 77f;
	/// <summary>
	/// With this step a relative iso offset of (1,0) moves one full tile, since FromIsometric(2,0)
	/// is (139,77).
	/// </summary>
	public static readonly float StackStep = 2f;
	/// <summary>
	/// About 158.9, the length of the vector (77,139). TileAspect is 77/139, about 0.554.
	/// </summary>
	public static float TileDiagonal => new Vector2(TileHeight, TileWidth).magnitude;
	public static float TileAspect => TileHeight / TileWidth;

	/// <summary>
	/// This divides by the full tile size and FromIsometric multiplies by half of it, so the two
	/// are exact inverses: (139,77) maps to (2,0) and back.
	/// </summary>
	public static Vector2 ToIsometric(float cartesianX, float cartesianY) {
		return new Vector2(cartesianX / TileWidth + cartesianY / TileHeight,
			               cartesianY / TileHeight - cartesianX / TileWidth);
	}

	public static Vector2 FromIsometric(float isoX, float isoY) {
		return new Vector2((isoX - isoY) * TileWidth / 2,
						   (isoX + isoY) * TileHeight / 2);
	}

	/// <summary>
	/// Returns the position that represents the tile's origin. As isometric origin based, each x value spans for 2 grids in cartesian
	/// </summary>
	/// <param name="cartesianX">Unclamped original X value (cartesian)</param>
	/// <param name="cartesianY">Unclamped original Y value (cartesian)</param>
	public static Vector2 SnapToGrid(float cartesianX, float cartesianY, PlaceableTemplate template, bool? mirrorOverride = null, bool enableSnapping = true) {
		float resultX, resultY;
		switch (template.SnapType) {
			case SnapType.None:
				resultX = cartesianX;
				resultY = cartesianY;
				break;
			case SnapType.Edge:
				// Edge rounds to the nearest multiple of the tile size: x 200 gives
				// floor(269.5/139) = 1, so 139.
				resultX = Mathf.Floor((cartesianX + TileWidth / 2) / TileWidth) * TileWidth;
				resultY = Mathf.Floor((cartesianY + TileHeight / 2) / TileHeight) * TileHeight;
				break;
			case SnapType.Corner:
			case SnapType.Center:
				// Corner and Center take the middle of the cell holding the point, plus 0.1: x 200
				// gives 139 + 69.5 + 0.1 = 208.6.
				resultX = 0.1f + Mathf.Floor((cartesianX) / TileWidth) * TileWidth + TileWidth / 2;
				resultY = 0.1f + Mathf.Floor((cartesianY) / TileHeight) * TileHeight + TileHeight / 2;
				break;
			case SnapType.EdgeOrCorner:
				var origin = new Vector2(cartesianX, cartesianY);
				var potentialEdge = new Vector2(Mathf.Floor((cartesianX + TileWidth / 2) / TileWidth) * TileWidth, Mathf.Floor((cartesianY + TileHeight / 2) / TileHeight) * TileHeight);
				var potentialCorner = new Vector2(Mathf.Floor(cartesianX / TileWidth) * TileWidth + TileWidth / 2, Mathf.Floor(cartesianY / TileHeight) * TileHeight + TileHeight / 2);
				// Each candidate is tested with its own snap type and moved a tile toward the raw
				// point if its parity is wrong. The closer one then wins, ties go to the corner,
				// and only the corner gets the 0.1 added.
				if (enableSnapping && _IsMisaligned((int)potentialEdge.x, (int)potentialEdge.y, template, mirrorOverride, SnapType.Edge)) {
					_Transpose(ref potentialEdge.x, ref potentialEdge.y, cartesianX, cartesianY);
					// move it 0.01 up to avoid overlapping with the corner
					potentialEdge.y += 0.01f;
				}
				if (enableSnapping && _IsMisaligned((int)potentialCorner.x, (int)potentialCorner.y, template, mirrorOverride, SnapType.Corner)) {
					_Transpose(ref potentialCorner.x, ref potentialCorner.y, cartesianX, cartesianY);
					potentialCorner.y += 0.01f;
				}
				if ((potentialEdge - origin).sqrMagnitude <
				    (potentialCorner - origin).sqrMagnitude) {
					resultX = potentialEdge.x;
					resultY = potentialEdge.y;
				} else {
					resultX = 0.1f + potentialCorner.x;
					resultY = 0.1f + potentialCorner.y;
				}
				break;
			default:
				throw new NotSupportedException("Unknown PlacementType");
		}
		// With snap left null this check uses template.SnapType. None and EdgeOrCorner match no case,
		// so they are never moved here.
		if (enableSnapping && _IsMisaligned((int)resultX, (int)resultY, template, mirrorOverride)) {
			_Transpose(ref resultX, ref resultY, cartesianX, cartesianY);
			resultY += 0.01f;
		}
		return new Vector2(AngleMath.RoundToHalf(resultX), AngleMath.RoundToHalf(resultY));
	}

	/// <summary>
	/// Each orientation has fixed Euler angles, and each Up case negates the x and z angles of its
	/// Down case. Camera and any unlisted value give no rotation.
	/// </summary>
	public static Quaternion GetTextOrientationRotation(TextOrientation textOrientation) {
		switch (textOrientation) {
			case TextOrientation.IsoDownWall:	
				return Quaternion.Euler(28f, -49f, -28f);
			case TextOrientation.IsoDownFloor:
				return Quaternion.Euler(-56f, -10f, -40.5f);
			case TextOrientation.IsoUpWall:
				return Quaternion.Euler(-28f, -49f, 28f);
			case TextOrientation.IsoUpFloor:
				return Quaternion.Euler(56f, -10f, 40.5f);
			case TextOrientation.Camera:
			default:
				return Quaternion.Euler(0, 0, 0);
		}
	}

	/// <summary>
	/// Inputs are truncated to int. Because 139 and 77 are odd, a snapped edge k*139 has the same
	/// parity as k, so these checks compare tile-index parity. X and Y are made non-negative because
	/// C# % keeps the dividend's sign (-3 % 2 is -1).
	/// </summary>
	private static bool _IsMisaligned(int cartesianX, int cartesianY, PlaceableTemplate template, bool? mirrorOverride = null, SnapType? snap = null) {
		cartesianX = Mathf.Abs(cartesianX);
		cartesianY = Mathf.Abs(cartesianY);
		var result = false;
		// mirrorOverride replaces template.Mirror when given, and mirroring inverts the Edge rule.
		// Any snap type other than Edge, Corner and Center is never misaligned.
		var mirror = mirrorOverride ?? template.Mirror;
		var snapType = snap ?? template.SnapType;
		switch (snapType) {
			case SnapType.Edge:
				if ((mirror && cartesianX % 2 != cartesianY % 2) || (!mirror && cartesianX % 2 == cartesianY % 2)) {
					result = true;
				}
				break;
			case SnapType.Corner:
				if (cartesianX % 2 != cartesianY % 2) {
					result = true;
				}
				break;
			case SnapType.Center:
				if (cartesianX % 2 == cartesianY % 2) {
					result = true;
				}
				break;
		}
		return result;
	}

	/// <summary>
	/// Moves the snapped point one tile toward the raw point along the axis where they are farther
	/// apart, using x on a tie. Snapped (139,77) with raw (150,20) gives dx 11 and dy -57, so y
	/// becomes 0.
	/// </summary>
	private static void _Transpose(ref float cartesianX, ref float cartesianY, float originRawX, float originRawY) {
		var diffX = originRawX - cartesianX;
		var diffY = originRawY - cartesianY;
		
		if (Math.Abs(diffY) > Math.Abs(diffX)) {
			//above
			if (diffY < 0) {
				cartesianY -= TileHeight;
			} else {  //below
				cartesianY += TileHeight;
			}
		} else {
			//left
			if (diffX < 0) {
				cartesianX -= TileWidth;
			} else {  //right
				cartesianX += TileWidth;
			}
		}
	}


	/// <param name="cartesianX">Unclamped original X value (cartesian)</param>
	/// <param name="cartesianY">Unclamped original Y value (cartesian)</param>
	public static float CalculateDepth(float cartesianX, float cartesianY, Vector2? position, PlaceableTemplate template, out Vector2 displacedPosition, bool snapStacking = true, bool? mirrorOverride = null, bool considerStacking = true) {
		// Starting at float.MinValue lets Mathf.Max keep the plain depth unless stacking finds
		// something higher.
		var stackingOffset = float.MinValue;
		bool mirror = mirrorOverride ?? template.Mirror;
		displacedPosition = Vector2.zero;
		if (considerStacking && position != null && template.StackingInfo != null) {
			stackingOffset = _HandleStacking((Vector2) position, template, snapStacking, out displacedPosition);
		}
		float x = mirror ? cartesianX + template.CornerOffset.x : cartesianX - template.CornerOffset.x;
		float y = cartesianY + template.CornerOffset.y;
		var off = ToIsometric(x, y);
		// Depth grows with y and falls with x. After the corner offset, (0,77) is iso (1,1) and
		// gives (77+139)/100 = 2.16, while (139,0) is iso (1,-1) and gives -0.62, both plus
		// DrawingOffset.z.
		return Mathf.Max((off.x * TileHeight + off.y * TileWidth) / 100 + template.DrawingOffset.z, stackingOffset);
	}

	/// <summary>
	/// position receives the snapped point before the drawing offset, and that point, not the drawn
	/// one, is the stacking origin.
	/// </summary>
	public static Vector3 ComputeDrawPosition(float cartesianX, float cartesianY, PlaceableTemplate template, out Vector2 position, out Vector2 displacedPosition, bool? mirrorOverride = null, bool considerStacking = true) {
		var origin = SnapToGrid(cartesianX, cartesianY, template, mirrorOverride);
		position = origin;
		bool mirror = mirrorOverride ?? template.Mirror;
		var pos = PlacementOffsetMath.ComputeFlippedOffsetPoint(origin.x, origin.y, template.DrawingOffset.x, template.DrawingOffset.y, mirror);
		var depth = CalculateDepth(pos.x, pos.y, origin, template, out displacedPosition, true, mirrorOverride, considerStacking);
		return new Vector3(pos.x, pos.y, depth);
	}

	private static float _HandleStacking(Vector2 origin, PlaceableTemplate template, bool snapPosition, out Vector2 displacedPosition) {
		float result = float.MinValue;
		displacedPosition = Vector2.zero;
		if (template.StackingInfo != null) {
			foreach (var stackingInfo in template.StackingInfo) {
				var ingameLocation = _GetRelativeStackingLocation(origin, template, stackingInfo);
				// Lookups need exact Vector2 key equality, so the location is snapped onto the
				// grid when snapPosition is set. Snapping here uses template.Mirror.
				var snapped = snapPosition ? SnapToGrid(ingameLocation.x, ingameLocation.y, template, null) : ingameLocation;
				// Every index is searched. A hit needs the exact key, a name containing
				// PlaceableName in any case, and a z above the best so far, so the highest match
				// wins and displacedPosition comes from it when the template blocks line of sight.
				foreach (Dictionary<Vector2, Placeable> dictionary in PlacementController.positionIndexes) {
					if (!dictionary.ContainsKey(snapped) || !dictionary[snapped].Name.ToLowerInvariant().Contains(stackingInfo.PlaceableName.ToLowerInvariant()) ||
					    !(dictionary[snapped].Position.z > result)) continue;
					result = dictionary[snapped].Position.z;
					if (template.BlocksLineOfSight) {
						displacedPosition = origin - snapped + dictionary[snapped].VisibilityColliderStackingOffset;
					}
				}
			}
			// This is added even when nothing matched. float.MinValue plus 1.5 rounds back to
			// float.MinValue, so an empty search still leaves the depth unchanged.
			result += 1.5f;
		}
		return result;
	}

	private static Vector2 _GetRelativeStackingLocation(Vector2 origin, PlaceableTemplate template, StackingInfo stackingInfo) {
		// A mirrored template swaps the iso components of each relative position.
		var iso = template.Mirror ? new Vector2(stackingInfo.RelativeIsoPosition.y, stackingInfo.RelativeIsoPosition.x) : stackingInfo.RelativeIsoPosition;
		var result = ToIsometric(origin.x, origin.y) + iso * StackStep;
		return FromIsometric(result.x, result.y);
	}

	
	public static Vector2 GetStackingOffset(Vector2 origin, PlaceableTemplate template) {
		// Only the displacement is wanted, and the stacking height is discarded.
		_HandleStacking(origin, template, true, out var displacement);
		return displacement;
	}
}
