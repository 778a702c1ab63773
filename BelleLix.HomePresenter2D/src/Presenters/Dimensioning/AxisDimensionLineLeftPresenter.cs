/*
 * Draws a vertical axis dimension line to the left of a group of wall junctions. A blue bone line
 * sits at the group's position minus 0.5 and runs 0.1 past the dimension container's bounds at
 * each end. Each junction's Y gets a tick and a slash, and each pair of consecutive junctions gets
 * a text with the Y distance between them. Each content update rebuilds the whole drawing.
 */
using System.Windows;
using System.Windows.Media;
using BelleLix.HomeModel.Dimensioning;
using BelleLix.HomePresenter2D.Tools;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    [HomeObject(typeof(AxisDimensionLineLeft))]
    public class AxisDimensionLineLeftPresenter : DimensionLineVertPresenter
    {
        GeometryDrawing _boneLine = new GeometryDrawing();

        public AxisDimensionLineLeftPresenter(HomeModel.HomeObject homeObject, HomeViewport hv)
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
            // Clearing and re-adding the bone line stops ticks and texts from earlier updates
            // piling up; the group holds only the bone line before the marks are added again.
            DrawingGroup.Children.Clear();
            DrawingGroup.Children.Add(_boneLine);
            var axisLine = (AxisDimensionLineLeft)HomeObject;
            var group = axisLine.LineGroup;
            var dc = group.DimensionContainer;
            var bound = dc.Bound;
            var pos = new Point(group.Position-0.5, 0);
            
            var l = new LineGeometry();
            l.StartPoint = new Point(pos.X, bound.Location.Y - 0.1);
            l.EndPoint = new Point(pos.X, bound.Location.Y + bound.Height + 0.1);
            _boneLine.Geometry = l;

            // Junction 0 must exist or the indexing throws. For junctions at Y 0, 3 and 7, texts 3
            // and 4 are placed at Y 0 and Y 3, at the first junction of each pair.
            var p = group.WallJunctions[0].WorldLocation;
            pos.Y = p.Y;
            AddTick(pos);
            AddSlash(pos);
            for (int i = 1; i < group.WallJunctions.Count; i++)
			{
                var next_p = group.WallJunctions[i].WorldLocation;
                double dist = next_p.Y - pos.Y;
                AddDimensionText(dist, pos);
                pos.Y = group.WallJunctions[i].WorldLocation.Y;
                AddTick(pos);
                AddSlash(pos);
			}
        }

        protected override void AddTick(Point loc)
        {
            GeometryDrawing l_tick = new GeometryDrawing();
            LineGeometry l = new LineGeometry();
            l.StartPoint = loc - new Vector(0.1, 0);
            // The tick reaches 0.1 left of the bone line and 1.5 to its right.
            l.EndPoint = loc + new Vector(1.5, 0);
            l_tick.Geometry = l;
            l_tick.Pen = new Pen(Brushes.Blue, 0.01);
            DrawingGroup.Children.Add(l_tick);
        }
    }
}
