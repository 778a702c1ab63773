using System;
using System.Windows;
using System.Windows.Input;
using System.Linq;

namespace BelleLix
{
    /// <summary>
    /// The higher-level select tool.
    /// </summary>
    public class SelectTool : IDrawTool
    {
        /// <summary>
        /// Current drag mode. Mouse down sets it, mouse move reads it and mouse up resets it to
        /// None.
        /// </summary>
        enum SelectionMode
        {
            None = 0,         // Not selecting anything
            Move = 1,         // Moving an object
            Size = 2,        // Changing an object's size
            GroupSelection,   // draging to select group of objects
        }
        SelectionMode _selectMode;

        /// <summary>
        /// Previous pointer position. Moves apply the difference from it.
        /// </summary>
        Point _lastPoint = new Point(0, 0);
        // the objects being resized (only one should be resized for now)
        GraphicsBase _resizedObject = null;
        /// <summary>
        /// Handle numbers come from MakeHitTest. A positive value is a handle, 0 is the shape body,
        /// and any other value counts as a miss here.
        /// </summary>
        int _resizedObjectHandle;    // index of the handle being used to resize

        /// <summary>
        /// Initializes a new instance of the SelectTool, which implements
        /// the IDrawTool interface.
        /// </summary>
        public SelectTool()
        {
        }

        /// <summary>
        /// When the use clicks down the mouse, we click to see if any shapes that are currently selected have been
        /// hit; if they have, we move them.
        /// </summary>
        public void OnMouseDown(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // Order on mouse down: first a handle of a selected shape (resize), then the body of
            // any shape (move), else an empty click.
            Point curPoint = e.GetPosition(drawingCanvas);

            _selectMode = SelectionMode.None;
            GraphicsBase shape;

            //See if the user clicked and moved an existing rectangle.
            GraphicsBase newlyHitShape = null;

            int tempHit;
            // Both loops scan from the end of GraphicsList down, so later items win over earlier
            // ones at the same point.
            int count = drawingCanvas.GraphicsList.Count;

            for (int i = count - 1; i >= 0; --i)
            {
                shape = drawingCanvas.GraphicsList[i] as GraphicsBase;
                // This loop needs every item to be a GraphicsBase. Only selected shapes are tested
                // for handles.
                if (shape.IsSelected)
                {
                    tempHit = shape.MakeHitTest(curPoint);
                    if (tempHit > 0)
                    {
                        _selectMode = SelectionMode.Size;

                        _resizedObject = shape;
                        _resizedObjectHandle = tempHit;

                        // Resizing narrows the selection to the one shape being resized.
                        drawingCanvas.UnselectAll();
                        shape.IsSelected = true;
                        break;
                    }
                }
            }

            if (_selectMode == SelectionMode.None)
            {
                for (int i = count - 1; i >= 0; --i)
                {
                    shape = drawingCanvas.GraphicsList[i] as GraphicsBase;

                    if (shape != null)
                        if (shape.MakeHitTest(curPoint) == 0)
                        {
                            newlyHitShape = shape;
                            break;
                        }
                }


                if (newlyHitShape != null)
                {
                    _selectMode = SelectionMode.Move;
                    // Only Ctrl held alone adds to the selection, so Ctrl+Shift does not. Pressing
                    // on an already selected shape keeps the group, so the whole selection moves
                    // together.
                    if ((Keyboard.Modifiers != ModifierKeys.Control) && (newlyHitShape.IsSelected == false))
                        drawingCanvas.UnselectAll();
                    newlyHitShape.IsSelected = true;
                    drawingCanvas.Cursor = Cursors.SizeAll;
                }
            }
            // An empty click clears the selection unless Ctrl alone is held.
            if (_selectMode == SelectionMode.None)
            {
                if (Keyboard.Modifiers != ModifierKeys.Control)
                    drawingCanvas.UnselectAll();   // clear old selection if not adding to existing selection

                _selectMode = SelectionMode.None;

            }


            _lastPoint = curPoint;
            // Capture keeps move and up events coming to this canvas. OnMouseMove ignores drags
            // without it.
            drawingCanvas.CaptureMouse();
        }

        /// <summary>
        /// This is called by the DrawingCanvas when the user is in the process of moving/resizing an object; we
        /// adjust the object to the size/place requested.
        /// </summary>
        public void OnMouseMove(DrawingCanvas drawingCanvas, MouseEventArgs e)
        {
            // Drags with the middle or right button are not handled by this tool.
            if ((e.MiddleButton == MouseButtonState.Pressed) || (e.RightButton == MouseButtonState.Pressed))
            {
                drawingCanvas.Cursor = Cursors.Arrow;
                return;
            }


            Point curPoint = e.GetPosition(drawingCanvas);
            Rect canvasRect = new Rect(0, 0, drawingCanvas.ActualWidth, drawingCanvas.ActualHeight);
            // Points outside the canvas are ignored and _lastPoint keeps the last inside position.
            // Leaving at (10,10) and coming back at (50,10) applies a single step of 40.
            if (!canvasRect.Contains(curPoint))
                return;

            int count = drawingCanvas.GraphicsList.Count;

            // With the left button up, only the hover cursor changes: the handle found under the
            // pointer sets it, otherwise an arrow.
            if (e.LeftButton == MouseButtonState.Released)
            {
                Cursor desiredCursor = null;
                for (int i = count - 1; i >= 0; --i)
                {
                    GraphicsBase shape = drawingCanvas.GraphicsList[i] as GraphicsBase;
                    if (shape != null)
                    {
                        int handle = shape.MakeHitTest(curPoint);
                        if (handle > 0)
                        {
                            desiredCursor = shape.GetHandleCursor(handle);
                            break;
                        }
                    }
                }
                if (desiredCursor == null)
                    drawingCanvas.Cursor = Cursors.Arrow;
                else
                    drawingCanvas.Cursor = desiredCursor;
                return;
            }
            if (!drawingCanvas.IsMouseCaptured)
                return;

            // Retrieve the coordinates of the mouse position.
            double deltax = curPoint.X - _lastPoint.X;
            double deltay = curPoint.Y - _lastPoint.Y;
            _lastPoint = curPoint;

            if ((_selectMode == SelectionMode.Size) && (_resizedObject != null))
            {
                // The handle goes to the absolute pointer position instead of adding the step.
                _resizedObject.MoveHandleTo(curPoint, _resizedObjectHandle);
            }

            if (_selectMode == SelectionMode.Move)
            {
                foreach (GraphicsBase shape in drawingCanvas.Selection)
                {
                    shape.Move(deltax, deltay);
                }
            }
        }

        /// <summary>
        /// Release cursor
        /// </summary>
        public void OnMouseUp(DrawingCanvas drawingCanvas, MouseButtonEventArgs e)
        {
            // Without capture, no drag was started by this tool, so only the state is reset.
            if (drawingCanvas.IsMouseCaptured == false)
            {
                drawingCanvas.Cursor = Cursors.Arrow;
                _selectMode = SelectionMode.None;
                return;
            }


            if (_resizedObject != null)
            {
                _resizedObject = null;  // used to tell us if we were moving a scalable object
            }

            drawingCanvas.ReleaseMouseCapture();
            drawingCanvas.Cursor = Cursors.Arrow;

            _selectMode = SelectionMode.None;
        }

        /// <summary>
        /// Set the mouse cursor for the select tool.
        /// </summary>
        public void SetCursor(DrawingCanvas drawingCanvas)
        {
            drawingCanvas.Cursor = Cursors.Arrow;
        }
    }
}
