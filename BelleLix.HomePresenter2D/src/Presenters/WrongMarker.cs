/*
 * Builds a small red marker: a circle of radius 0.1 centred on the origin with a horizontal line
 * across its full diameter. It is stroked with a 0.02 pen and has no fill. The drawing is built
 * once in the constructor and exposed through Drawing.
 */
using System.Windows;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Presenters
{
    public class WrongMarker
    {
        DrawingGroup _draw = new DrawingGroup();
        public Drawing Drawing { get { return _draw; } }

        GeometryDrawing _shape = new GeometryDrawing();

        public WrongMarker()
        {
            _shape.Pen = new Pen(Brushes.Red, 0.02);
            _draw.Children.Add(_shape);

            EllipseGeometry e = new EllipseGeometry();
            e.Center = new Point(0, 0);
            e.RadiusX = 0.1;
            e.RadiusY = 0.1;

            LineGeometry lg = new LineGeometry();
            lg.StartPoint = new Point(-0.1, 0);
            // The line spans exactly the diameter, from -0.1 to 0.1, so it touches the circle at
            // both ends.
            lg.EndPoint = new Point(0.1, 0);

            GeometryGroup gg = new GeometryGroup();
            gg.Children.Add(e);
            gg.Children.Add(lg);
            _shape.Geometry = gg;
        }
    }
}
