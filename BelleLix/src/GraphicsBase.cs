/*
 * Each change of selection, and each NotifyPropertyChanged call, reruns Draw through
 * RefreshDrawing, which replaces the visual's content. Subclasses supply the handle positions, hit
 * testing and moves that the handles rely on.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace BelleLix
{
    /// <summary>
    /// A shape drawn on the DrawingCanvas. It redraws itself whenever it changes or is selected;
    /// a selected shape shows its handles.
    /// </summary>
    public abstract class GraphicsBase : DrawingVisual
    {
        private const double HandleSize = 8;
        private bool _isSelected;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RefreshDrawing();
            }
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            RefreshDrawing();
        }

        public virtual void Draw(DrawingContext dc)
        {
            if (!IsSelected)
                return;
            // Handles are numbered from 1 to HandleCount, and GetHandle is asked for those
            // numbers.
            for (int i = 1; i <= HandleCount; i++)
                dc.DrawRectangle(Brushes.White, new Pen(Brushes.Black, 1), GetHandleRectangle(i));
        }

        public abstract int HandleCount { get; }
        public abstract Point GetHandle(int handleNumber);
        public abstract int MakeHitTest(Point point);
        public abstract bool Contains(Point point);
        public abstract void Move(double deltaX, double deltaY);
        public abstract void MoveHandleTo(Point point, int handleNumber);
        public abstract Cursor GetHandleCursor(int handleNumber);

        public Rect GetHandleRectangle(int handleNumber)
        {
            var point = GetHandle(handleNumber);
            // Gives an 8 by 8 square centred on the handle, so a handle at (100, 50) gives
            // Rect(96, 46, 8, 8).
            return new Rect(point.X - HandleSize / 2, point.Y - HandleSize / 2, HandleSize, HandleSize);
        }

        public void RefreshDrawing()
        {
            // RenderOpen discards the previous drawing, and the new one is committed only when the
            // context is disposed at the end of the using block.
            using (var dc = RenderOpen())
            {
                Draw(dc);
            }
        }
    }
}
