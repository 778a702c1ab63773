/*
 * Adds the pieces of a horizontal dimension line to the inherited DrawingGroup: diagonal slash
 * marks, vertical ticks and a length label in meters. Each override appends one drawing or one
 * text item and keeps no state of its own.
 */
using BelleLix.HomePresenter2D.Properties;
using BelleLix.HomeModel;
using BelleLix.MathEx;
using BelleLix.HomePresenter2D;
using System.Windows;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Presenters.Dimensioning
{
    /// <summary>
    /// 横方向の寸法線の描画機能を提供します。
    /// </summary>
    public class DimensionLineHorizPresenter : DimensionLinePresenter
    {
        //■コンストラクタ
        public DimensionLineHorizPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        { }   

        protected override void AddSlash(Point loc)
        {
            LineGeometry line = new LineGeometry();
            // The slash spans 0.1 along both axes on each side of loc, so it is a 45-degree stroke
            // about 0.28 long centred on loc.
            line.StartPoint = loc - new Vector(0.1, 0.1);
            line.EndPoint = loc + new Vector(0.1, 0.1);

            GeometryDrawing drawing = new GeometryDrawing();
            drawing.Geometry = line;
            drawing.Pen = new Pen(Brushes.Blue, 0.02);

            DrawingGroup.Children.Add(drawing);
        }

        // 目盛りを追加
        protected override void AddTick(Point loc)
        {
            GeometryDrawing tick = new GeometryDrawing();
            LineGeometry line = new LineGeometry();
            // The tick is not centred: it runs from 0.1 on one side of loc in Y to 1 on the other,
            // 1.1 in all.
            line.StartPoint = loc - new Vector(0, 0.1);
            line.EndPoint = loc + new Vector(0, 1);
            tick.Geometry = line;
            tick.Pen = new Pen(Brushes.Blue, 0.01);
            DrawingGroup.Children.Add(tick);
        }

        protected override void AddDimensionTextCore(double dist, Point loc)
        {
            // F2 rounds to two decimals, so a dist of 3.456 becomes "3.46" followed by the meter
            // resource string.
            string text = string.Format("{0:F2}{1}", dist, Properties.Resource.Meter);
            // Adding half of dist to loc.X centres the label horizontally when loc is the left end
            // of the measured span.
            AddText(DrawingGroup, text, loc.X + dist / 2, loc.Y, 0);
        }
    }
}
