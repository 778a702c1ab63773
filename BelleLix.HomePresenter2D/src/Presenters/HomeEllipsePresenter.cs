/*
 * Draws a HomeEllipse as an outlined ellipse in the object's local coordinates. Initial setup
 * creates a single pen and geometry and attaches them. Later updates either recompute the ellipse
 * from its two corner points or change that pen's brush or thickness in place, so
 * InitialUpdateContentCore must run before any update. Each redraw also moves the model object to
 * the center of its corners.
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
    [HomeObject(typeof(HomeEllipse))]
    internal class HomeEllipsePresenter : HomeObjectPresenter
    {
        /// <summary>
        /// Null when the presented object is not a HomeEllipse, since it is set with an as cast.
        /// </summary>
        private HomeEllipse _homeEllipse;

        private DrawingGroup _drawingGroup = new DrawingGroup();
        private GeometryDrawing _geometryDrawing = new GeometryDrawing();
        private EllipseGeometry _ellipseGeometry = new EllipseGeometry();

        #region Constructors

        /// <summary>
        /// 建構式
        /// </summary>
        public HomeEllipsePresenter(HomeObject homeObj, HomeViewport hv)
            : base(homeObj, hv)
        {
            this._homeEllipse = homeObj as HomeEllipse;
        }
        #endregion

        #region Methods

        protected override void InitialUpdateContentCore()
        {
            Brush brush = new SolidColorBrush(_homeEllipse.Color);
            _geometryDrawing.Pen = new Pen(brush,_homeEllipse.LineWidth);

            _geometryDrawing.Geometry = _ellipseGeometry;

            _drawingGroup.Children.Add(_geometryDrawing);

            DrawEllipse(_homeEllipse);

            ContentUnderChildren.Children.Add(_drawingGroup);
        }

        protected override void UpdateContentCore(string hint)
        {
            // Hints that are not listed leave the drawing unchanged.
            switch (hint)
            {
                case ("StartPoint"):
                case ("EndPoint"):
                    DrawEllipse(_homeEllipse);
                    break;
                case ("Color"):
                    Brush brush = new SolidColorBrush(_homeEllipse.Color);
                    _geometryDrawing.Pen.Brush = brush;
                    break;
                case ("LineWidth"):
                    _geometryDrawing.Pen.Thickness = _homeEllipse.LineWidth;
                    break;
            }
        }

        private void DrawEllipse(HomeEllipse homeEllipse)
        {
            // Rect accepts any two opposite corners, so the start and end points may be given in
            // either order.
            Rect rect = new Rect(homeEllipse.StartPoint,homeEllipse.EndPoint);
            Point center = rect.GetCenter();

            // Side effect on the model: the ellipse's location becomes the center of its corners.
            // Example: StartPoint (0,0) and EndPoint (4,2) put it at (2,1).
            homeEllipse.LocalLocation = center.ToPoint3D();

            Point3D tlPoint3D = homeEllipse.TransformToLocal(rect.TopLeft.ToPoint3D());
            Point3D brPoint3D = homeEllipse.TransformToLocal(rect.BottomRight.ToPoint3D());

            // The radii are half the converted rectangle's width and height, so the geometry is
            // sized in local coordinates rather than world ones.
            Rect localRect = new Rect(tlPoint3D.ToPoint(), brPoint3D.ToPoint());
            this._ellipseGeometry.Center = localRect.GetCenter();
            this._ellipseGeometry.RadiusX = localRect.Width/2;
            this._ellipseGeometry.RadiusY = localRect.Height/2;    

        }
        #endregion

    }

}
