// Stand-in for MarkLight's view fields (ViewField<T> and the _xxx field types).
using System;
using System.Globalization;
using UnityEngine;

namespace MarkLight
{
    /// <summary>
    /// Holds a view's field value: Value stores it, raises ValueSet and then tells the owning view
    /// the field's name, while DirectValue stores it silently. SetObject converts loosely typed
    /// input (enum names, numbers to ElementSize, IConvertible values) before passing it through
    /// Value.
    /// </summary>
    public abstract class ViewFieldBase
    {
        internal View Owner;
        internal string Name;

        public abstract object ObjectValue { get; }

        internal abstract void SetObject(object value);

        internal static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum && value is string s) return Enum.Parse(type, s, true);
            if (type == typeof(ElementSize)) return new ElementSize(System.Convert.ToSingle(value, CultureInfo.InvariantCulture));
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            return value;
        }
    }

    public class ViewField<T> : ViewFieldBase
    {
        T _value;

        public event EventHandler ValueSet;

        public T DirectValue
        {
            get { return _value; }
            set { _value = value; }
        }

        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;
                ValueSet?.Invoke(this, EventArgs.Empty);
                Owner?.OnFieldSet(Name);
            }
        }

        public override object ObjectValue => _value;

        internal override void SetObject(object value)
        {
            Value = value == null ? default(T) : (T)Convert(value, typeof(T));
        }

        public static implicit operator T(ViewField<T> field)
        {
            return field.Value;
        }
    }

    public class _string : ViewField<string> { }
    public class _bool : ViewField<bool> { }
    public class _int : ViewField<int> { }
    public class _float : ViewField<float> { }
    public class _object : ViewField<object> { }
    public class _Color : ViewField<Color> { }
    public class _Vector3 : ViewField<Vector3> { }
    public class _Quaternion : ViewField<Quaternion> { }
    public class _Font : ViewField<Font> { }
    public class _SpriteAsset : ViewField<SpriteAsset> { }
    public class _ElementSize : ViewField<ElementSize>
    {
        public _ElementSize() { DirectValue = new ElementSize(); }
    }

    public class _ElementMargin : ViewField<ElementMargin>
    {
        public _ElementMargin() { DirectValue = new ElementMargin(0); }
    }
    public class _AdjustToText : ViewField<AdjustToText> { }
    public class _HorizontalWrapMode : ViewField<HorizontalWrapMode> { }
    public class _VerticalWrapMode : ViewField<VerticalWrapMode> { }
    public class _IObservableList : ViewField<IObservableList> { }
}
