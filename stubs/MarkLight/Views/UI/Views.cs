// Stand-in for MarkLight's UI views (MarkLight.Views.UI) with the fields the project uses.
using System.Collections.Generic;
using UnityEngine;

namespace MarkLight.Views.UI
{
    /// <summary>
    /// UI views built on UIView, each holding typed view fields with preset defaults. Label sizes
    /// itself from its text when AdjustToText asks for width, height or both. List keeps
    /// SelectedItem in step with the bound observable list's selection and lays out one reused
    /// ListItem per item from the top. ComboBox copies its list's SelectedItem whenever that field
    /// is set through Value.
    /// </summary>
    public class Region : UIView { }

    public class Frame : UIView { }

    public class Group : UIView { }

    public class CheckBox : UIView { }

    public class Label : UIView
    {
        public _string Text = new _string { DirectValue = "" };
        public _Font Font = new _Font();
        public _int FontSize = new _int { DirectValue = 18 };
        public _AdjustToText AdjustToText = new _AdjustToText();
        public _HorizontalWrapMode HorizontalOverflow = new _HorizontalWrapMode { DirectValue = HorizontalWrapMode.Wrap };
        public _VerticalWrapMode VerticalOverflow = new _VerticalWrapMode { DirectValue = VerticalWrapMode.Truncate };
        public _bool ResizeTextForBestFit = new _bool();
        public _int ResizeTextMaxSize = new _int { DirectValue = 40 };
        public _int ResizeTextMinSize = new _int { DirectValue = 10 };

        public Label()
        {
            Width.DirectValue = new ElementSize(120);
            Height.DirectValue = new ElementSize(40);
        }

        // Plain text measure: a character is half the font size wide, a line 1.2 font sizes high.
        float CharWidth => FontSize.Value * 0.5f;

        public float PreferredWidth
        {
            get
            {
                float width = 0f;
                foreach (var line in (Text.Value ?? "").Split('\n'))
                    width = Mathf.Max(width, line.Length * CharWidth);
                return width;
            }
        }

        float PreferredHeight
        {
            get
            {
                float lineWidth = AdjustToText.Value == MarkLight.AdjustToText.Width || AdjustToText.Value == MarkLight.AdjustToText.Both ? 0f : base.ActualWidth;
                int lines = 0;
                foreach (var line in (Text.Value ?? "").Split('\n'))
                    lines += HorizontalOverflow.Value == HorizontalWrapMode.Wrap && lineWidth > 0f
                        ? Mathf.Max(1, (int)System.Math.Ceiling(line.Length * CharWidth / lineWidth)) : 1;
                return lines * FontSize.Value * 1.2f;
            }
        }

        public override float ActualWidth => AdjustToText.Value == MarkLight.AdjustToText.Width || AdjustToText.Value == MarkLight.AdjustToText.Both ? PreferredWidth : base.ActualWidth;

        public override float ActualHeight => AdjustToText.Value == MarkLight.AdjustToText.Height || AdjustToText.Value == MarkLight.AdjustToText.Both ? PreferredHeight : base.ActualHeight;
    }

    public class Button : Label
    {
        public _bool ToggleValue = new _bool();
        public Label ButtonLabel;

        public Button()
        {
            Width.DirectValue = new ElementSize(160);
        }
    }

    public class ListItem : Button
    {
        public _object Item = new _object();

        public ListItem()
        {
            Width.DirectValue = new ElementSize(1f, ElementSizeUnit.Percents);
        }

        public bool IsMouseOver => ContainsMouse(Input.mousePosition);
    }

    public class ItemSelectionActionData : ActionData
    {
        public ListItem ItemView;
        public object Item;
    }

    public class Image : UIView
    {
        public UnityEngine.UI.Image ImageComponent { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            ImageComponent = GetComponent<UnityEngine.UI.Image>() ?? gameObject.AddComponent<UnityEngine.UI.Image>();
        }
    }

    public class Scrollbar : UIView
    {
        public _float Value = new _float();
        public _float HandleSize = new _float { DirectValue = 1f };
        public _SpriteAsset HandleImage = new _SpriteAsset();
    }

    // Named ScrollRectView so that UnityEngine.UI.ScrollRect stays unambiguous.
    public class ScrollRectView : UIView
    {
        public _float VerticalNormalizedPosition = new _float { DirectValue = 1f };

        public UnityEngine.UI.ScrollRect ScrollRectComponent { get; set; }

        protected override void Awake()
        {
            base.Awake();
            ScrollRectComponent = GetComponent<UnityEngine.UI.ScrollRect>() ?? gameObject.AddComponent<UnityEngine.UI.ScrollRect>();
        }
    }

    public class Panel : UIView
    {
        public ScrollRectView ScrollRect;
        public Region ScrollbarMask;
        public Scrollbar VerticalScrollbar;
        public _float VerticalNormalizedPosition = new _float { DirectValue = 1f };
        public _float VerticalScrollbarHandleSize = new _float { DirectValue = 1f };
    }

    public class InputField : UIView
    {
        public _string Text = new _string { DirectValue = "" };
        public _Font Font = new _Font();
        public _int FontSize = new _int { DirectValue = 18 };
        public _int CaretPosition = new _int();
        public Label InputText;
    }

    public class Window : UIView
    {
        public _bool IsOpen = new _bool { DirectValue = true };

        public void Open()
        {
            IsOpen.Value = true;
            IsActive.Value = true;
        }

        public void Close()
        {
            IsOpen.Value = false;
            IsActive.Value = false;
        }
    }

    // Items are shown by one ListItem child per item, stacked from the top; selection follows
    // the bound ObservableList's selection.
    public class List : UIView
    {
        [ChangeHandler("ItemsChanged")]
        public _IObservableList Items = new _IObservableList { DirectValue = new ObservableList<object>() };
        public _object SelectedItem = new _object();
        public Panel ListPanel;

        IObservableList _observed;
        readonly List<ListItem> _itemViews = new List<ListItem>();

        void ItemsChanged()
        {
            if (_observed != null) _observed.SelectionChanged -= ListSelectionChanged;
            _observed = Items.Value;
            if (_observed != null) _observed.SelectionChanged += ListSelectionChanged;
            ListSelectionChanged(null, null);
        }

        void ListSelectionChanged(object sender, System.EventArgs e)
        {
            var list = Items.Value;
            SelectedItem.Value = list != null && list.SelectedIndex >= 0 ? list.GetItem(list.SelectedIndex) : null;
        }

        public void SelectItem(int index)
        {
            var list = Items.Value;
            if (list != null && index >= 0 && index < list.Count) SelectItem(list.GetItem(index));
        }

        // Selecting the selected item again deselects it.
        public void SelectItem(object item)
        {
            var list = Items.Value;
            bool deselect = item != null && Equals(item, SelectedItem.Value);
            for (int i = 0; list != null && i < list.Count; i++)
                if (Equals(list.GetItem(i), item))
                {
                    list.SelectedIndex = deselect ? -1 : i;
                    break;
                }
            var selected = deselect ? null : item;
            if (!Equals(SelectedItem.Value, selected)) SelectedItem.Value = selected;
        }

        public List<ListItem> GetActiveListItems()
        {
            var list = Items.Value;
            int count = list != null ? list.Count : 0;
            while (_itemViews.Count < count)
            {
                var go = new GameObject("ListItem");
                go.transform.SetParent(transform);
                _itemViews.Add(go.AddComponent<ListItem>());
            }
            float top = 0f;
            for (int i = 0; i < _itemViews.Count; i++)
            {
                var view = _itemViews[i];
                view.IsActive.Value = i < count;
                if (i >= count) continue;
                view.Item.Value = list.GetItem(i);
                view.Text.Value = view.Item.Value?.ToString() ?? "";
                view.Offset.Value = new ElementMargin(0f, top - (ActualHeight - view.ActualHeight) / 2f, 0f, 0f);
                top += view.ActualHeight;
            }
            return _itemViews.GetRange(0, count);
        }
    }

    public class ComboBox : UIView
    {
        public List ComboBoxList;
        public _object SelectedItem = new _object();

        protected override void Awake()
        {
            base.Awake();
            ComboBoxList.SelectedItem.ValueSet += (s, e) => SelectedItem.Value = ComboBoxList.SelectedItem.Value;
        }
    }
}
