/*
 * Draws one overall vertical dimension to the left of a dimension line group. A blue line at X =
 * Position - 1.0 spans exactly the height of the container bounds. Ticks and slashes mark only the
 * first and last wall junction, and one label gives the total length between them, so intermediate
 * junctions are ignored. _textGroup, which holds _textDraw, is re-added with the line on every
 * update, after the clear that drops the previous ticks and labels. The line's pen is set only in
 * InitialUpdateContentCore, so that method must run before updates.
 */
using BelleLix.HomeModel;
using BelleLix.HomeModel.Dimensioning;
using BelleLix.HomePresenter2D.Tools;
using System.Windows;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    [HomeObject(typeof(OverallDimensionLineLeft))]
    public class OverallDimensionLineLeftPresenter : DimensionLineVertPresenter
    {
        GeometryDrawing _draw = new GeometryDrawing();
        GeometryDrawing _textDraw = new GeometryDrawing();
        DrawingGroup _textGroup = new DrawingGroup();

        public OverallDimensionLineLeftPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
        }

        protected override void InitialUpdateContentCore()
        {
            base.InitialUpdateContentCore();
            DrawingGroup.Children.Add(_draw);
            DrawingGroup.Children.Add(_textGroup);
            _textGroup.Children.Add(_textDraw);
            _draw.Pen = new Pen(Brushes.Blue, 0.01);
        }

        protected override void UpdateContentCore(string hint)
        {
            DrawingGroup.Children.Clear();
            DrawingGroup.Children.Add(_draw);
            DrawingGroup.Children.Add(_textGroup);
            OverallDimensionLineLeft dl = (OverallDimensionLineLeft)HomeObject;
            DimensionLineGroup lineGroup = dl.LineGroup;
            DimensionContainer container = lineGroup.DimensionContainer;
            
            Rect rect = container.Bound;
            // Only X is fixed here, one unit toward negative X from the group Position. Y is set
            // from the junctions below.
            Point dim = new Point(lineGroup.Position - 1.0, 0);

            LineGeometry lg = new LineGeometry();
            var l1 = new Point(dim.X, rect.Location.Y);
            var l2 = new Point(dim.X, rect.Location.Y + rect.Height);
            lg.StartPoint = l1;
            lg.EndPoint = l2;
            _draw.Geometry = lg;

            // At least one junction is needed. With exactly one junction, the first and last are
            // the same, the length is 0 and both ticks coincide.
            var ws = lineGroup.WallJunctions[0].WorldLocation;
            dim.Y = ws.Y;
            AddTick(dim);
            AddSlash(dim);

            var we = lineGroup.WallJunctions[lineGroup.WallJunctions.Count - 1].WorldLocation;
            // The label shows the signed span from the first junction to the last, placed at the
            // first. For example, Y 2 and Y 10 give 8 at Y 2.
            double length = we.Y - dim.Y;
            AddDimensionText(length, dim);
            
            dim.Y = lineGroup.WallJunctions[lineGroup.WallJunctions.Count - 1].WorldLocation.Y;
            AddTick(dim);
            AddSlash(dim);
        }

        protected override void AddTick(Point loc)
        {
            GeometryDrawing draw = new GeometryDrawing();
            LineGeometry lg = new LineGeometry();
            // The tick runs 0.1 toward negative X and 2 toward positive X. With Position 4, the
            // line sits at X 3 and the tick spans X 2.9 to 5.
            lg.StartPoint = loc - new Vector(0.1, 0);
            lg.EndPoint = loc + new Vector(2, 0);
            draw.Geometry = lg;
            draw.Pen = new Pen(Brushes.Blue, 0.01);
            DrawingGroup.Children.Add(draw);
        }
    }
}
