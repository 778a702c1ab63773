/*
 * A straight line between two points that draws itself with a pen of its own width and color,
 * offers its two endpoints as drag handles and answers hit tests. Start and End raise a change
 * notification only when the new point differs from the stored one. Move and MoveHandleTo change
 * the endpoints through those setters and then call RefreshDrawing. A hit test checks the handle
 * rectangles first, and only when the line is selected, then the stroke widened to at least 8
 * units.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace BelleLix
{
    /// <summary>
    /// A graphical line element.
    /// </summary>
    public class GraphicsLine : GraphicsBase
    {
        private Point _start, _end;

        public GraphicsLine(Point start, Point end, double lineWidth, System.Windows.Media.Color color)
        {
            this._start = start;
            this._end = end;
            this.LineWidth = lineWidth;
            this.Color = color;
        }

        /// <summary>
        /// Gives a zero-length line at the origin with width 0 and a transparent color, so nothing
        /// visible is drawn until the fields are set.
        /// </summary>
        public GraphicsLine()
            : this(new Point(), new Point(), 0, Colors.Transparent)
        {
        }

        internal Point Start
        {
            get { return this._start; }
            set
            {
                if (value != this._start)
                {
                    this._start = value;
                    this.NotifyPropertyChanged("Start");
                }
            }
        }

        internal Point End
        {
            get { return this._end; }
            set
            {
                if (value != this._end)
                {
                    this._end = value;
                    this.NotifyPropertyChanged("End");
                }
            }
        }

        protected double LineWidth { get; set; }
        protected System.Windows.Media.Color Color { get; set; }

        /// <summary>
        /// Plain Euclidean distance between the endpoints: for example (0,0) to (3,4) gives sqrt(9
        /// + 16) = 5.
        /// </summary>
        public double Length
        {
            get
            {
                return Math.Sqrt(
                                Math.Pow(this.End.X - this.Start.X, 2) +
                                Math.Pow(this.End.Y - this.Start.Y, 2));
            }
            
        }

        /// <summary>
        /// Keeps thin lines easy to click: a width of 2 tests as 8, while a width of 12 stays 12.
        /// </summary>
        protected double LineHitTestWidth
        {
            get
            {
                return Math.Max(8, this.LineWidth);
            }
        }

        /// <summary>
        /// Draw this line.
        /// </summary>
        /// <param name="dc">The drawing context.</param>
        public override void Draw(DrawingContext dc)
        {
            if (dc == null)
                throw new ArgumentNullException("DrawingContext");

            dc.DrawLine(new Pen(new SolidColorBrush(this.Color), LineWidth), this.Start, this.End);
            base.Draw(dc);
        }

        #region IGraphicsObject Implementation

        public override int HandleCount
        {
            get { return 2; }
        }

        /// <summary>
        /// Any number other than 1, including 0 or out-of-range values, returns End.
        /// </summary>
        public override Point GetHandle(int handleNumber)
        {
            //1 is the start, 2 is the end, so we can just return either
            if (handleNumber == 1)
                return this.Start;
            return this.End;
        }

        /// <summary>
        /// Returns the handle number (1 or 2) when a selected line's handle rectangle holds the
        /// point, 0 for a point on the stroke and -1 for a miss. Handles are checked first, so a
        /// click on an endpoint of a selected line resizes it instead of moving it.
        /// </summary>
        public override int MakeHitTest(Point point)
        {
            if (this.IsSelected)
                for (int i = 1; i <= this.HandleCount; i++)
                    if (this.GetHandleRectangle(i).Contains(point))
                        return i;

            if (this.Contains(point))
                return 0;

            return -1;
        }

        public override bool Contains(Point point)
        {
            LineGeometry lineGeometry =
             new LineGeometry(this.Start, this.End);

            // The brush is transparent because StrokeContains only uses the pen's thickness to
            // widen the stroke area.
            return lineGeometry.StrokeContains(new Pen(Brushes.Transparent,
             this.LineHitTestWidth), point);
        }

        public override void Move(double deltaX, double deltaY)
        {
            // Each setter raises its own notification, and RefreshDrawing runs only after both
            // endpoints have moved, so the redraw sees the whole shift.
            this.Start = new Point(this.Start.X + deltaX, this.Start.Y + deltaY);
            this.End = new Point(this.End.X + deltaX, this.End.Y + deltaY);
            this.RefreshDrawing();
        }

        public override void MoveHandleTo(Point point, int handleNumber)
        {
            // Like GetHandle, any handle number other than 1 moves End.
            if (handleNumber == 1)
                this.Start = point;
            else
                this.End = point;
            this.RefreshDrawing();
        }

        public override Cursor GetHandleCursor(int handleNumber)
        {
            switch (handleNumber)
            {
                case 1:
                case 2:
                    return Cursors.SizeAll;
                default:
                    return Cursors.Arrow;
            }
        }
        
        #endregion
    }
}
