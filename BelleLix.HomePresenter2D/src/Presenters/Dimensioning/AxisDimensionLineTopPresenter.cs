/*
 * Draws a horizontal chain of dimensions for a dimension line group. A blue baseline spans the
 * container bounds, and each wall junction gets a tick and a slash at its X position. Between each
 * pair of consecutive junctions, a length label is placed. UpdateContentCore rebuilds all of this
 * on every call, but the baseline's pen is set only in InitialUpdateContentCore, so that method
 * has to run first.
 */
using BelleLix.HomeModel;
using BelleLix.HomeModel.Dimensioning;
using BelleLix.HomePresenter2D.Tools;
using System.Windows;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    [HomeObject(typeof(AxisDimensionLineTop))]
    public class AxisDimensionLineTopPresenter : DimensionLineTopPresenter
    {
        GeometryDrawing _boneLine = new GeometryDrawing();

        public AxisDimensionLineTopPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
        }

        protected override void InitialUpdateContentCore()
        {
            base.InitialUpdateContentCore();
            DrawingGroup.Children.Add(_boneLine);
            _boneLine.Pen = new Pen(Brushes.Blue, 0.01);
        }

        protected override void UpdateContentCore(string hint)
        {
            // Clearing removes the previous update's ticks, slashes and labels. The baseline is
            // re-added first so everything added after it draws on top.
            DrawingGroup.Children.Clear();
            DrawingGroup.Children.Add(_boneLine);
            AxisDimensionLineTop dl = (AxisDimensionLineTop)HomeObject;
            DimensionLineGroup lineGroup = dl.LineGroup;
            DimensionContainer container = lineGroup.DimensionContainer;

            Rect rect = container.Bound;

            // The Y coordinate is fixed at the group's Position plus 0.5 for every element. The X
            // coordinate is overwritten for each junction below.
            Point dim = new Point(0, lineGroup.Position + 0.5);

            LineGeometry lg = new LineGeometry();
            // The baseline overhangs the bounds by 0.1 on each side, so bounds from X 0 to width 5
            // give a line from -0.1 to 5.1.
            var l1 = new Point(rect.Location.X - 0.1, dim.Y);
            var l2 = new Point(rect.Location.X + rect.Width + 0.1, dim.Y);
            lg.StartPoint = l1;
            lg.EndPoint = l2;
            _boneLine.Geometry = lg;

            // Indexing junction 0 requires at least one junction in the group.
            var ws = lineGroup.WallJunctions[0].WorldLocation;
            dim.X = ws.X;
            AddTick(dim);
            AddSlash(dim);

            for(int i = 1; i < lineGroup.WallJunctions.Count; i++)
            {
                var we = lineGroup.WallJunctions[i].WorldLocation;
                // The length is the signed X difference from the previous junction, and the label
                // is placed at that previous junction. For example, junctions at X 0, 3 and 7 give
                // labels 3 at X 0 and 4 at X 3.
                double length = we.X - dim.X;
                AddDimensionText(length, dim);

                dim.X = lineGroup.WallJunctions[i].WorldLocation.X;
                AddTick(dim);
                AddSlash(dim);
            }
        }

        protected override void AddTick(Point loc)
        {
            GeometryDrawing draw = new GeometryDrawing();
            LineGeometry lg = new LineGeometry();
            // The tick runs 1.5 units toward negative Y and 0.1 toward positive Y from the
            // junction point.
            lg.StartPoint = loc - new Vector(0, 1.5);
            lg.EndPoint = loc + new Vector(0, 0.1);
            draw.Geometry = lg;
            draw.Pen = new Pen(Brushes.Blue, 0.01);
            DrawingGroup.Children.Add(draw);
        }
    }
}
