/*
 * A canvas that hosts drawn objects as its own visual children and keeps one red ruler line on it.
 * Objects live in a VisualCollection, which the VisualChildrenCount and GetVisualChild overrides
 * expose to layout and rendering. Selection is a flag on each GraphicsBase item. On Loaded the
 * ruler is built at the canvas center, takes the length value stored by UpdateLengthValue, and is
 * added as the only selected object. Later size changes rescale its end points.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;

namespace BelleLix
{
    public class DrawingCanvas : Canvas
    {
        /// <summary>
        /// Created with this canvas as parent, so anything added here becomes a visual child of the
        /// canvas.
        /// </summary>
        private VisualCollection _graphicsList;
        private SelectTool _selectTool;
        /// <summary>
        /// Length value copied into the ruler when Loaded builds it.
        /// </summary>
        double _lengthValue;

        public DrawingCanvas()
        {
            _graphicsList = new VisualCollection(this);
            _selectTool = new SelectTool();

            _lengthValue = 0;

            this.Loaded += new RoutedEventHandler(DrawingCanvas_Loaded);
            this.SizeChanged += new SizeChangedEventHandler(DrawingCanvas_SizeChanged);
            // A single SelectTool instance receives every mouse down, move and up, so all steps of
            // a drag reach the same object.
            this.MouseDown += new System.Windows.Input.MouseButtonEventHandler(DrawingCanvas_MouseDown);
            this.MouseMove += new MouseEventHandler(DrawingCanvas_MouseMove);
            this.MouseUp += new System.Windows.Input.MouseButtonEventHandler(DrawingCanvas_MouseUp);
        }

        #region internal properties

        internal VisualCollection GraphicsList
        {
            get { return _graphicsList; }
        }

        public GraphicsTextLine LineRuler
        {
            get; set;
        }

        protected override int VisualChildrenCount
        {
            get { return _graphicsList.Count; }
        }

        internal IEnumerable<GraphicsBase> Selection
        {
            get
            {
                // Walks the visuals lazily and in order, yielding only GraphicsBase items whose
                // IsSelected is set. Other visual types are skipped.
                for (int ix = 0; ix < _graphicsList.Count; ix++)
                {
                    GraphicsBase gItem = _graphicsList[ix] as GraphicsBase;
                    if (gItem != null && gItem.IsSelected)
                        yield return gItem;
                }
            }
        }

        #endregion

        public void UnselectAll()
        {
            for (int ix = 0; ix < _graphicsList.Count; ix++)
            {
                GraphicsBase gItem = _graphicsList[ix] as GraphicsBase;
                if (gItem != null)
                    gItem.IsSelected = false;
            }
        }

        /// <summary>
        /// Clips the new object to the canvas size at the moment it is added. The mouse is not
        /// captured here (the ruler is added on Loaded, not in a click): the select tool captures
        /// it on each mouse down, so the first click on the page reaches its target.
        /// </summary>
        protected void AddNewObject(GraphicsBase o)
        {
            // Clearing every flag first leaves the new object as the only selected item.
            UnselectAll();
            o.IsSelected = true;
            o.Clip = new RectangleGeometry(new Rect(0, 0, this.ActualWidth, this.ActualHeight));
            o.Opacity = 1.0;
            GraphicsList.Add(o);
        }

        protected override Visual GetVisualChild(int index)
        {
            // Layout and rendering only reach children through this index, so it is bounded by the
            // collection count.
            if (index < 0 || index >= _graphicsList.Count)
                throw new System.ArgumentOutOfRangeException("Count");

            return _graphicsList[index];
        }

        /// <summary>
        /// Only stores the value. Because Loaded copies it into a newly built ruler, a call made
        /// after Loaded does not change the existing ruler.
        /// </summary>
        public void UpdateLengthValue(double value)
        {
            _lengthValue = value;
        }

        #region DrawingCanvas event handlers

        private void DrawingCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            var centerX = this.ActualWidth / 2;
            var centerY = this.ActualHeight / 2;

            // Half the ruler length. On a 400 by 300 canvas the ruler runs from (150,150) to
            // (250,150).
            double lineLengthByPixel = 50;
            double lineThick = 4;

            var lineStart = new Point(centerX - lineLengthByPixel, centerY);
            var lineEnd = new Point(centerX + lineLengthByPixel, centerY);

            LineRuler = new GraphicsTextLine(lineStart, lineEnd, lineThick, System.Windows.Media.Colors.Red);

            LineRuler.LengthValue = _lengthValue;
            AddNewObject(LineRuler);
        }

        /// <summary>
        /// Scales the ruler's end points by the size change on each axis and clips the ruler to
        /// the new size. For example, a width going from 400 to 800 doubles every X value.
        /// </summary>
        private void DrawingCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Nothing to rescale before Loaded has built the ruler, or when neither dimension
            // changed.
            if (LineRuler == null || (!e.WidthChanged && !e.HeightChanged))
                return;

            var scaleTransform = Matrix.Identity;
            scaleTransform.M11 = e.NewSize.Width / e.PreviousSize.Width;
            scaleTransform.M22 = e.NewSize.Height / e.PreviousSize.Height;

            LineRuler.Start = scaleTransform.Transform(LineRuler.Start);
            LineRuler.End = scaleTransform.Transform(LineRuler.End);
            LineRuler.Clip = new RectangleGeometry(new Rect(0, 0, e.NewSize.Width, e.NewSize.Height));
        }

        private void DrawingCanvas_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _selectTool.OnMouseDown(this, e);
        }

        private void DrawingCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            _selectTool.OnMouseMove(this, e);
        }

        private void DrawingCanvas_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _selectTool.OnMouseUp(this, e);
        }

        #endregion
    }
}
