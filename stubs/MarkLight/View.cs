// Stand-in for MarkLight's View and UIView base classes (fields, children, SetValue, plain layout).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

namespace MarkLight
{
    public class View : MonoBehaviour
    {
        [ChangeHandler("IsActiveChanged")]
        public _bool IsActive = new _bool { DirectValue = true };

        bool _fieldsCreated;
        bool _initializing;
        View _layoutParent;

        static readonly Dictionary<Type, FieldInfo[]> _publicFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, MethodInfo[]> _handlers = new Dictionary<string, MethodInfo[]>();

        public bool IsInitialized { get; private set; }

        public View LayoutParent
        {
            get
            {
                if (_layoutParent != null) return _layoutParent;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var view = t.GetComponent<View>();
                    if (view != null) return view;
                }
                return null;
            }
            set { _layoutParent = value; }
        }

        public virtual void Initialize() { }

        public virtual void Activate()
        {
            IsActive.DirectValue = true;
            gameObject.SetActive(true);
        }

        public virtual void Deactivate()
        {
            IsActive.DirectValue = false;
            gameObject.SetActive(false);
        }

        public virtual void LateUpdate() { }

        /// <summary>
        /// No layout is applied in this stub, since UIView does not override this. In MarkLight, by
        /// contrast, UIView updates its RectTransform from its size, alignment and margins.
        /// </summary>
        public virtual void LayoutChanged() { }

        /// <summary>
        /// Both binding methods do nothing here, unlike MarkLight, where they push view field
        /// values on to their bound fields.
        /// </summary>
        public void PropagateBindings() { }

        public void TryPropagateBindings() { }

        public View GetChild(int index)
        {
            return transform.GetChild(index).GetComponent<View>();
        }

        // Sets the field (or view field's Value) at a path such as "Label" or "Child.Text".
        public void SetValue(string fieldPath, object value)
        {
            SetMember(this, fieldPath.Split('.'), value);
        }

        public void SetValue<TField>(Expression<Func<TField>> expression, object value)
        {
            var names = new List<string>();
            var e = expression.Body;
            while (e is MemberExpression m)
            {
                names.Insert(0, m.Member.Name);
                e = m.Expression;
            }
            SetMember(((ConstantExpression)e).Value, names.ToArray(), value);
        }

        // Value at a path: a view field gives its Value, any other field its content.
        public object GetValue(string fieldPath)
        {
            object target = this;
            foreach (var name in fieldPath.Split('.'))
                target = GetMember(target, name);
            return target is ViewFieldBase field ? field.ObjectValue : target;
        }

        void IsActiveChanged()
        {
            if (IsActive.Value) Activate();
            else Deactivate();
        }

        protected virtual void Awake()
        {
            CreateFields();
        }

        void Start()
        {
            InitializeTree();
        }

        // Children first, then this view; each view once.
        internal void InitializeTree()
        {
            if (IsInitialized || _initializing) return;
            _initializing = true;
            CreateFields();
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i).GetComponent<View>();
                if (child != null) child.InitializeTree();
                else InitializeBelow(transform.GetChild(i));
            }
            Initialize();
            IsInitialized = true;
        }

        static void InitializeBelow(Transform t)
        {
            for (int i = 0; i < t.childCount; i++)
            {
                var child = t.GetChild(i).GetComponent<View>();
                if (child != null) child.InitializeTree();
                else InitializeBelow(t.GetChild(i));
            }
        }

        // What the layout file does: a child view for every null view-typed public field,
        // and every view field created (or mapped with [MapTo]) and linked to this view.
        void CreateFields()
        {
            if (_fieldsCreated) return;
            _fieldsCreated = true;
            var fields = PublicFields(GetType());
            foreach (var f in fields)
            {
                if (!typeof(View).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract || f.GetValue(this) != null) continue;
                var go = new GameObject(f.Name);
                go.transform.SetParent(transform);
                f.SetValue(this, go.AddComponent(f.FieldType));
            }
            foreach (var f in fields)
            {
                if (!typeof(ViewFieldBase).IsAssignableFrom(f.FieldType)) continue;
                var field = (ViewFieldBase)f.GetValue(this);
                if (field == null)
                {
                    var mapTo = (MapToAttribute)Attribute.GetCustomAttribute(f, typeof(MapToAttribute));
                    if (mapTo != null) field = TryGetPath(mapTo.Path) as ViewFieldBase;
                    if (field == null || !f.FieldType.IsInstanceOfType(field)) field = (ViewFieldBase)Activator.CreateInstance(f.FieldType);
                    f.SetValue(this, field);
                }
                if (field.Owner == null)
                {
                    field.Owner = this;
                    field.Name = f.Name;
                }
            }
        }

        object TryGetPath(string path)
        {
            object target = this;
            foreach (var name in path.Split('.'))
            {
                if (target == null || !HasMember(target, name)) return null;
                target = GetMember(target, name);
            }
            return target;
        }

        // Runs the change handlers of a field of this view: [ChangeHandler] methods and a
        // parameterless method named <Field>Changed.
        internal void OnFieldSet(string fieldName)
        {
            var type = GetType();
            var key = type.FullName + "." + fieldName;
            if (!_handlers.TryGetValue(key, out var methods))
            {
                var names = new List<string> { fieldName + "Changed" };
                var field = type.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (field != null)
                    names.AddRange(field.GetCustomAttributes(typeof(ChangeHandler), true).Select(a => ((ChangeHandler)a).Name));
                methods = names.Distinct().Select(n => FindMethod(type, n)).Where(m => m != null).ToArray();
                _handlers[key] = methods;
            }
            foreach (var m in methods)
                m.Invoke(this, null);
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        static FieldInfo[] PublicFields(Type type)
        {
            if (!_publicFields.TryGetValue(type, out var fields))
                _publicFields[type] = fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
            return fields;
        }

        static bool HasMember(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) != null
                || target.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) != null;
        }

        static object GetMember(object target, string name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var field = target.GetType().GetField(name, flags);
            if (field != null) return field.GetValue(target);
            var property = target.GetType().GetProperty(name, flags);
            if (property != null) return property.GetValue(target, null);
            throw new MissingMemberException(target.GetType().Name, name);
        }

        static void SetMember(object target, string[] path, object value)
        {
            for (int i = 0; i < path.Length - 1; i++)
                target = GetMember(target, path[i]);
            var name = path[path.Length - 1];
            if (GetMember(target, name) is ViewFieldBase viewField)
            {
                viewField.SetObject(value);
                return;
            }
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
            var field = target.GetType().GetField(name, flags);
            if (field != null) field.SetValue(target, ViewFieldBase.Convert(value, field.FieldType));
            else target.GetType().GetProperty(name, flags).SetValue(target, ViewFieldBase.Convert(value, target.GetType().GetProperty(name, flags).PropertyType), null);
            (target as View)?.OnFieldSet(name);
        }
    }

    public class UIView : View
    {
        public _ElementSize Width = new _ElementSize { DirectValue = new ElementSize(1f, ElementSizeUnit.Percents) };
        public _ElementSize Height = new _ElementSize { DirectValue = new ElementSize(1f, ElementSizeUnit.Percents) };
        public _ElementMargin Margin = new _ElementMargin { DirectValue = new ElementMargin(0) };
        public _ElementMargin Offset = new _ElementMargin { DirectValue = new ElementMargin(0) };
        public _float Alpha = new _float { DirectValue = 1f };
        public _bool IsVisible = new _bool { DirectValue = true };
        public _Vector3 Scale = new _Vector3 { DirectValue = Vector3.one };
        public _Quaternion Rotation = new _Quaternion { DirectValue = Quaternion.identity };
        public _Color BackgroundColor = new _Color();

        UIView ParentUIView
        {
            get
            {
                var parent = LayoutParent;
                while (parent != null && !(parent is UIView)) parent = parent.LayoutParent;
                return (UIView)parent;
            }
        }

        float ParentWidth => ParentUIView != null ? ParentUIView.ActualWidth : Screen.width;
        float ParentHeight => ParentUIView != null ? ParentUIView.ActualHeight : Screen.height;

        // Pixels or percents of the parent's actual size; a percent size leaves out the margins.
        public virtual float ActualWidth => ActualSize(Width.Value, ParentWidth, Margin.Value?.Left, Margin.Value?.Right);

        public virtual float ActualHeight => ActualSize(Height.Value, ParentHeight, Margin.Value?.Top, Margin.Value?.Bottom);

        static float ActualSize(ElementSize size, float parentSize, ElementSize margin1, ElementSize margin2)
        {
            if (size == null) return parentSize;
            if (size.Unit != ElementSizeUnit.Percents) return size.Value;
            return Mathf.Max(0f, size.Resolve(parentSize) - Px(margin1, parentSize) - Px(margin2, parentSize));
        }

        static float Px(ElementSize size, float parentSize) => size != null ? size.Resolve(parentSize) : 0f;

        // Screen centre (pixels, y up) and the factor from this view's pixels to screen pixels.
        // The view sits centred in its parent's area less its margins, moved by its offset.
        void ScreenPlacement(out Vector2 center, out Vector2 scale)
        {
            var parent = ParentUIView;
            Vector2 parentScale;
            if (parent == null)
            {
                center = new Vector2(Screen.width / 2f, Screen.height / 2f);
                parentScale = Vector2.one;
            }
            else parent.ScreenPlacement(out center, out parentScale);
            float pw = ParentWidth, ph = ParentHeight;
            var m = Margin.Value ?? new ElementMargin(0);
            var o = Offset.Value ?? new ElementMargin(0);
            float x = (Px(m.Left, pw) - Px(m.Right, pw)) / 2f + Px(o.Left, pw) - Px(o.Right, pw);
            float y = (Px(m.Top, ph) - Px(m.Bottom, ph)) / 2f + Px(o.Top, ph) - Px(o.Bottom, ph);
            center = new Vector2(center.x + x * parentScale.x, center.y - y * parentScale.y);
            scale = new Vector2(parentScale.x * Scale.Value.x, parentScale.y * Scale.Value.y);
        }

        public bool ContainsMouse(Vector3 mousePosition, bool testChildren = false, bool ignoreFullScreen = false)
        {
            ScreenPlacement(out var center, out var scale);
            float halfWidth = ActualWidth * Mathf.Abs(scale.x) / 2f, halfHeight = ActualHeight * Mathf.Abs(scale.y) / 2f;
            bool fullScreen = halfWidth * 2f >= Screen.width && halfHeight * 2f >= Screen.height;
            if (!(ignoreFullScreen && fullScreen)
                && Mathf.Abs(mousePosition.x - center.x) <= halfWidth && Mathf.Abs(mousePosition.y - center.y) <= halfHeight)
                return true;
            if (!testChildren) return false;
            for (int i = 0; i < transform.childCount; i++)
            {
                var child = transform.GetChild(i).GetComponent<UIView>();
                if (child != null && child.ContainsMouse(mousePosition, true, ignoreFullScreen)) return true;
            }
            return false;
        }
    }
}
