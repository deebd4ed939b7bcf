/*
 * Loads six cursor textures once and switches the hardware cursor to one of them by enum value.
 * The static constructor picks the Mac texture set at half hotspot scale on the macOS player, and
 * the normal set elsewhere. It runs before the first SetCursor call, so the textures and scale are
 * ready whenever a cursor is set. Enum values without a case throw.
 */
using UnityEngine;

public class CursorManager
{
	private static Texture2D grabCursor;
	private static Texture2D linkCursor;
	private static Texture2D waitCursor;
	private static Texture2D arrowCursor;
	private static Texture2D arrowPlusCursor;
	private static Texture2D arrowMinusCursor;
	/// <summary>
	/// Multiplies the hotspot offsets: 1 normally, 0.5 on macOS, so the grab hotspot (10,10)
	/// becomes (5,5).
	/// </summary>
	private static float scale;

	static CursorManager()
	{
		scale = 1f;
		// Only the macOS standalone player matches, so the macOS editor uses the normal set.
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			scale = 0.5f;
			grabCursor = Resources.Load("Cursors/Mac/GrabHand") as Texture2D;
			linkCursor = Resources.Load("Cursors/Mac/LinkHand") as Texture2D;
			waitCursor = Resources.Load("Cursors/Mac/Wait") as Texture2D;
			arrowCursor = Resources.Load("Cursors/Mac/Arrow") as Texture2D;
			arrowPlusCursor = Resources.Load("Cursors/Mac/ArrowPlus") as Texture2D;
			arrowMinusCursor = Resources.Load("Cursors/Mac/ArrowMinus") as Texture2D;
		}
		else
		{
			grabCursor = Resources.Load("Cursors/Normal/GrabHand") as Texture2D;
			linkCursor = Resources.Load("Cursors/Normal/LinkHand") as Texture2D;
			waitCursor = Resources.Load("Cursors/Normal/Wait") as Texture2D;
			arrowCursor = Resources.Load("Cursors/Normal/Arrow") as Texture2D;
			arrowPlusCursor = Resources.Load("Cursors/Normal/ArrowPlus") as Texture2D;
			arrowMinusCursor = Resources.Load("Cursors/Normal/ArrowMinus") as Texture2D;
		}
	}

	public static void SetCursor(Model.Enums.CursorType cursorType)
	{
		switch (cursorType)
		{
		case Model.Enums.CursorType.Normal:
			// The arrow cursors use a top-left hotspot, which needs no scaling.
			Cursor.SetCursor(arrowCursor, Vector2.zero, CursorMode.Auto);
			return;
		case Model.Enums.CursorType.ArrowPlus:
			Cursor.SetCursor(arrowPlusCursor, Vector2.zero, CursorMode.Auto);
			return;
		case Model.Enums.CursorType.ArrowMinus:
			Cursor.SetCursor(arrowMinusCursor, Vector2.zero, CursorMode.Auto);
			return;
		case Model.Enums.CursorType.Grab:
			Cursor.SetCursor(grabCursor, new Vector2(10f * scale, 10f * scale), CursorMode.Auto);
			return;
		case Model.Enums.CursorType.Link:
			// The link hotspot shifts only horizontally: x is 4 (2 on macOS) and y stays 0.
			Cursor.SetCursor(linkCursor, new Vector2(4f * scale, 0f), CursorMode.Auto);
			return;
		case Model.Enums.CursorType.Wait:
			Cursor.SetCursor(waitCursor, new Vector2(10f * scale, 10f * scale), CursorMode.Auto);
			return;
		default:
			throw new System.NotImplementedException("Type not implemented in CursorHelper.SetCursor");
		}
	}
}
