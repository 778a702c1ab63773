/*
 * Abstract base that holds the shared state of a line annotation: start and end points, line width
 * and colour. Each setter raises a property change only when the value actually differs, so
 * writing the same value again notifies no one. Bounds2D builds a plan box from the segment's
 * width and height centred on LocalLocation, not from where the points themselves lie. Annotations
 * can always be dragged.
 */
using System;
using System.Windows;
using BelleLix.MathEx;
using BelleLix.Utilities.Serialization;
using BelleLix.Utilities;

using System.Windows.Media.Media3D;
using BelleLix.Utilities.Surrogates;
using System.Windows.Media;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// Base for annotations drawn as a line from StartPoint to EndPoint, parented only to the
    /// annotation container.
    /// </summary>
    [Serializable()]
    public abstract class HomeAnnotation : HomeObject
    {
        #region consts and static variable

        /// <summary>
        /// Seeds _lineWidth for every new annotation.
        /// </summary>
        public const double DefaultWidth = 0.05;
        public const double DefaultFontSize = 0.5;

        /// <summary>
        /// A mutable static that is read when each instance initialises _color, so changing it
        /// affects only annotations created afterwards.
        /// </summary>
        public static Color DefaultColor = Colors.Red;

        #endregion

        #region private fields

        private double _lineWidth = DefaultWidth;

        /// <summary>
        /// Both points start at the origin, so a new annotation is a zero-length segment, and
        /// Bounds2D has zero size at LocalLocation.
        /// </summary>
        private Point _lineStart = new Point();
        private Point _lineEnd = new Point();

        #endregion

        public override bool CanDrag
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Stored as a ColorSurrogate; the getter, the setter and this initialiser all convert
        /// between it and Color.
        /// </summary>
        private ColorSurrogate _color = DefaultColor;

        public Color Color
        {
            get { return _color; }
            set
            {
                if (value != _color)
                {
                    _color = value;
                    NotifyPropertyChanged("Color");
                }
            }
        }

        public Point StartPoint
        {
            get { return _lineStart; }
            set
            {
                if (_lineStart != value)
                {
                    _lineStart = value;
                    NotifyPropertyChanged("StartPoint");
                }
            }
        }

        public Point EndPoint
        {
            get { return _lineEnd; }
            set
            {
                if (_lineEnd != value)
                {
                    _lineEnd = value;
                    NotifyPropertyChanged("EndPoint");
                }
            }
        }

        public double LineWidth
        {
            get { return _lineWidth; }
            set
            {
                if (_lineWidth != value)
                {
                    _lineWidth = value;
                    NotifyPropertyChanged("LineWidth");
                }
            }
        }

        /// <summary>
        /// Box of the segment's extent centred on LocalLocation. Example: points (0,0) and (2,1) at
        /// location (5,5) give x 4, y 4.5, size 2 by 1.
        /// </summary>
        public override Rect Bounds2D
        {
            get
            {
                double w, h, x, y;
                // Math.Abs keeps the size the same whichever end comes first.
                w = Math.Abs(this.EndPoint.X - this.StartPoint.X);
                h = Math.Abs(this.EndPoint.Y - this.StartPoint.Y);
                x = this.LocalLocation.X - w / 2;
                y = this.LocalLocation.Y - h / 2;
                return new Rect(x, y, w, h);
            }
        }
        #region constructor

        protected HomeAnnotation()
            : base()
        {
        }
        #endregion

        private static Type[] _parentsAllowed = new Type[]
 				                                  {
 				                                  typeof (AnnotationContainer),
 				                                  };
    }
}
