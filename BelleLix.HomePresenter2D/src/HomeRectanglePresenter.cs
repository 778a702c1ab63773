/*
 * Draws a HomeRectangle as a stroked rectangle inside a drawing group that is hung under the
 * presenter's ContentUnderChildren. InitialUpdateContentCore builds the pen and the geometry once
 * and attaches them. Later, UpdateContentCore edits only the piece named by the change hint. A
 * change to either corner moves the object's LocalLocation to the rectangle's centre and
 * re-expresses both corners through TransformToLocal, so the geometry is drawn in the object's
 * local space.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomePresenter2D.Presenters;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.HomeModel;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter2D
{
    [HomeObject(typeof (HomeRectangle))]
    public class HomeRectanglePresenter : HomeObjectPresenter
    {
        #region ... Variables ...
        private HomeRectangle _homeRectangle;
        private DrawingGroup _drawingGroup = new DrawingGroup();
        private GeometryDrawing _geometryDrawing = new GeometryDrawing();
        private RectangleGeometry _rectangleGeometry = new RectangleGeometry();
        #endregion

        #region ... Initialization and Destroy ...
        public HomeRectanglePresenter(HomeObject homeObject, HomeViewport hv) : base(homeObject, hv)
        {
            // The 'as' cast leaves _homeRectangle null when the object is not a HomeRectangle, and
            // every later member access would then throw.
            _homeRectangle = homeObject as HomeRectangle;
            
        }

        #endregion

        #region ... Functions ...

        protected override void InitialUpdateContentCore()
        {
            // This world-space rect is only provisional: SetHomeRectangleLocalLocation below
            // overwrites it on the same geometry object with the local-space rect.
            _rectangleGeometry.Rect = new Rect(_homeRectangle.StartPoint, _homeRectangle.EndPoint);
            var brush = new SolidColorBrush(_homeRectangle.Color);
            double thickness = _homeRectangle.LineWidth;
            // The pen created here is the one later edited in place by the Color and LineWidth
            // hints, so this method must have run before UpdateContentCore.
            _geometryDrawing.Pen = new Pen(brush, thickness);

            _geometryDrawing.Geometry = _rectangleGeometry;
            
            SetHomeRectangleLocalLocation();
            
            _drawingGroup.Children.Add(_geometryDrawing);
            ContentUnderChildren.Children.Add(_drawingGroup);
            
        }

        /// <summary>
        /// Rect(Point, Point) orders the coordinates itself, so the corners may come in any order;
        /// a start of (4,2) and an end of (0,0) give the same rect, with centre (2,1), as the
        /// reverse.
        /// </summary>
        private void SetHomeRectangleLocalLocation()
        {
            var rect = new Rect(_homeRectangle.StartPoint, _homeRectangle.EndPoint);
            Point pt = rect.GetCenter();
            _homeRectangle.LocalLocation = pt.ToPoint3D();

            // Both corners go through the same TransformToLocal call after LocalLocation has been
            // reassigned, and the rect is rebuilt from the two results.
            Point3D ptInLocal = _homeRectangle.TransformToLocal(_homeRectangle.StartPoint.ToPoint3D());
            Point3D ptEndInLocal = _homeRectangle.TransformToLocal(_homeRectangle.EndPoint.ToPoint3D());

            var localRect = new Rect(ptInLocal.ToPoint(), ptEndInLocal.ToPoint());
            _rectangleGeometry.Rect = localRect;
        }

        /// <summary>
        /// Only the hints listed here are handled.
        /// </summary>
        protected override void UpdateContentCore(string hint)
        {
            // StartPoint and EndPoint share one path because the centre, and so every local
            // coordinate, depends on both corners; a Color change swaps in a new brush, while a
            // LineWidth change edits the existing pen.
            switch (hint)
            {
                case "StartPoint":
                case "EndPoint":
                    SetHomeRectangleLocalLocation();
                    break;

                case "Color":
                    _geometryDrawing.Pen.Brush = new SolidColorBrush(_homeRectangle.Color);
                    break;

                case "LineWidth":
                    _geometryDrawing.Pen.Thickness = _homeRectangle.LineWidth;
                    break;
            }
        }

        #endregion

        
    }
}
