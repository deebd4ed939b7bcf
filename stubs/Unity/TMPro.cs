// Stand-in for TextMesh Pro (TMPro): font assets and the text component's settings.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : Object { }

    public enum TextAlignmentOptions { Left = 513, Center = 514, Right = 516, Justified = 520 }

    public abstract class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; }
        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public bool enableAutoSizing { get; set; }
        public bool enableWordWrapping { get; set; } = true;
        public float wordWrappingRatios { get; set; } = 0.4f;
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.Left;
        public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
        /// <summary>
        /// Does nothing in this stub; TextMesh Pro's ForceMeshUpdate regenerates the text mesh at
        /// once.
        /// </summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false) { }
    }

    public class TextMeshPro : TMP_Text { }
}
