/*
 * Draws the tick marks of a vertical dimension line as short horizontal blue strokes, each added
 * to the inherited drawing group.
 */
using System.Windows;
using System.Windows.Media;
using BelleLix.HomeModel;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    public class DimensionLineRightPresenter : DimensionLineVertPresenter
    {
        public DimensionLineRightPresenter(HomeObject homeObject, HomeViewport hv) : base(homeObject, hv) { }
        protected override void AddTick(Point loc) {
            GeometryDrawing tickDrawing = new GeometryDrawing();
            LineGeometry tickLine = new LineGeometry();
            // The tick runs from one unit left of loc to 0.1 right of it, so for loc (5,2) it
            // spans (4,2) to (5.1,2).
            tickLine.StartPoint = loc - new Vector(1, 0);
            tickLine.EndPoint = loc + new Vector(0.1, 0);
            tickDrawing.Geometry = tickLine;
            tickDrawing.Pen = new Pen(Brushes.Blue, 0.01);
            DrawingGroup.Children.Add(tickDrawing);
        }
    }
}
