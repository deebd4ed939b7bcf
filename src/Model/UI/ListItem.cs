using UnityEngine;

namespace Model.UI
{
    public class ListItem<T>
    {
        public string Text { get; set; }
        /// <summary>
        /// Indentation level where 0 is the root, so a second level node has an indentation of 1, and a 3rd level node has an indentation of 2 etc
        /// </summary>
        public int Indentations { get; set; }
        public T Value { get; set; }

        public override string ToString()
        {
            // A null Text shows a placeholder, so the entry never renders blank.
            return (Text == null) ? "[No Text]" : Text;
        }
    }
}
