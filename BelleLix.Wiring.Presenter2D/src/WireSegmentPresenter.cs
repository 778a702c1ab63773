/*
 * Draws a wire segment as a straight line from the presenter's local origin to the segment's end
 * location. The line's colour comes from the owning wire's electric type, and its brush comes from
 * the selection state. The constructor casts the object to WireSegment, so it must be given one.
 * InitialUpdateContentCore sets the pen once, UpdateContentCore rebuilds the line, and
 * UpdateHomeObjectState sets the brush.
 */
using System.Windows;
using System.Windows.Media;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D;
using BelleLix.HomePresenter2D.Presenters;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.MathEx;

namespace BelleLix.Wiring.Presenter2D
{
    /// <summary>
    ///   Wire segment presenter
    /// </summary>
    [HomeObject(typeof (WireSegment))]
    public class WireSegmentPresenter : HomeObjectPresenter
    {
        private readonly WireSegment _wireSegment;
        private GeometryDrawing _draw = new GeometryDrawing();

        public WireSegmentPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
            _wireSegment = (WireSegment) homeObject;
        }

        protected override void InitialUpdateContentCore()
        {
            ContentUnderChildren.Children.Add(_draw);


            // Low voltage is tested first, so a type the helper reports as both gets green; a type
            // that is neither gets a thicker gray pen, 0.09 against 0.05.
            if (ElectricTypeHelper.IsLowVoltage(_wireSegment.Wire.ElectricType))
            {
                _draw.Pen = new Pen(Brushes.Green, 0.05);
            }
            else if (ElectricTypeHelper.IsHighVoltage(_wireSegment.Wire.ElectricType))
            {
                _draw.Pen = new Pen(Brushes.Blue, 0.05);
            }
            else
            {
                _draw.Pen = new Pen(Brushes.Gray, 0.09);
            }
        }

        protected override void UpdateContentCore(string hint)
        {
            // The line starts at (0,0) in the presenter's local coordinates, and the hint argument
            // is not used.
            Point from = new Point();
            Point to = _wireSegment.EndLocation.ToPoint();

            
            _draw.Geometry = new LineGeometry(from, to);
        }

        protected override void UpdateHomeObjectState()
        {
            // Selected is tested as a bit flag, giving LightBlue when it is set and DarkBlue
            // otherwise.
            if ((HomeObject.HomeObjectState & HomeObjectState.Selected) != 0)
            {
                _draw.Brush = Brushes.LightBlue;
            }
            else
            {
                _draw.Brush = Brushes.DarkBlue;
            }
        }
    }
}
