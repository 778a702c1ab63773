/*
 * Draws the slashes, ticks and rotated length label of a vertical dimension line through
 * overridden base hooks, appending blue drawings to the inherited DrawingGroup.
 */
using BelleLix.HomeModel;
using System.Windows;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    /// <summary>
    /// Dimension line along vertical axis. </summary>
    public class DimensionLineVertPresenter : DimensionLinePresenter
    {
        public DimensionLineVertPresenter( HomeObject homeObject, HomeViewport hv )
            : base( homeObject, hv )
        {
        }

        protected override void AddSlash( Point loc )
        {
            LineGeometry gm = new LineGeometry();
            // A 0.2 by 0.2 diagonal centred on loc, drawn with twice the tick pen width.
            gm.StartPoint = new Point( loc.X - 0.1, loc.Y + 0.1 );
            gm.EndPoint = new Point( loc.X + 0.1, loc.Y - 0.1 );
            GeometryDrawing drw = new GeometryDrawing();
            drw.Geometry = gm;
            drw.Pen = new Pen( Brushes.Blue, 0.02 );

            DrawingGroup.Children.Add( drw );       
        }

        protected override void AddTick( Point loc )
        {
            GeometryDrawing drw1 = new GeometryDrawing();
            LineGeometry gm1 = new LineGeometry();
            // The tick spans X from loc.X - 0.1 to loc.X + 1, mostly to one side.
            gm1.StartPoint = loc - new Vector( 0.1, 0 );
            gm1.EndPoint = loc + new Vector( 1, 0 );
            drw1.Geometry = gm1;
            drw1.Pen = new Pen( Brushes.Blue, 0.01 );

            DrawingGroup.Children.Add( drw1 );            
        }

        protected override void AddDimensionTextCore( double dist, Point loc )
        {
            string text = string.Format( "{0:F2}{1}", dist, Properties.Resource.MeterUnit );

            // The label sits midway along the line, rotated 90; a dist of 3.5 gives "3.50" plus
            // the unit at loc.Y + 1.75.
            AddText( DrawingGroup, text, loc.X, loc.Y + dist / 2, 90 );
        }

    }
}
