/*
 * A line that also shows a length label above its midpoint. The label is LengthValue followed by
 * the unit string from FloorplanImportWizard.LengthUnit, set in red bold 12-point Verdana. The
 * label is drawn before base.Draw draws the line. LengthValue starts at 0 and is set from outside,
 * not worked out from the line's geometry.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Threading;


using BelleLix.LocResources;

namespace BelleLix
{
  /// <summary>
  /// A graphical text line element.
  /// </summary>
    public class GraphicsTextLine : GraphicsLine
  {
      private Typeface _typeFace;
      private double _lengthValue;
    public GraphicsTextLine(Point start, Point end, double width, 
        System.Windows.Media.Color color)
      : base(start, end, width, color)
    {
        _typeFace = new Typeface(new FontFamily("Verdana"),
        FontStyles.Normal, FontWeights.Bold, FontStretches.Normal);

        _lengthValue = 0;
    }

    public double LengthValue
    {
        get { return _lengthValue; }
        set
        {
            if (value != _lengthValue)
            {
                _lengthValue = value;
                this.NotifyPropertyChanged("LengthValue");
            }
        }
    }

    public override void Draw(DrawingContext dc)
    {
        // For a line from (0,0) to (100,40) the midpoint is (50,20). The text is centred on x =
        // 50, and its top sits one text height above y = 20, so the label rests just above the
        // line.
        double midX = (Start.X + End.X) / 2;
        double midY = (Start.Y + End.Y) / 2;
        string lengthUnit = FloorplanImportWizard.LengthUnit;
        string lengthValue = String.Format("{0}{1}", this.LengthValue, lengthUnit);
        FormattedText formattedLengthValue = new FormattedText(lengthValue,
        Thread.CurrentThread.CurrentUICulture,  FlowDirection.LeftToRight,
        _typeFace,  12.0,  Brushes.Red);

        dc.DrawText(formattedLengthValue,
            new Point(midX - formattedLengthValue.Width / 2, midY - formattedLengthValue.Height));

        base.Draw(dc);
    }
  }
}
