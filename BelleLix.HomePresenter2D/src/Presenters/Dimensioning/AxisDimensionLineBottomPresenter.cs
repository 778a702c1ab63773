/*
 * Draws a horizontal dimension row below a group of wall junctions. It draws one blue baseline
 * across the container's bound, plus a tick and a slash at each junction's world X, and a length
 * text for each gap between neighbouring junctions. Every update clears the drawing group and
 * rebuilds all of it, keeping only the baseline drawing object between updates.
 */
using System.Windows;
using System.Windows.Media;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.HomeModel;
using BelleLix.HomeModel.Dimensioning;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    [HomeObject(typeof (AxisDimensionLineBottom))]
    public class AxisDimensionLineBottomPresenter : DimensionLineHorizPresenter
    {
        private GeometryDrawing _boneLine = new GeometryDrawing();

        public AxisDimensionLineBottomPresenter(HomeObject homeObject, HomeViewport hv) : base(homeObject, hv)
        {
        }


        protected override void InitialUpdateContentCore()
        {
            // The baseline is added after the base setup, and its pen is set only here, so each
            // later rebuild re-adds the same object with the same pen.
            base.InitialUpdateContentCore();
            DrawingGroup.Children.Add(_boneLine);
            _boneLine.Pen = new Pen(Brushes.Blue, 0.01);
        }

        protected override void UpdateContentCore(string hint)
        {
            // Clearing first drops the ticks, slashes and texts of the previous layout, so
            // junctions that were removed leave nothing behind.
            DrawingGroup.Children.Clear();
            DrawingGroup.Children.Add(_boneLine);
            var homeObj = (AxisDimensionLineBottom) HomeObject;
            DimensionLineGroup lineGroup = homeObj.LineGroup;

            DimensionContainer dc = lineGroup.DimensionContainer;
            Rect bound = dc.Bound;

            // The row sits 0.5 below lineGroup.Position, and the baseline overhangs the bound by
            // 0.1 on each side: for a bound at X 2 and width 10, it runs from 1.9 to 12.1.
            var start = new Point(0, lineGroup.Position - 0.5);
            var lineGeometry = new LineGeometry();
            lineGeometry.StartPoint = new Point(bound.Location.X - 0.1, start.Y);
            lineGeometry.EndPoint = new Point(bound.Location.X + bound.Width + 0.1, start.Y);

            _boneLine.Geometry = lineGeometry;
            // Index 0 is read unconditionally, so the group needs at least one junction; a single
            // junction gives one tick and one slash and no text.
            start.X = lineGroup.WallJunctions[0].WorldLocation.X;
            AddTick(start);
            AddSlash(start);

            for (int i = 1; i < lineGroup.WallJunctions.Count; ++i)
            {
                // Each text gets the distance from the previous junction and that junction's
                // point: junctions at X 0, 3 and 7.5 give a text of 3 at X 0 and a text of 4.5 at
                // X 3.
                double val = lineGroup.WallJunctions[i].WorldLocation.X - start.X;

                AddDimensionText(val, start);

                start.X = lineGroup.WallJunctions[i].WorldLocation.X;
                
                AddTick(start);
                AddSlash(start);
            }
        }

        /// <summary>
        /// The tick runs from 0.1 below to 1.5 above the row's Y, for a total length of 1.6, and it
        /// is added straight into the drawing group that the next update clears.
        /// </summary>
        protected override void AddTick(Point loc)
        {
            var geom = new GeometryDrawing();

            var line = new LineGeometry();
            line.StartPoint = loc - new Vector(0, 0.1);
            line.EndPoint = loc + new Vector(0, 1.5);
            geom.Geometry = line;
            geom.Pen = new Pen(Brushes.Blue, 0.01);
            DrawingGroup.Children.Add(geom);
        }
    }
}
