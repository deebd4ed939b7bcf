// Stand-in for the engine's UI components (UnityEngine.UI): Graphic, Image, ScrollRect, Scrollbar - state only.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform => gameObject.EnsureRect();
        internal override void OnAdded() => gameObject.EnsureRect();
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    /// <summary>
    /// Holds no value, size or direction here, unlike Unity's Scrollbar, which has all three.
    /// </summary>
    public class Scrollbar : MonoBehaviour { }

    public class ScrollRect : MonoBehaviour
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public bool inertia { get; set; } = true;
        public float decelerationRate { get; set; } = 0.135f;
        public float scrollSensitivity { get; set; } = 1f;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
    }
}
