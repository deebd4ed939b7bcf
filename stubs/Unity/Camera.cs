// Stand-in for the engine's camera: orthographic projection between screen and world; rendering fills the target with the background colour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Constructed cameras are kept in a static list; allCameras drops destroyed cameras and
    /// returns the active, enabled ones. Points map through the normalized rect scaled to the
    /// target texture or the screen, with half extents of orthographicSize times aspect, so every
    /// camera acts as orthographic.
    /// </summary>
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        float? fixedAspect;

        public Camera() { cameras.Add(this); }

        public static Camera[] allCameras
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                return cameras.Where(c => c.isActiveAndEnabled).ToArray();
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        Vector2 Target => targetTexture != null ? new Vector2(targetTexture.width, targetTexture.height) : new Vector2(Screen.width, Screen.height);

        public Rect pixelRect
        {
            get
            {
                var t = Target;
                float x0 = Mathf.Clamp01(rect.xMin), y0 = Mathf.Clamp01(rect.yMin);
                return new Rect(x0 * t.x, y0 * t.y, (Mathf.Clamp01(rect.xMax) - x0) * t.x, (Mathf.Clamp01(rect.yMax) - y0) * t.y);
            }
            set { var t = Target; rect = new Rect(value.x / t.x, value.y / t.y, value.width / t.x, value.height / t.y); }
        }

        public float aspect
        {
            get { var r = pixelRect; return fixedAspect ?? (r.height > 0 ? r.width / r.height : 1f); }
            set => fixedAspect = value;
        }

        Vector2 Half => new Vector2(orthographicSize * aspect, orthographicSize);
        static float Safe(float v) => v != 0 ? v : 1f;

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / Safe(r.width), (position.y - r.y) / Safe(r.height), position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var v = ScreenToViewportPoint(position);
            var h = Half;
            return transform.position + transform.rotation * new Vector3((v.x * 2f - 1f) * h.x, (v.y * 2f - 1f) * h.y, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var h = Half;
            var r = pixelRect;
            return new Vector3(r.x + (l.x / Safe(h.x) + 1f) / 2f * r.width, r.y + (l.y / Safe(h.y) + 1f) / 2f * r.height, l.z);
        }

        public void Render() => targetTexture?.Fill(backgroundColor);
        public void RenderDontRestore() => Render();
    }
}
