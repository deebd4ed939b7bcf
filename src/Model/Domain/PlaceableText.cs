/*
 * Holds the editable settings of a placeable text item: its text, colour, font, size, box
 * dimensions, auto-sizing, wrapping, alignment and orientation. Each setter stores a value only
 * when it differs from the current one and then calls NotifyPropertiesChanged, so assigning an
 * unchanged value raises nothing. The copy constructor either clones another text item's text
 * settings or applies a default text preset. In both cases it takes the shared placeable data from
 * the source.
 */
using Model.Enums;
using UnityEngine;
using Font = Model.Enums.Font;
using TextAlignment = Model.Enums.TextAlignment;

namespace Model.Domain
{
    public class PlaceableText : Placeable
    {
        /// <summary>
        /// Stored after the Text setter has normalised it, so line breaks are plain newline
        /// characters.
        /// </summary>
        string _text;
        /// <summary>
        /// Kept as a string; the default preset uses the hex form #404040.
        /// </summary>
        string _color;
        Font _font;
        float _fontSize;
        int _width;
        int _height;
        bool _autoSize;
        bool _wrapText;
        TextAlignment _textAlignment;
        TextOrientation _textOrientation;

        public string Text
        {
            get => _text;
            set
            {
                // The raw incoming value is compared with the stored, already normalised text. A
                // value that still contains escape sequences or <br/> tags therefore never
                // matches, and it always goes through normalisation and notification. A null value
                // that differs from the stored text throws on the first Replace.
                if (value != _text)
                {
                    // Carriage returns are removed first. Then a literal backslash followed by n,
                    // and each <br/> tag, become real newlines. For example, the characters a,
                    // backslash, n, b, <br/>, c become the three lines a, b and c.
                    var fixedText = value
                        .Replace("\r", "") //it's just \n
                        .Replace("\\n", "\n")
                        .Replace("\r\r", "\n")
                        .Replace("<br/>", "\n"); 
                    _text = fixedText;
                    NotifyPropertiesChanged();
                }
            }
        }

        public string Color
        {
            get => _color;
            set
            {
                if (value != _color)
                {
                    _color = value;
                    NotifyPropertiesChanged();
                }
            }
        }

        public Font Font
        {
            get => _font;
            set
            {
                if (value != _font)
                {
                    _font = value;
                    NotifyPropertiesChanged();
                }
            }
        }

        public float FontSize
        {
            get => _fontSize;
            set
            {
                if (value != _fontSize)
                {
                    _fontSize = value;
                    NotifyPropertiesChanged();
                }
            }
        }

        public int Width
        {
            get => _width;
            set
            {
                if (value != _width)
                {
                    _width = value;
                    NotifyPropertiesChanged();
                }
            }
        }

        public int Height
        {
            get => _height;
            set
            {
                if (value != _height)
                {
                    _height = value;
                    NotifyPropertiesChanged();
                }
            }
        }

        public bool AutoSize
        {
            get => _autoSize;
            set
            {
                if (value != _autoSize)
                {
                    _autoSize = value;
                    NotifyPropertiesChanged();
                }
            }
        }

        public bool WrapText
        {
            get => _wrapText;
            set
            {
                if (value != _wrapText)
                {
                    _wrapText = value;
                    NotifyPropertiesChanged();
                }
            }
        }

        public TextAlignment TextAlignment
        {
            get => _textAlignment;
            set
            {
                if (value != _textAlignment)
                {
                    _textAlignment = value;
                    NotifyPropertiesChanged();
                }
            }
        }

        public TextOrientation Orientation
        {
            get => _textOrientation;
            set
            {
                if (value != _textOrientation)
                {
                    _textOrientation = value;
                    NotifyPropertiesChanged();
                }
            }
        }

        /// <summary>
        /// Starts at the zero position with a fresh Guid. Every text setting keeps its field
        /// default, such as null text and colour, zero size and false flags.
        /// </summary>
        public PlaceableText()
        {
            Position = new Vector3();
            Id = System.Guid.NewGuid();
        }

        /// <summary>
        /// A null argument skips the text branch and then throws when its ImagePath is read.
        /// </summary>
        public PlaceableText(Placeable placeableToImitate)
        {
            // Only another text item supplies text settings. Each one goes through its setter, so
            // change notification runs during construction.
            if (placeableToImitate is PlaceableText other)
            {
                Text = other.Text;
                Color = other.Color;
                Font = other.Font;
                FontSize = other.FontSize;
                Width = other.Width;
                Height = other.Height;
                AutoSize = other.AutoSize;
                WrapText = other.WrapText;
                TextAlignment = other.TextAlignment;
                Orientation = other.Orientation;
            }
            else
            {
                // Any other kind of placeable gets this preset. Font, TextAlignment and
                // Orientation stay at their enum defaults.
                Text = "Custom Text";
                Color = "#404040";
                FontSize = 632f;
                Width = 230;
                Height = 150;
                AutoSize = true;
                WrapText = true;
            }

            // Mirror is always reset, and a new Guid is issued so the copy never shares the
            // source's identity.
            ImagePath = placeableToImitate.ImagePath;
            Name = placeableToImitate.Name;
            Position = placeableToImitate.Position;
            Mirror = false;
            CustomScale = placeableToImitate.CustomScale;
            Id = System.Guid.NewGuid();
        }
    }
}
