// Stand-in for MarkLight's layout value types (ElementSize, ElementMargin and their enums), SpriteAsset.
namespace MarkLight
{
    /// <summary>
    /// Only pixels and percents exist here, unlike MarkLight, whose unit enum also has an
    /// element-based unit.
    /// </summary>
    public enum ElementSizeUnit { Pixels, Percents }

    public enum ElementAlignment { Center, Left, Top, Right, Bottom }

    public enum AdjustToText { None, Width, Height, Both }

    public class ElementSize
    {
        public float Value { get; set; }
        public ElementSizeUnit Unit { get; set; }

        public ElementSize() { }

        public ElementSize(float pixels) : this(pixels, ElementSizeUnit.Pixels) { }

        public ElementSize(float value, ElementSizeUnit unit)
        {
            Value = value;
            Unit = unit;
        }

        public float Pixels
        {
            get { return Unit == ElementSizeUnit.Pixels ? Value : 0f; }
            set { Value = value; Unit = ElementSizeUnit.Pixels; }
        }

        // Size in pixels within a parent of the given size (percents are fractions: 1 = 100%).
        internal float Resolve(float parentSize)
        {
            return Unit == ElementSizeUnit.Percents ? Value * parentSize : Value;
        }

        public static implicit operator ElementSize(float pixels) => new ElementSize(pixels);
        public static implicit operator ElementSize(int pixels) => new ElementSize(pixels);
    }

    public class ElementMargin
    {
        public ElementSize Left { get; set; }
        public ElementSize Top { get; set; }
        public ElementSize Right { get; set; }
        public ElementSize Bottom { get; set; }

        public ElementMargin(float margin) : this(margin, margin, margin, margin) { }

        public ElementMargin(float left, float top, float right, float bottom)
            : this(new ElementSize(left), new ElementSize(top), new ElementSize(right), new ElementSize(bottom)) { }

        public ElementMargin(ElementSize left, ElementSize top, ElementSize right, ElementSize bottom)
        {
            Left = left ?? new ElementSize();
            Top = top ?? new ElementSize();
            Right = right ?? new ElementSize();
            Bottom = bottom ?? new ElementSize();
        }
    }

    public class SpriteAsset { }
}
