/*
 * Builds a red, filled five-pointed star as a path geometry inside the DrawingGroup exposed by
 * Drawing. The group stays empty until InitialUpdateContentCore runs, which adds the shape and
 * computes its points.
 */
using System.Windows;
using System.Windows.Media;

using BelleLix.HomePresenter2D.Tools;

namespace BelleLix.HomePresenter2D.Presenters
{
    public class Star
    {
        private GeometryDrawing _shape;

        private DrawingGroup _draw;
        private PathGeometry _pg;
        private PathFigure _pf;
        private PolyLineSegment _pls;

        public Star()
        {
            this._shape = new GeometryDrawing();
            this._draw = new DrawingGroup();
        }

        public DrawingGroup Drawing
        {
            get {
                return this._draw;
            }
        }

        public void InitialUpdateContentCore()
        {
            this._pg = new PathGeometry();
            this._pf = new PathFigure();
            this._pls = new PolyLineSegment();
            this._pg.Figures.Add(this._pf);

            // 第一筆形狀
            this._shape.Brush = Brushes.Red;

            this._draw.Children.Add(this._shape);

            // The star is centered at (cx, cy) with outer radius r, and every vertex lies on that
            // circle.
            double r = 0.2;
            double cx = 0.1;
            double cy = 0.2;

            const double Pi = System.Math.PI;

            // These use 36 and 72 degrees, the angles between five-pointed star vertices.
            double s36 = System.Math.Sin(2 * Pi / 10);
            double s72 = System.Math.Sin(2 * Pi / 5);
            double c36 = System.Math.Cos(2 * Pi / 10);
            double c72 = System.Math.Cos(2 * Pi / 5);

            // Starting at the top and jumping to every second vertex of the pentagon traces the
            // pentagram. Example: the first polyline point is (0.1 + 0.2·0.588, 0.2 + 0.2·0.809) ≈
            // (0.218, 0.362).
            this._pf.StartPoint = new Point(cx, cy - r);
            this._pls.Points.Add(new Point(cx + r * s36, cy + r * c36));
            this._pls.Points.Add(new Point(cx - r * s72, cy - r * c72));
            this._pls.Points.Add(new Point(cx + r * s72, cy - r * c72));
            this._pls.Points.Add(new Point(cx - r * s36, cy + r * c36));
            this._pls.Points.Add(new Point(cx, cy - r));

            this._pf.Segments.Add(this._pls);
            this._pf.IsClosed = true;

            // Nonzero also fills the central pentagon, where the self-crossing outline would leave
            // a hole under EvenOdd.
            this._pg.FillRule = FillRule.Nonzero;
            this._pg.Figures.Add(this._pf);

            this._shape.Geometry = this._pg;
        }
    }
}
