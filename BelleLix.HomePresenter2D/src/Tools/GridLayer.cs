/*
 * Builds a vector grid centred on the origin, spanning -15 to 15 on both axes, as one DrawingGroup
 * that carries a TranslateTransform. Lines are GridSpace apart, with a stronger pen for the two
 * axis lines and a darker pen for every fifth line out from them. Setting a different GridSpace
 * rebuilds every child drawing from scratch.
 */
using System.Windows;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Tools
{
    public class GridLayer
    {
        #region ... Variables ...
        private const int GridSlices = 5;
        /// <summary>
        /// The transform is attached to the drawing in the constructor; this class never changes
        /// its offsets.
        /// </summary>
        private TranslateTransform _gridTransform = new TranslateTransform();
        private DrawingGroup _drawing = new DrawingGroup();
        private double _gridSpace = 1.0;
        /// <summary>
        /// These are half extents: each line runs from -15 to 15, so the grid covers 30 by 30
        /// units.
        /// </summary>
        private readonly Size GridSize = new Size(15, 15);
        #endregion

        #region ... Constructors ...
        public GridLayer()
        {
            _drawing.Transform = _gridTransform;
            UpdateDrawing();
        }
        #endregion
        
        #region ... Properties ...
        public Drawing Drawing
        {
            get { return _drawing; }
        }

        public double GridSpace
        {
            get { return _gridSpace; }

            set
            {
                // The comparison is exact, so assigning the current spacing again skips the
                // rebuild.
                if (value != _gridSpace)
                {
                    _gridSpace = value;
                    UpdateDrawing();
                }
            }
        }
        #endregion

        #region ... Functions ...
        private void UpdateDrawing()
        {
            double xh = GridSize.Width;
            double yh = GridSize.Height;
            _drawing.Children.Clear();

            // light grid
            var lightGridBrush = new SolidColorBrush(Color.FromArgb(128, 32, 32, 32));
            // Freezing the brushes and pens makes them immutable, so the many line drawings built
            // below can share them without change tracking.
            lightGridBrush.Freeze();
            var lightGridPen = new Pen(lightGridBrush, 0.01*1.5);
            lightGridPen.Freeze();

            // dark grid
            var darkGridBrush = new SolidColorBrush(Color.FromArgb(128, 64, 0, 0));
            darkGridBrush.Freeze();
            var darkGridPen = new Pen(darkGridBrush, 0.02*1.5);
            darkGridPen.Freeze();
            
            // axis grid
            var axisGridBrush = new SolidColorBrush(Color.FromArgb(128, 128, 128, 0));
            axisGridBrush.Freeze();
            var axisGridPen = new Pen(axisGridBrush, 0.04);
            axisGridPen.Freeze();

            // The step must be positive: with zero, i never grows and the loops below never end.
            double step = GridSpace;
            double i;
            int count;

            #region ... Horizontal Lines ...
            i = 0;
            double bound = yh*1.0;
            count = 0;
            // With a step of 1, i runs from 0 to 15 in 16 passes; pass 0 gets the axis pen and
            // passes 5, 10 and 15 the dark pen. Each pass adds lines at +i and -i, so at i = 0 the
            // axis line is added twice.
            while (i <= bound)
            {
                Pen pen;
                if (count == 0)
                    pen = axisGridPen;
                else if (count%GridSlices == 0)
                    pen = darkGridPen;
                else
                    pen = lightGridPen;
                
                _drawing.Children.Add(CreateLineDrawing(pen, new Point(-xh, i), new Point(xh, i)));
                _drawing.Children.Add(CreateLineDrawing(pen, new Point(-xh, -i), new Point(xh, -i)));
                ++count;
                i += step;
            }
            #endregion

            #region ... Vertical Lines ...
            // The vertical lines repeat the same counting along X, with i and the count restarted
            // from zero.
            bound = xh*1.0;
            i = 0;
            count = 0;
            while (i <= bound)
            {
                Pen pen;
                if (count == 0)
                    pen = axisGridPen;
                else if (count%GridSlices == 0)
                    pen = darkGridPen;
                else
                    pen = lightGridPen;

                _drawing.Children.Add(CreateLineDrawing(pen, new Point(i, -yh), new Point(i, yh)));
                _drawing.Children.Add(CreateLineDrawing(pen, new Point(-i, -yh), new Point(-i, yh)));
                ++count;
                i += step;
            }
            #endregion
        }

        /// <summary>
        /// The returned drawing and its geometry are frozen and cannot be edited, which is why
        /// UpdateDrawing clears the group and recreates every line instead of adjusting the
        /// existing ones.
        /// </summary>
        private static Drawing CreateLineDrawing(Pen pen, Point startPoint, Point endPoint)
        {
            var drawing = new GeometryDrawing();
            var geometry = new LineGeometry(startPoint, endPoint);
            geometry.Freeze();
            drawing.Geometry = geometry;
            drawing.Pen = pen;
            drawing.Freeze();
            return drawing;
        }
        #endregion
    }
}
