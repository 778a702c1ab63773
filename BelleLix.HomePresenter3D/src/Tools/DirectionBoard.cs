using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace BelleLix.HomePresenter3D.Tools
{
    /// <summary>
    /// Overlay shown while walking with the mouse: a ring around the press point (the dead zone)
    /// and an arrow from it to the mouse.
    /// </summary>
    public class DirectionBoard : Canvas
    {
        private const double Radius = 20;
        private readonly Ellipse _ring = new Ellipse { Width = 2 * Radius, Height = 2 * Radius, Stroke = Brushes.White, StrokeThickness = 2 };
        private readonly Line _arrow = new Line { Stroke = Brushes.White, StrokeThickness = 3 };

        public DirectionBoard()
        {
            IsHitTestVisible = false;
            Visibility = Visibility.Hidden;
            Children.Add(_ring);
            Children.Add(_arrow);
        }

        public void SetCenter(Point center)
        {
            SetLeft(_ring, center.X - Radius);
            SetTop(_ring, center.Y - Radius);
            _arrow.X1 = _arrow.X2 = center.X;
            _arrow.Y1 = _arrow.Y2 = center.Y;
        }

        public void SetDirection(Point point)
        {
            _arrow.X2 = point.X;
            _arrow.Y2 = point.Y;
        }
    }
}
