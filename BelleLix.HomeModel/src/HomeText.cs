using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.Utilities;
using BelleLix.Utilities.Serialization;
using BelleLix.Utilities.Surrogates;
using BelleLix.MathEx;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// The text annotation
    /// </summary>
    [Serializable]
    public class HomeText : HomeAnnotation
    {
        /// <summary>
        /// A null Text would make FormattedText in Bounds2D throw, so an empty string is kept as
        /// the default content.
        /// </summary>
        private string _text;
        /// <summary>
        /// This is the default font family, and the constructors do not change it.
        /// </summary>
        private string _textFontFamilyName = "仿宋体";
        /// <summary>
        /// Surrogate types keep the WPF font values serializable; the properties cast them back and
        /// forth.
        /// </summary>
        private FontStyleSurrogate _textFontStyle = (FontStyleSurrogate)FontStyles.Normal;
        private FontWeightSurrogate _textFontWeight = (FontWeightSurrogate)FontWeights.Normal;
        private FontStretchSurrogate _textFontStretch = (FontStretchSurrogate)FontStretches.Normal;
        /// <summary>
        /// The default size of 0.5 is in model units, the same units used for LocalLocation in
        /// Bounds2D.
        /// </summary>
        private double _textFontSize = DefaultFontSize;
        private double _textAngle;

        /// <summary>
        /// Constructor
        /// </summary>
        public HomeText()
            : this("")
        {
        }

        /// <summary>
        /// Constructor, with specified text content.
        /// By default, the font family of the text is '仿宋体'
        /// </summary>
        /// <param name="text">The content text of the annotation.</param>
        public HomeText(string text)
        {
            // The text is stored as given, without a change notification.
            this._text = text;
        }

        /// <summary>
        /// The content text of the annotation.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                // Equal values raise no notification, so listeners see only real changes.
                if (value != _text)
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                }
            }
        }

        /// <summary>
        /// The font family of the 'Text'.
        /// </summary>
        public string FontFamilyName
        {
            get { return _textFontFamilyName; }
            set
            {
                if (value != _textFontFamilyName)
                {
                    _textFontFamilyName = value;
                    NotifyPropertyChanged("FontFamilyName");
                }
            }
        }

        /// <summary>
        /// The font style of the 'Text'
        /// </summary>
        public FontStyle FontStyle
        {
            get
            {
                return (FontStyle)_textFontStyle;
            }
            set
            {
                if ((FontStyle)this._textFontStyle != value)
                {
                    this._textFontStyle = (FontStyleSurrogate)value;
                    NotifyPropertyChanged("FontStyle");
                }
            }
        }

        /// <summary>
        /// The Weight of the 'Text's font.
        /// </summary>
        public FontWeight FontWeight
        {
            get
            {
                return (FontWeight)_textFontWeight;
            }
            set
            {
                if (value != (FontWeight)this._textFontWeight)
                {
                    this._textFontWeight = (FontWeightSurrogate)value;
                    NotifyPropertyChanged("FontWeight");
                }
            }
        }

        /// <summary>
        /// The 'Text' font's stretch. 
        /// </summary>
        public FontStretch FontStretch
        {
            get
            {
                return (FontStretch)this._textFontStretch;
            }
            set
            {
                if (value != (FontStretch)this._textFontStretch)
                {
                    this._textFontStretch = (FontStretchSurrogate)value;
                    NotifyPropertyChanged("FontStretch");
                }
            }
        }

        /// <summary>
        /// The 'font-size' of 'Text'.
        /// </summary>
        public double FontSize
        {
            get { return _textFontSize; }
            set
            {
                if (value != _textFontSize)
                {
                    _textFontSize = value;
                    NotifyPropertyChanged("FontSize");
                }
            }
        }

        /// <summary>
        /// The angle of the text, defined in local coordinate system.
        /// </summary>
        public double TextAngle
        {
            get { return _textAngle; }
            set
            {
                if (value != _textAngle)
                {
                    _textAngle = value;
                    NotifyPropertyChanged("TextAngle");
                }
            }
        }

        /// <summary>
        /// Account the bounding box of the 'Text' by 2D form.
        /// </summary>
        public override Rect Bounds2D
        {
            get
            {
                // A new layout is built on every read, in the current UI culture, so the bounds
                // follow the installed font and size. The brush is transparent because only the
                // geometry is used.
                FormattedText ft = new FormattedText(
                    this.Text,
                    System.Globalization.CultureInfo.CurrentCulture,
                    FlowDirection.LeftToRight,
                    new Typeface(new FontFamily(this.FontFamilyName), this.FontStyle, this.FontWeight, this.FontStretch),
                    FontSize,
                    Brushes.Transparent);
                // The geometry starts at the local location, so the bounds are in local
                // coordinates and do not include TextAngle.
                Geometry geom = ft.BuildGeometry(this.LocalLocation.ToPoint());

                return geom.Bounds;
            }
        }
    }
}
