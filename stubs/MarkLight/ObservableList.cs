// Stand-in for MarkLight's ObservableList<T> (list with a selected item) and IObservableList.
using System;
using System.Collections;
using System.Collections.Generic;

namespace MarkLight
{
    public interface IObservableList
    {
        int Count { get; }
        int SelectedIndex { get; set; }
        object GetItem(int index);
        event EventHandler SelectionChanged;
    }

    public class ObservableList<T> : IObservableList, IEnumerable<T>
    {
        readonly List<T> _items;
        int _selectedIndex = -1;

        public event EventHandler SelectionChanged;

        public ObservableList() : this(new List<T>()) { }

        public ObservableList(List<T> items)
        {
            _items = new List<T>(items);
        }

        public int Count => _items.Count;

        public T this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                var index = value >= 0 && value < _items.Count ? value : -1;
                if (index == _selectedIndex) return;
                _selectedIndex = index;
                SelectionChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public T SelectedItem
        {
            get { return _selectedIndex >= 0 ? _items[_selectedIndex] : default(T); }
            set { SelectedIndex = _items.IndexOf(value); }
        }

        public object GetItem(int index) => _items[index];

        public void Add(T item) => _items.Add(item);

        public void AddRange(IEnumerable<T> items) => _items.AddRange(items);

        public void Clear()
        {
            _items.Clear();
            SelectedIndex = -1;
        }

        public bool Contains(T item) => _items.Contains(item);

        public int FindIndex(Predicate<T> match) => _items.FindIndex(match);

        /// <summary>
        /// ItemModified, ItemsModified and the ScrollTo overloads do nothing here, and Add and
        /// AddRange notify no one, unlike MarkLight, whose list raises its list-changed event for
        /// these.
        /// </summary>
        public void ItemModified(T item) { }

        public void ItemsModified(string field) { }

        public void ScrollTo(T item) { }

        public void ScrollTo(int index) { }

        public void ScrollTo(int index, ElementAlignment? alignment, ElementMargin offset) { }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}
