/*
 * Draws the end ticks of a horizontal dimension line by overriding AddTick, adding each tick as a
 * thin blue line to the inherited DrawingGroup.
 */
using BelleLix.HomeModel;
using System.Windows;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    /// <summary>
    /// Dimension line along horizontal axis. </summary>
    public class DimensionLineTopPresenter : DimensionLineHorizPresenter
    {
        public DimensionLineTopPresenter( HomeObject homeObject, HomeViewport hv )
            : base( homeObject, hv )
        {
        }
        protected override void AddTick( Point loc )
        {
            GeometryDrawing drw1 = new GeometryDrawing();
            LineGeometry gm1 = new LineGeometry();
            // The tick spans Y from loc.Y - 1 to loc.Y + 0.1, so it reaches mostly to one side of
            // the line.
            gm1.StartPoint = loc - new Vector( 0, 1 );
            gm1.EndPoint = loc + new Vector( 0, 0.1 );
            drw1.Geometry = gm1;
            drw1.Pen = new Pen( Brushes.Blue, 0.01 );

            DrawingGroup.Children.Add( drw1 );
        }
    }
}
