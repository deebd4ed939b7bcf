/*
 * A tree node holding text, a value and child nodes; Children stays null until assigned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Model.UI
{
    public class TreeItem<T>
    {
        public string Text { get; set; }
        public T Value { get; set; }
        public List<TreeItem<T>> Children { get; set; }

        public override string ToString()
        {
            return (Text == null) ? "[No Text]" : Text;
        }
    }

}
