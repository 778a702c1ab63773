/*
 * Draws a light fixture in 2D as one outlined shape: two ellipses sharing a centre, crossed by a
 * horizontal and a vertical line, all centred on the origin. It fills that shape with a colour
 * picked from the selection state and whether the object is new. InitialUpdateContentCore builds
 * the geometry once and attaches it under the presenter's children, and UpdateHomeObjectState only
 * swaps the fill brush on that same drawing.
 */
using System.Windows.Media;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D;
using BelleLix.HomePresenter2D.Presenters;
using BelleLix.HomePresenter2D.Tools;

namespace BelleLix.Wiring.Presenter2D
{
    /// <summary>
    ///   Light fixture presenter
    /// </summary>
    [HomeObject(typeof (HighVoltage.LightFixture))]
    public class LightFixturePresenter : HomeObjectPresenter
    {
        /// <summary>
        /// Holds all the fixture geometry; its pen and geometry are set once, and only its Brush
        /// changes afterwards.
        /// </summary>
        private GeometryDrawing _drawBlack = new GeometryDrawing();

        private DrawingGroup _draw = new DrawingGroup();

        public LightFixturePresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
        }
      

        protected override void InitialUpdateContentCore()
        {
            base.InitialUpdateContentCore();

            ContentUnderChildren.Children.Add(_draw);


            // A thin outline: 0.01 is in the same units as the shapes below, whose largest extent
            // is 1.
            _drawBlack.Pen = new Pen(Brushes.Black, 0.01);

            _draw.Children.Add(_drawBlack);

          


            // The outer ellipse is 0.4 wide and 0.6 tall, and the bulb below is half that on each
            // axis.
            EllipseGeometry cup = new EllipseGeometry();
            cup.Center = new System.Windows.Point(0, 0);
            cup.RadiusX = 0.2;
            cup.RadiusY = 0.3;

            EllipseGeometry bulb = new EllipseGeometry();
            bulb.Center = new System.Windows.Point(0, 0);
            bulb.RadiusX = 0.1;
            bulb.RadiusY = 0.15;



            // Both lines run from -0.5 to 0.5, so they cross at the centre and reach past both
            // ellipses.
            LineGeometry l1 = new LineGeometry();
            l1.StartPoint = new System.Windows.Point(-0.5, 0);
            l1.EndPoint = new System.Windows.Point(0.5, 0);



            LineGeometry l2 = new LineGeometry();
            l2.StartPoint = new System.Windows.Point(0, 0.5);
            l2.EndPoint = new System.Windows.Point(0, -0.5);

            GeometryGroup total = new GeometryGroup();
            total.Children.Add(cup);
            total.Children.Add(bulb);
            total.Children.Add(l1);
            total.Children.Add(l2);

            _drawBlack.Geometry = total;

        }


        protected override void UpdateHomeObjectState()
        {
            // Selected is tested as a bit flag, so other flags do not affect the result; a
            // selected fixture is GreenYellow, or Red if new, and an unselected one is Bisque, or
            // Brown if new.
            if ((HomeObject.HomeObjectState & HomeObjectState.Selected) != 0)
            {
                _drawBlack.Brush = Brushes.LightGray;

                if (!HomeObject.IsNew)
                {
                    _drawBlack.Brush = Brushes.GreenYellow;
                }
                else
                {
                    _drawBlack.Brush = Brushes.Red;
                }
            }
            else
            {
                _drawBlack.Brush = Brushes.DarkGray;

                if (!HomeObject.IsNew)
                {
                    _drawBlack.Brush = Brushes.Bisque;
                }
                else
                {
                    _drawBlack.Brush = Brushes.Brown;
                }
            }
        }
    }
}
