/*
 * Draws a home line in its own local frame. DrawLine moves the line's local location to the
 * midpoint of its endpoints and converts both endpoints into local coordinates for the visible
 * stroke. A 0.6-wide rectangle, transparent unless the line is selected, is built along the line
 * and placed by a matrix made from the line's unit direction and its perpendicular. Endpoint
 * changes rebuild the rectangle, the stroke and the matrix; color and width changes only edit the
 * pen.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter2D.Presenters
{
    [HomeObject(typeof(HomeLine))]
    public class HomeLinePresenter : HomeObjectPresenter
    {
        private HomeLine _line;

        private DrawingGroup _drawingGroup = new DrawingGroup();
        private GeometryDrawing _geometryDrawing = new GeometryDrawing();
        private GeometryDrawing _rectangleDrawing = new GeometryDrawing();

        private LineGeometry _lineGeometry = new LineGeometry();
        private RectangleGeometry _rectangleGeometry = new RectangleGeometry();
        
        
        public HomeLinePresenter(HomeObject homeObj, HomeViewport hv): base(homeObj, hv)
        {
            _line = (HomeLine)homeObj;
        }

        protected override void InitialUpdateContentCore()
        {
            // These world endpoints are overwritten a few steps later, when DrawLine writes the
            // local ones.
            _lineGeometry.StartPoint = _line.StartPoint;
            _lineGeometry.EndPoint = _line.EndPoint;

            // The pen is not frozen, which lets the Color and LineWidth hints edit it in place.
            Pen p = new Pen(new SolidColorBrush(_line.Color), _line.LineWidth);
            _geometryDrawing.Pen = p;
            _geometryDrawing.Geometry = _lineGeometry;

            // The rectangle's pen stays transparent; only its fill changes with selection.
            _rectangleDrawing.Pen = new Pen(new SolidColorBrush(Colors.Transparent), 0.02);
            _rectangleGeometry.Rect = constructRectangle();
            // getTransform runs after DrawLine, so the local start point it reads is taken once
            // the line's local location has been moved to the midpoint.
            DrawLine();
            _rectangleGeometry.Transform = getTransform();
            _rectangleDrawing.Geometry = _rectangleGeometry;
            _drawingGroup.Children.Add(_rectangleDrawing);
            _drawingGroup.Children.Add(_geometryDrawing);

            ContentUnderChildren.Children.Add(_drawingGroup);
        }

        protected override void UpdateContentCore(string hint)
        {
            // Hints not listed here leave the drawing as it is.
            switch (hint)
            {
                case "StartPoint":
                case "EndPoint":
                    _rectangleGeometry.Rect = constructRectangle();
                    DrawLine();
                    _rectangleGeometry.Transform = getTransform();
                    break;
                case "Color":
                    _geometryDrawing.Pen.Brush = new SolidColorBrush(_line.Color);
                    break;
                case "LineWidth":
                    _geometryDrawing.Pen.Thickness = _line.LineWidth;
                    break;
            }
        }

        protected override void UpdateHomeObjectState()
        {
            if ((HomeObject.HomeObjectState & HomeObjectState.Selected) != 0)
            {
                _rectangleDrawing.Brush = new SolidColorBrush(Colors.LightBlue);
            }
            else
            {
                _rectangleDrawing.Brush = new SolidColorBrush(Colors.Transparent);
            }
        }


        /// <summary>
        /// A zero-length line gives a zero vector, which Normalize turns into NaN components.
        /// </summary>
        private Vector GetXVector()
        {
            Point sp = _line.TransformToLocal(_line.StartPoint.ToPoint3D()).ToPoint();
            Point ep = _line.TransformToLocal(_line.EndPoint.ToPoint3D()).ToPoint();
            Vector xvector = new Vector(ep.X - sp.X, ep.Y - sp.Y);
            xvector.Normalize();
            return xvector;
        }

        private Vector GetYVector()
        {
            Vector xvector = GetXVector();
            // (-y, x) turns the unit direction a quarter turn, giving the rectangle's crosswise
            // axis.
            Vector yvector = new Vector(-xvector.Y, xvector.X);
            yvector.Normalize();
            return yvector;
        }

        private Rect constructRectangle()
        {
            // For local start (-2, 0) and end (2, 0), the width is 1 × 4 = 4, so the rectangle
            // spans 0..4 along the line and -0.3..0.3 across it.
            Rect rect = new Rect();
            rect.X = 0;
            rect.Y = -0.3;
            Point localStartPoint = _line.TransformToLocal(_line.StartPoint.ToPoint3D()).ToPoint();
            Point localEndPoint = _line.TransformToLocal(_line.EndPoint.ToPoint3D()).ToPoint();
            Vector localVector = new Vector(localEndPoint.X - localStartPoint.X, localEndPoint.Y - localStartPoint.Y);
            // GetXVector is normalised, so its length is 1 and the width equals the local length
            // of the line.
            rect.Width = GetXVector().Length * localVector.Length;
            rect.Height = 0.6;
            return rect;
        }

        private MatrixTransform getTransform()
        {
            MatrixTransform t = new MatrixTransform();
            Matrix m = new Matrix();
            Vector xvector = GetXVector();
            Vector yvector = GetYVector();
            // The first row maps the rectangle's X onto the line direction and the second maps its
            // Y onto the perpendicular. The offset moves the origin to the local start point, so
            // in the example above the rectangle covers -2..2 along the line.
            m.M11 = xvector.X;
            m.M12 = xvector.Y;
            m.M21 = yvector.X;
            m.M22 = yvector.Y;
            Point localStartPoint = _line.TransformToLocal(_line.StartPoint.ToPoint3D()).ToPoint();
            m.OffsetX = localStartPoint.X;
            m.OffsetY = localStartPoint.Y;
            t.Matrix = m;
            return t;
        }

        private void DrawLine()
        {
            Point sp = _line.StartPoint;
            Point ep = _line.EndPoint;

            // For a start of (1, 1) and an end of (5, 3), the centre is (3, 2).
            Point centerPoint = new Point((ep.X + sp.X) / 2, (ep.Y + sp.Y) / 2);
            // LocalLocation is written before the endpoints are converted, so the conversions
            // below use the new location.
            _line.LocalLocation = centerPoint.ToPoint3D();
            Point3D resultSp = _line.TransformToLocal(_line.StartPoint.ToPoint3D());
            Point3D resultEp = _line.TransformToLocal(_line.EndPoint.ToPoint3D());

            _lineGeometry.StartPoint = resultSp.ToPoint();
            _lineGeometry.EndPoint = resultEp.ToPoint();
        }
    }
}
