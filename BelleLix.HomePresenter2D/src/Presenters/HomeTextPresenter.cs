/*
 * Renders a HomeText as filled glyph outlines, with a transparent rectangle over their bounds for
 * hit testing. CreateText rebuilds the glyph geometry from the model's text, font settings and
 * location, and resets a vertical flip transform on the group. InitialUpdateContentCore calls it
 * once and attaches the drawings. Later updates rebuild on text or font changes, or swap only the
 * fill on a color change.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter2D.Presenters
{
    /// <summary>
    /// 文字物件的演出器
    /// </summary>
    [HomeObject(typeof(HomeText))]
    public class HomeTextPresenter : HomeObjectPresenter
    {
        /// <summary>
        /// Null when the presented object is not a HomeText; initial setup then draws nothing.
        /// </summary>
        private HomeText _homeText;

        //visual
        private DrawingGroup _drawingGroup = new DrawingGroup();
        private GeometryDrawing _geometryDrawing = new GeometryDrawing();

        //hit testing
        private GeometryDrawing _hittingGeometryDrawing = new GeometryDrawing();
        /// <summary>
        /// Covers the whole glyph bounds, so clicks between letters still hit the text.
        /// </summary>
        private RectangleGeometry _hittingRect = new RectangleGeometry();

        #region Constructors

        /// <summary>
        /// 建構式
        /// </summary>
        public HomeTextPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
            this._homeText = homeObject as HomeText;

        }
        #endregion

        #region Methods
        protected override void InitialUpdateContentCore()
        {
            if (this._homeText == null)
            {
                return;
            }

            CreateText();

            // Children are added only here. CreateText only replaces geometry and brushes, so
            // rebuilding never duplicates drawings.
            _drawingGroup.Children.Add(_geometryDrawing);
            _drawingGroup.Children.Add(_hittingGeometryDrawing);
            ContentUnderChildren.Children.Add(_drawingGroup);
        }

        protected override void UpdateContentCore(string hint)
        {
            switch (hint)
            {
                case ("Text"):
                case ("FontFamilyName"):
                case ("FontStyle"):
                case ("FontWeight"):
                case ("FontStretch"):
                case ("FontSize"):
                    CreateText();
                    break;
                case ("Color"):
                    _geometryDrawing.Brush = new SolidColorBrush(_homeText.Color);
                    break;
            }
        }


        /// <summary>
        /// Mirrors Y about the rectangle's center, then shifts by minus its height. Example: bounds
        /// from Y 0 to 2 have their center at 1; the flip maps them to 2 down to 0, and the shift
        /// moves them to -2 to 0.
        /// </summary>
        private TransformGroup GetTextTransform(Rect geometryRect)
        {
            TransformGroup tg = new TransformGroup();
            
            Point center = geometryRect.GetCenter();
            ScaleTransform st = new ScaleTransform(1, -1, center.X, center.Y);

            TranslateTransform tt =
                new TranslateTransform(0, -geometryRect.Height);

            tg.Children.Add(st);
            tg.Children.Add(tt);

            return tg;
        }

        private void CreateText()
        {
            Typeface typeface = new Typeface(
                new FontFamily(_homeText.FontFamilyName),
                _homeText.FontStyle, _homeText.FontWeight,
                _homeText.FontStretch);

            Brush brush = new SolidColorBrush(_homeText.Color);

            FormattedText formattedText = new FormattedText(
                _homeText.Text, System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, typeface, _homeText.FontSize,
                brush);

            // Text wraps at this width and is cut off at this height.
            formattedText.MaxTextWidth = 10;
            formattedText.MaxTextHeight = 20;

            // The glyphs are built at the model location converted into local space.
            Point3D origin =
                _homeText.TransformToLocal(_homeText.LocalLocation);

            Geometry geometry =
                formattedText.BuildGeometry(origin.ToPoint());

            Rect geometryRect = geometry.Bounds;

            _hittingRect.Rect = geometryRect;

            _hittingGeometryDrawing.Geometry = _hittingRect;
            // A Transparent brush, unlike a null one, keeps the rectangle hit-testable in WPF
            // while drawing nothing visible.
            _hittingGeometryDrawing.Brush = Brushes.Transparent;

            _geometryDrawing.Geometry = geometry;
            _geometryDrawing.Brush = brush;

            //反轉
            _drawingGroup.Transform = GetTextTransform(geometryRect);
        }
        #endregion

    }
}
