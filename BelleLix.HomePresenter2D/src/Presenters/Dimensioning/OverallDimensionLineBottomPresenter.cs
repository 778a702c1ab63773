using BelleLix.HomeModel;
using BelleLix.HomeModel.Dimensioning;
using BelleLix.HomePresenter2D.Tools;
using System.Windows;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    /// <summary>
    /// One length from the first to the last wall junction of the bottom line group: the
    /// horizontal counterpart of OverallDimensionLineLeftPresenter.
    /// </summary>
    [HomeObject(typeof(OverallDimensionLineBottom))]
    public class OverallDimensionLineBottomPresenter : DimensionLineHorizPresenter
    {
        GeometryDrawing _draw = new GeometryDrawing();

        public OverallDimensionLineBottomPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
            _draw.Pen = new Pen(Brushes.Blue, 0.01);
        }

        protected override void UpdateContentCore(string hint)
        {
            DrawingGroup.Children.Clear();
            DrawingGroup.Children.Add(_draw);
            DimensionLineGroup lineGroup = ((OverallDimensionLineBottom)HomeObject).LineGroup;
            Rect rect = lineGroup.DimensionContainer.Bound;

            // The line is drawn 1 unit below the group position and runs the full width of the
            // container's bounds.
            Point dim = new Point(0, lineGroup.Position - 1.0);
            _draw.Geometry = new LineGeometry(new Point(rect.Left, dim.Y), new Point(rect.Right, dim.Y));

            dim.X = lineGroup.WallJunctions[0].WorldLocation.X;
            AddTick(dim);
            AddSlash(dim);

            double endX = lineGroup.WallJunctions[lineGroup.WallJunctions.Count - 1].WorldLocation.X;
            AddDimensionText(endX - dim.X, dim);

            dim.X = endX;
            AddTick(dim);
            AddSlash(dim);
        }

        protected override void AddTick(Point loc)
        {
            GeometryDrawing draw = new GeometryDrawing();
            // The tick runs 0.1 units below the line and 2 units up, toward the walls.
            draw.Geometry = new LineGeometry(loc - new Vector(0, 0.1), loc + new Vector(0, 2));
            draw.Pen = new Pen(Brushes.Blue, 0.01);
            DrawingGroup.Children.Add(draw);
        }
    }
}
