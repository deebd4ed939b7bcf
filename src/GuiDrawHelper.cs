/*
 * Draws immediate-mode GUI shapes from one-pixel textures. Rectangles and borders stretch a cached
 * white pixel tinted through GUI.color. Lines rotate the GUI matrix about their start point and
 * draw a horizontal strip. Two helpers turn a pair of screen points into a GUI rectangle or into
 * viewport-space Bounds. The textures are static and shared by every caller.
 */
using UnityEngine;

public static class GuiDrawHelper {
	private static Texture2D _DrawBoxTexture;
	private static Texture2D _LineTex;
	private static Color c_lastSavedDrawingColor;

	public static Texture2D WhitePixel {
		get {
			if (_DrawBoxTexture == null) {
				_DrawBoxTexture = new Texture2D(1, 1);
				_DrawBoxTexture.SetPixel(0, 0, Color.white);
				_DrawBoxTexture.Apply();
			}
			return _DrawBoxTexture;
		}
	}

	/// <summary>
	/// The four strips of strokeSize lie inside rect, so the border never extends past it.
	/// </summary>
	public static void DrawBorder(Rect rect, float strokeSize, Color color) {
		DrawRect(new Rect(rect.xMin, rect.yMin, rect.width, strokeSize), color);
		DrawRect(new Rect(rect.xMin, rect.yMin, strokeSize, rect.height), color);
		DrawRect(new Rect(rect.xMax - strokeSize, rect.yMin, strokeSize, rect.height), color);
		DrawRect(new Rect(rect.xMin, rect.yMax - strokeSize, rect.width, strokeSize), color);
	}

	/// <summary>
	/// GUI.color is reset to white afterwards, not to its earlier value, so a caller that draws
	/// tinted content next must set it again.
	/// </summary>
	public static void DrawRect(Rect rect, Color color) {
		GUI.color = color;
		GUI.DrawTexture(rect, WhitePixel);
		GUI.color = Color.white;
	}

	/// <summary>
	/// Screen points count y up from the bottom and GUI counts it down from the top, so y is
	/// flipped first; Min and Max then let the points come in any order. With Screen.height 1080,
	/// (100,900) and (300,700) give x 100 to 300 and y 180 to 380.
	/// </summary>
	public static Rect ScreenToGuiRect(Vector3 screenPosition1, Vector3 screenPosition2) {
		screenPosition1.y = Screen.height - screenPosition1.y;
		screenPosition2.y = Screen.height - screenPosition2.y;
		Vector3 topLeft = Vector3.Min(screenPosition1, screenPosition2);
		Vector3 bottomRight = Vector3.Max(screenPosition1, screenPosition2);
		return Rect.MinMaxRect(topLeft.x, topLeft.y, bottomRight.x, bottomRight.y);
	}

	public static Bounds ViewportToBounds(Camera camera, Vector3 screenPosition1, Vector3 screenPosition2) {
		Vector3 p1 = camera.ScreenToViewportPoint(screenPosition1);
		Vector3 p2 = camera.ScreenToViewportPoint(screenPosition2);
		Vector3 topLeft = Vector3.Min(p1, p2);
		Vector3 bottomRight = Vector3.Max(p1, p2);
		topLeft.z = camera.nearClipPlane;
		bottomRight.z = camera.farClipPlane;
		var bounds = new Bounds();
		bounds.SetMinMax(topLeft, bottomRight);
		return bounds;
	}

	public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color) {
		DrawLine(pointA, pointB, color, 1);
	}

	public static void DrawLine(Vector2 pointA, Vector2 pointB, Color color, int lineWidth) {
		// Only one texture is cached, for the last color. Alternating colors builds a new texture
		// on every call, and the one it replaces is destroyed.
		if (_LineTex == null || c_lastSavedDrawingColor != color) {
			c_lastSavedDrawingColor = color;
			if (_LineTex != null) Object.Destroy(_LineTex);
			_LineTex = new Texture2D(1, 1);
			_LineTex.SetPixel(0, 0, c_lastSavedDrawingColor);
			_LineTex.wrapMode = TextureWrapMode.Repeat;
			_LineTex.Apply();
		}
		DrawTexturedLine(pointA, pointB, _LineTex, lineWidth);
	}

	public static void DrawTexturedLine(Vector2 pointA, Vector2 pointB, Texture2D lineTexture, int lineWidth) {
		if (pointA == pointB) return;
		Vector2 difference = pointB - pointA;
		// Atan spans only -90 to 90 degrees, so 180 is added for leftward lines. A vertical line
		// divides by zero in float, giving an angle of 90 or -90 rather than an exception.
		float angle = 180 / Mathf.PI * Mathf.Atan(difference.y / difference.x);
		if (difference.x < 0f) angle += 180f;
		if (lineWidth < 1) lineWidth = 1;
		// lineWidth / 2 is integer division done before Ceil, so width 3 gives offset 1 and width
		// 4 gives 2.
		int offsetY = (int) Mathf.Ceil(lineWidth / 2);
		GUIUtility.RotateAroundPivot(angle, pointA);
		GUI.DrawTexture(new Rect(pointA.x, pointA.y - offsetY, difference.magnitude, lineWidth), lineTexture);
		// This undoes the first rotation; without it everything drawn later in the same GUI pass
		// would stay rotated.
		GUIUtility.RotateAroundPivot(-angle, pointA);
	}

	public static void DrawLine(Vector2 pointA, Vector2 pointB, Texture2D lineTexture) {
		DrawLine(pointA, pointB, lineTexture, 1);
	}

	public static void DrawLine(Vector2 pointA, Vector2 pointB, Texture2D lineTexture, int lineWidth) {
		if (pointA == pointB) return;
		Vector2  difference =  pointB  - pointA;
		float angle = 180 / Mathf.PI * Mathf.Atan(difference.y / difference.x);
		if (difference.x < 0f) angle += 180f;
		if (lineWidth < 1) lineWidth = 1;
		int offsetY = (int) Mathf.Ceil(lineWidth / 2);
		Rect drawingSpace = new Rect(pointA.x, pointA.y - offsetY, Vector2.Distance(pointA, pointB), lineWidth);
		GUIUtility.RotateAroundPivot(angle, pointA);
		GUI.BeginGroup(drawingSpace);
		int width = Mathf.RoundToInt(drawingSpace.width);
		int height = Mathf.RoundToInt(drawingSpace.height);
		// The group clips the last tile, so a 100-pixel line with a 32-pixel-wide texture draws at
		// x 0, 32, 64 and 96.
		for (int y = 0; y < height; y += lineTexture.height)
			for (int x = 0; x < width; x += lineTexture.width) GUI.DrawTexture(new Rect(x, y, lineTexture.width, lineTexture.height), lineTexture);
		GUI.EndGroup();
		GUIUtility.RotateAroundPivot(-angle, pointA);
	}
}
