/*
 * Drives the orthographic CanvasCamera that shows the map inside DrawingArea and keeps it in step
 * with two scrollbars. On each frame, Update fits the camera viewport to the layout and handles
 * panning by middle-button or multi-touch drag. It also handles zoom by Ctrl with a key or the
 * wheel, and scrolling by the wheel. It then moves the camera from the scrollbars if they changed,
 * clamps its size and position to the map, and writes the camera state back into the scrollbars
 * and the static ZoomLevel. World x runs from 0 to ZoomWidth and world y from -ZoomHeight up to 0,
 * so the map lies below the origin.
 */
using System;
using System.Linq;

using MarkLight;
using MarkLight.Views.UI;

using Model.Enums;

using UnityEngine;

namespace View.Views
{
    public class MapCanvasScrollView : UIView
    {
        /// <summary>
        /// Scrollbar values as they stood at the end of the previous Update. A difference at the
        /// next Update means the bars were moved since then, so the camera follows them instead of
        /// the reverse.
        /// </summary>
        private _float _lastHorizontalScrollPosition = new _float();
        private _float _lastVerticalScrollPosition = new _float();

        public Region DrawingArea;
        public Region BottomRegion;
        
        public Scrollbar VerticalScrollbar;
        public Scrollbar HorizontalScrollbar;
        public Scrollbar ScrollbarPlay;

        /// <summary>
        /// X limits keep the view's half-width, which is the ortho size times the aspect, away from
        /// each map edge. Example: ZoomWidth 2000, size 250 and aspect 1.5 give x between 375 and
        /// 1625.
        /// </summary>
        private float _cameraMinPositionX => _canvasCamera.orthographicSize * _canvasCamera.aspect;
        private float _cameraMaxPositionX => (float)_settingsViewModel.ZoomWidth - (_canvasCamera.orthographicSize * _canvasCamera.aspect);

        /// <summary>
        /// Y limits are negative because the map extends downward from y 0, so the highest allowed
        /// centre is -size.
        /// </summary>
        private float _cameraMinPositionY => -(float)_settingsViewModel.ZoomHeight + _canvasCamera.orthographicSize;
        private float _cameraMaxPositionY => -_canvasCamera.orthographicSize;

        /// <summary>
        /// If the map is too small to fill the view at the 1:1 size, the minimum collapses to the
        /// maximum and zoom is fixed.
        /// </summary>
        private float _cameraMinSize => Mathf.Min(_cameraIdealMinSize, _cameraMaxSize);
        /// <summary>
        /// Ortho size at which the viewport's pixel height, ActualHeight times ScaleFactor, equals
        /// twice the size, which is one world unit per screen pixel. It is the closest zoom allowed
        /// and the 100 reference for ZoomLevel.
        /// </summary>
        private float _cameraIdealMinSize => DrawingArea.ActualHeight * DpiScaling.ScaleFactor / 2;
        /// <summary>
        /// Largest size whose view still fits inside the map on both axes. Example: ZoomWidth 2000,
        /// ZoomHeight 1000 and aspect 1.5 give min(500, 666.7) = 500.
        /// </summary>
        private float _cameraMaxSize => Mathf.Min((float)_settingsViewModel.ZoomHeight / 2, ((float)_settingsViewModel.ZoomWidth / 2) / _canvasCamera.aspect);

        /// <summary>
        /// While true, Update forces a huge size each frame so that the clamp zooms fully out.
        /// </summary>
        private bool _canvasCameraInitiating = true;
        private Camera _canvasCamera = null;
        private float _canvasCameraInitiationFramesWaited = 0;
        /// <summary>
        /// Set by SanityCheckCameraSizeAndPosition when the zoom range had collapsed to a single
        /// value on the previous frame.
        /// </summary>
        private bool _lastFrameWasOverZoomed = false;

        /// <summary>
        /// World point under the cursor after last frame's pan, so the next drag delta counts only
        /// new mouse motion.
        /// </summary>
        private Vector3 _lastMouseWorldPosition = Vector3.zero;

        private MapSettingsController _settingsViewModel = null;

        private bool _cursorIsGrab = false;

        private int _lastRightMargin = 0;

        public _Color TextureTint = new _Color();

        public static MapCanvasScrollView Instance { get; private set; }
        /// <summary>
        /// When true, Update stops writing the viewport rect, though the map is still refitted to
        /// the camera's current aspect.
        /// </summary>
        public bool FreezeCameraRect { get; internal set; }

        private SpriteAsset _playScrollbarHandle = null;
        private SpriteAsset _normalScrollbarHandle = null;

        /// <summary>
        /// Update writes ZoomLevel on every frame as a percentage. Update reads RightMargin and
        /// applies it to Margin only when it changes.
        /// </summary>
        public static int ZoomLevel = 0;
        public static int RightMargin = 0;

        public static event EventHandler ZoomLevelChanged;

        public override void Initialize()
        {
            // First throws if no camera named CanvasCamera exists.
            _canvasCamera = Camera.allCameras.First(x => x.name == "CanvasCamera");

            _settingsViewModel = AppBootstrap.Session;
            _settingsViewModel.MapSizeX.ValueSet += MapSettingsChanged;
            _settingsViewModel.MapSizeY.ValueSet += MapSettingsChanged;
            _settingsViewModel.IsLocked.ValueSet += PlayModeChanged;
            
            SetValue("TextureTint", AppBootstrap.Session.MapTint);
            _canvasCamera.backgroundColor = (Color)_settingsViewModel.MapColor;

            // Both handle sprites are cached before PlayModeChanged swaps them, so the normal
            // sprite can be restored later.
            _normalScrollbarHandle = VerticalScrollbar.HandleImage.Value;
            _playScrollbarHandle = ScrollbarPlay.HandleImage.Value;

            Instance = this;

            base.Initialize();
        }

        private void PlayModeChanged(object sender, EventArgs e)
        {
            SetValue("TextureTint", AppBootstrap.Session.MapTint);

            // IsLocked selects the play sprite for both scrollbars, and unlocking restores the
            // cached normal sprite.
            VerticalScrollbar.HandleImage.Value = (bool)AppBootstrap.Session.IsLocked ? _playScrollbarHandle : _normalScrollbarHandle;
            HorizontalScrollbar.HandleImage.Value = (bool)AppBootstrap.Session.IsLocked ? _playScrollbarHandle : _normalScrollbarHandle;
        }

        public void Update()
        {
            if (RightMargin != _lastRightMargin)
            {
                Margin.Value = new ElementMargin(0, 0, RightMargin, 0);
                _lastRightMargin = RightMargin;
            }

            ElementMargin parentMargin = ((UIView)LayoutParent).Margin.Value;
            float verticalOffset = BottomRegion.ActualHeight + parentMargin.Bottom.Value;
            // Builds the viewport rect in normalized screen units by dividing layout sizes by the
            // screen size in layout units, which is pixels over ScaleFactor. The bottom edge sits
            // above BottomRegion and the parent's bottom margin.
            Rect newCameraRect = new Rect(parentMargin.Left.Value / (Screen.width / DpiScaling.ScaleFactor),
                verticalOffset / (Screen.height / DpiScaling.ScaleFactor),
                DrawingArea.ActualWidth / (Screen.width / DpiScaling.ScaleFactor),
                DrawingArea.ActualHeight / (Screen.height / DpiScaling.ScaleFactor));

            // The map is refitted to the camera aspect only when the wanted rect differs.
            // MapSettingsChanged forces this by setting an impossible rect.
            if (_canvasCamera.rect != newCameraRect)
            {
                if (!FreezeCameraRect)
                {
                    _canvasCamera.rect = newCameraRect;                    
                }

                _settingsViewModel.FitMapToAspectAlt(_canvasCamera.aspect);
            }

            // Holding the middle button or touching with two or more fingers pans the world. The
            // grab cursor is reset as soon as neither is true.
            bool worldDragging = Input.GetMouseButton(2) || Input.touchCount > 1;
            if (!worldDragging && _cursorIsGrab)
            {
                CursorManager.SetCursor(CursorType.Normal);
                _cursorIsGrab = false;
            }

            if (ModifierKeyInput.IsCtrlOrCommandHeld())
            {
                // GetKey is true on every frame the key is held, so holding Ctrl+plus keeps
                // zooming by 10% per frame until the clamp stops it.
                if (Input.GetKey(KeyCode.Plus) || Input.GetKey(KeyCode.KeypadPlus))
                {
                    ZoomIn();
                }
                else if (Input.GetKey(KeyCode.Minus) || Input.GetKey(KeyCode.KeypadMinus))
                {
                    ZoomOut();
                }
            }

            // Taken before any pan or zoom this frame, so it is the cursor's world point under
            // last frame's camera position.
            Vector3 mouseWorldPosition = _canvasCamera.ScreenToWorldPoint(Input.mousePosition);

            if (ContainsMouse(Input.mousePosition))
            {
                Vector2 scrollDelta = Input.mouseScrollDelta;

                Vector3 dragDelta = Vector3.zero;
                if (worldDragging)
                {
                    // Moving the camera by minus the cursor's world motion keeps the grabbed map
                    // point under the cursor.
                    dragDelta = (mouseWorldPosition - _lastMouseWorldPosition);
                    _canvasCamera.transform.position -= dragDelta;

                    if (!_cursorIsGrab)
                    {
                        CursorManager.SetCursor(CursorType.Grab);
                    }

                    _cursorIsGrab = true;
                }
                else if (scrollDelta != Vector2.zero)
                {
                    if (ModifierKeyInput.IsCtrlOrCommandHeld())
                    {
                        // At a limit the zoom is skipped. Otherwise the anchor shift below would
                        // still move the camera, the clamp would restore the size, and the camera
                        // would keep the shift.
                        if (scrollDelta.y > 0 && _canvasCamera.orthographicSize != _cameraMinSize)
                        {
                            ZoomIn();
                        }
                        else if (scrollDelta.y < 0 && _canvasCamera.orthographicSize != _cameraMaxSize)
                        {
                            ZoomOut();
                        }

                        // Re-projecting the same screen point after the size change, then moving
                        // the camera by the difference, keeps the map point under the cursor
                        // fixed, so zoom centres on the cursor.
                        Vector3 newMouseWorldPosition = _canvasCamera.ScreenToWorldPoint(Input.mousePosition);
                        Vector3 worldDelta = mouseWorldPosition - newMouseWorldPosition;
                        if (worldDelta != Vector3.zero)
                        {
                            _canvasCamera.transform.position += worldDelta;
                        }

                        // From here on the bookkeeping uses the projection under the zoomed
                        // camera.
                        mouseWorldPosition = newMouseWorldPosition;
                    }
                    else if (scrollDelta.x != 0 || (scrollDelta.y != 0 && HorizontalScrollbar.ContainsMouse(Input.mousePosition)))
                    {
                        float delta;
                        // Vertical wheel motion over the horizontal scrollbar scrolls sideways
                        // when it outweighs any horizontal motion.
                        if (scrollDelta.y != 0 && HorizontalScrollbar.ContainsMouse(Input.mousePosition) && Math.Abs(scrollDelta.y) > Math.Abs(scrollDelta.x))
                        {
                            delta = scrollDelta.y;
                        }
                        else
                        {
                            delta = scrollDelta.x;
                        }

                        // Each notch moves by 5% of the handle size, so steps shrink as zooming in
                        // narrows the handle. Example: a handle of 0.375 gives 0.01875 per notch.
                        HorizontalScrollbar.Value.Value -= Math.Sign(delta) * 0.05f * (float)HorizontalScrollbar.HandleSize;

                        VerticalScrollbar.Value.Value = VerticalScrollbar.Value.Value;
                    }
                    else if (scrollDelta.y != 0)
                    {
                        HorizontalScrollbar.Value.Value = HorizontalScrollbar.Value.Value;

                        VerticalScrollbar.Value.Value += Math.Sign(scrollDelta.y) * 0.05f * (float)VerticalScrollbar.HandleSize;
                    }
                }

                // After a pan the camera has moved by -dragDelta, so mouseWorldPosition -
                // dragDelta is the cursor's world point under the new camera position.
                _lastMouseWorldPosition = mouseWorldPosition - dragDelta;
            }

            // Bar moves made since the last frame, by the wheel above or by dragging the bars,
            // place the camera here. Otherwise the camera state wins, and UpdateScrollBars
            // overwrites the bars.
            if (HorizontalScrollbar.Value.Value != _lastHorizontalScrollPosition || VerticalScrollbar.Value.Value != _lastVerticalScrollPosition)
            {
                _canvasCamera.transform.position = GetCameraPositionFromScrollValues(HorizontalScrollbar.Value.Value, VerticalScrollbar.Value.Value);
            }

            if (_canvasCameraInitiating)
            {
                // 1e11 is far past any map size, so the clamp yields the fully zoomed-out size.
                // The counter reaches 10 on the tenth frame, which ends this phase.
                _canvasCamera.orthographicSize = 1e11f;
                _canvasCameraInitiationFramesWaited++;
                _canvasCameraInitiating = _canvasCameraInitiationFramesWaited < 10;
            }
            
            // Clamping before UpdateScrollBars keeps the derived bar values within 0 to 1 whenever
            // the view is smaller than the map.
            SanityCheckCameraSizeAndPosition();

            UpdateScrollBars();

            UpdateZoomLevel();

            _lastHorizontalScrollPosition.Value = HorizontalScrollbar.Value.Value;
            _lastVerticalScrollPosition.Value = VerticalScrollbar.Value.Value;
        }

        private void ZoomIn() // Will *try* to zoom in
        {
            // 0.9 and 1.1111112, about 1/0.9, are near inverses, so one step in and one step out
            // return roughly to the start. Neither method clamps; SanityCheckCameraSizeAndPosition
            // does that.
            _canvasCamera.orthographicSize *= 0.9f;
        }

        private void ZoomOut() // Will *try* to zoom out
        {
            _canvasCamera.orthographicSize *= 1.1111112f;
        }

        public void ZoomAllTheWayOut()
        {
            // One slice gives the largest fitting size, placed at the left and top edges.
            PrepareForImageExport(1, 0, 0);
        }

        internal void PrepareForImageExport(int slices, int x, int y)
        {
            // The size is the fitting maximum divided by slices, so a grid of slices by slices
            // views covers that extent. The clamp below raises the size if it falls under the
            // minimum.
            _canvasCamera.orthographicSize = _cameraMaxSize / slices;

            int gridSize = slices - 1;
            // The grid index maps evenly onto scroll values: slices 3 and x 1 give 0.5. One slice
            // gives gridSize 0, which is special-cased to avoid dividing by zero.
            float saneHorizontalPosition = gridSize == 0 ? 0 : 1f / gridSize * x;
            float saneVerticalPosition = gridSize == 0 ? 0 : 1f / gridSize * y;
            // The vertical value is flipped so that row 0 is the top, since a scroll value of 1
            // puts the camera at the top.
            _canvasCamera.transform.position = GetCameraPositionFromScrollValues(saneHorizontalPosition, 1 - saneVerticalPosition);
            SanityCheckCameraSizeAndPosition();
            UpdateScrollBars();
            UpdateZoomLevel();
        }

        private void MapSettingsChanged(object sender, EventArgs e)
        {
            // No layout produces this rect, so the next Update sees a change and refits the map to
            // the aspect.
            _canvasCamera.rect = new Rect(1, 1, 1, 1);
        }

        private void CenterCamera()
        {
            _canvasCamera.transform.position = new Vector3(_cameraMaxPositionX / 2f, _cameraMinPositionY / 2f, -10000f);
        }

        /// <summary>
        /// Maps scroll values from 0 to 1 linearly onto the camera limits: 0 is left or bottom, and
        /// 1 is right or top. z stays 0 here until SanityCheckCameraSizeAndPosition sets it to
        /// -10000.
        /// </summary>
        private Vector3 GetCameraPositionFromScrollValues(float scrollX, float scrollY)
        {
            return new Vector3(
                _cameraMinPositionX + (_cameraMaxPositionX - _cameraMinPositionX) * scrollX,
                _cameraMinPositionY + (_cameraMaxPositionY - _cameraMinPositionY) * scrollY);
        }

        private void SanityCheckCameraSizeAndPosition()
        {
            // After a frame in which the zoom range collapsed, the size restarts at the 1:1 size
            // before clamping. When the range widens again, the camera returns toward 1:1 instead
            // of staying at the old maximum.
            if (_lastFrameWasOverZoomed)
            {
                _canvasCamera.orthographicSize = _cameraIdealMinSize;
            }
            _lastFrameWasOverZoomed = _cameraMinSize == _cameraMaxSize;

            _canvasCamera.orthographicSize = Mathf.Clamp(_canvasCamera.orthographicSize, _cameraMinSize, _cameraMaxSize);

            _canvasCamera.transform.position = new Vector3(
                Mathf.Clamp(_canvasCamera.transform.position.x, _cameraMinPositionX, _cameraMaxPositionX),
                Mathf.Clamp(_canvasCamera.transform.position.y, _cameraMinPositionY, _cameraMaxPositionY), -10000f);
        }

        private void UpdateScrollBars()
        {
            // The handle size is the visible fraction of the map width, and the value inverts
            // GetCameraPositionFromScrollValues. Example: ZoomWidth 2000, size 250, aspect 1.5 and
            // x 1000 give a handle of 0.375 and a value of 625 / 1250 = 0.5.
            HorizontalScrollbar.HandleSize.Value =
                _canvasCamera.orthographicSize * 2f * _canvasCamera.aspect / (float)_settingsViewModel.ZoomWidth;
            float horizontal = 0.5f;
            // When the view spans the whole width the divisor would be 0, so the value is fixed at
            // 0.5.
            if ((float)_settingsViewModel.ZoomWidth != _canvasCamera.orthographicSize * _canvasCamera.aspect * 2f)
            {
                horizontal =
                    (_canvasCamera.transform.position.x - (_canvasCamera.orthographicSize * _canvasCamera.aspect)) /
                    ((float)_settingsViewModel.ZoomWidth - (_canvasCamera.orthographicSize * _canvasCamera.aspect * 2f));
            }
            HorizontalScrollbar.Value.Value = horizontal;

            VerticalScrollbar.HandleSize.Value = _canvasCamera.orthographicSize * 2f / (float)_settingsViewModel.ZoomHeight;
            float vertical = 0.5f;
            if ((float)_settingsViewModel.ZoomHeight != _canvasCamera.orthographicSize * 2f)
            {
                // Flipped so that 1 is the top: y = -size gives 1, and y = -ZoomHeight + size
                // gives 0.
                vertical =
                    1 - ((-_canvasCamera.transform.position.y - _canvasCamera.orthographicSize) /
                    ((float)_settingsViewModel.ZoomHeight - (_canvasCamera.orthographicSize * 2f)));
            }
            VerticalScrollbar.Value.Value = vertical;
        }

        private void UpdateZoomLevel()
        {
            // Percentage of the 1:1 zoom: an ideal size of 400 with a current size of 800 gives
            // 50. The event fires on every call, whether or not the value changed.
            ZoomLevel = (int)Mathf.Round(100f * _cameraIdealMinSize / _canvasCamera.orthographicSize);
            ZoomLevelChanged?.Invoke(this, new EventArgs());
        }
    }
}
