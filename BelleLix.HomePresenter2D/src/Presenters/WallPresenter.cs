using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Tools;

namespace BelleLix.HomePresenter2D.Presenters
{
    /// <summary>
    /// Draws a wall as its plan outline in the wall's frame (start junction at the origin, +X
    /// along the wall), mitred where its long surfaces meet their neighbours. Below the outline lie
    /// the two halves of the wall, each hit-tested as its long surface: the wall is picked first,
    /// and when a drag filters it out (a door, window or paint), the side under the mouse is.
    /// </summary>
    [HomeObject(typeof(Wall))]
    public class WallPresenter : HomeObjectPresenter
    {
        private static readonly Pen _pen = new Pen(Brushes.Black, 0.01);
        private static readonly Pen _highLightPen = new Pen(Brushes.Red, 0.02);

        private readonly Wall _wall;
        private readonly GeometryDrawing _body = new GeometryDrawing { Brush = Brushes.DimGray };
        private readonly GeometryDrawing[] _sides =
        {
            new GeometryDrawing { Brush = Brushes.Transparent },
            new GeometryDrawing { Brush = Brushes.Transparent }
        };

        public WallPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
            _wall = (Wall)homeObject;
        }

        protected override void InitialUpdateContentCore()
        {
            ContentUnderChildren.Children.Add(_body);
            // Surfaces 0 (left) and 2 (right) are the long sides; their presenters exist already,
            // as the children are built before the content.
            for (int i = 0; i < 2; i++)
            {
                DrawingVisual side = CreateDrawingVisual(_sides[i]);
                SetObjectPresenter(side, GetChildPresenter(_wall.Surface(2 * i)));
                Visual.Children.Insert(0, side);
            }
        }

        protected override void UpdateContentCore(string hint)
        {
            double length = _wall.Length, w = _wall.Thickness / 2;
            WallSurface left = _wall.Surface(0), right = _wall.Surface(2);
            Point start = new Point(), end = new Point(length, 0);
            Point[] rightSide = { start, new Point(right.SurfaceStart, -w), new Point(length + right.SurfaceEnd, -w), end };
            Point[] leftSide = { end, new Point(length - left.SurfaceStart, w), new Point(-left.SurfaceEnd, w), start };

            _body.Geometry = Polygon(rightSide.Concat(leftSide.Skip(1)), null);
            // The halves sit in visuals of their own, outside ContentUnderChildren, so they take
            // the wall's transform themselves.
            _sides[0].Geometry = Polygon(leftSide, ContentUnderChildren.Transform);
            _sides[1].Geometry = Polygon(rightSide, ContentUnderChildren.Transform);
        }

        protected override void UpdateHomeObjectState()
        {
            _body.Pen = (HomeObjectState & HomeObjectState.HighLight) != 0 ? _highLightPen : _pen;
        }

        private static Geometry Polygon(IEnumerable<Point> points, Transform transform)
        {
            var figure = new PathFigure { StartPoint = points.First(), IsClosed = true };
            figure.Segments.Add(new PolyLineSegment(points.Skip(1), true));
            var geometry = new PathGeometry { Transform = transform };
            geometry.Figures.Add(figure);
            return geometry;
        }
    }
}
