/*
 * Mirrors the left axis dimension presenter for the right side: the bone line sits at the junction
 * group's position plus 0.5, and ticks reach mostly leftward from it. Each update clears the
 * drawing group, re-adds the bone line and spans it over the dimension container's height with 0.1
 * extra at each end. It then walks the wall junctions in order, marking each with a tick and slash
 * and labelling each gap with its signed Y distance.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel.Dimensioning;
using BelleLix.HomePresenter2D.Presenters.Dimensioning;
using BelleLix.HomePresenter2D.Tools;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    [HomeObject(typeof(AxisDimensionLineRight))]
    public class AxisDimensionLineRightPresenter : DimensionLineRightPresenter
    {
        GeometryDrawing _boneLine = new GeometryDrawing();

        public AxisDimensionLineRightPresenter(HomeModel.HomeObject homeObject, HomeViewport hv)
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
            DrawingGroup.Children.Clear();
            DrawingGroup.Children.Add(_boneLine);
            var axisLine = (AxisDimensionLineRight)HomeObject;
            var group = axisLine.LineGroup;
            var dc = group.DimensionContainer;
            var bound = dc.Bound;
            var pos = new Point(group.Position+0.5, 0);
            
            var l = new LineGeometry();
            l.StartPoint = new Point(pos.X, bound.Location.Y - 0.1);
            l.EndPoint = new Point(pos.X, bound.Location.Y + bound.Height + 0.1);
            _boneLine.Geometry = l;

            // Distances are the next Y minus the previous one, so junctions listed in falling Y
            // order give negative values: Y 5 followed by Y 2 gives -3.
            Point3D p = group.WallJunctions[0].WorldLocation;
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
            // Here the tick runs from 1.5 left of the bone line to 0.1 right of it, the reverse of
            // the left-side presenter.
            l.StartPoint = loc - new Vector(1.5, 0);
            l.EndPoint = loc + new Vector(0.1, 0);
            l_tick.Geometry = l;
            l_tick.Pen = new Pen(Brushes.Blue, 0.01);
            DrawingGroup.Children.Add(l_tick);
        }
    }
}
