/*
 * Turns mouse input on a FrameworkElement into a 2D view transform, applied as scale, then rotate,
 * then translate. A press snapshots the offset, scale and angle. Each later move computes fresh
 * values from that snapshot plus the whole mouse travel since the press, rather than adding small
 * steps. The left button pans, rotates or zooms according to DrawMode, the middle button always
 * pans, and the wheel zooms. Y is scaled negatively so world Y points up on screen, and the offset
 * is in screen units measured from the viewer's centre. Every property change raises
 * PropertyChanged, and cursor changes also raise OnCursorChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using BelleLix.MathEx;
using BelleLix.Utilities;
using BelleLix.HomePresenter2D.Resources;

namespace BelleLix.HomePresenter2D.Tools
{
    public class Trackball2D : INotifyPropertyChanged 
    {
        /// <summary>
        /// The scale is held between these bounds, in screen units per world unit; zooming past
        /// either end stops there.
        /// </summary>
        private const double _minScaleFactor = 20.0;
        private const double _maxScaleFactor = 100.0;

        private static Dictionary<TrackMode, Cursor> _cursors;
        /// <summary>
        /// Maps each TrackMode to its idle cursor; the TrackMode setter and the capture-loss
        /// handler look cursors up here.
        /// </summary>
        static Trackball2D()
        {
            _cursors = new Dictionary<TrackMode, Cursor>();

            _cursors[TrackMode.None] = Cursors.Arrow;
            _cursors[TrackMode.Zoom] = PresenterResourceDictionary.Instance.ZoomCursor;
            _cursors[TrackMode.Translate] = PresenterResourceDictionary.Instance.PanMouseUpCursor;
            _cursors[TrackMode.Rotate] = Cursors.Arrow;
        }

        /// <summary>
        /// A saved copy of offset, scale and angle; applying it goes through the public setters, so
        /// the scale is clamped again and the transforms are rewritten.
        /// </summary>
        private class StatusObject
        {
            public Vector VecOffset { get; set; }
            public double ScaleFactor { get; set; }
            public double Angle { get; set; }

            public static StatusObject GetStatus(Trackball2D trackball2D)
            {
                return new StatusObject {ScaleFactor = trackball2D.ScaleFactor, VecOffset = trackball2D.VecOffset, Angle = trackball2D.Angle};
            }

            public void SetStatus(Trackball2D trackball2D)
            {
                trackball2D.ScaleFactor = ScaleFactor;
                trackball2D.VecOffset = VecOffset;
                trackball2D.Angle = Angle;
            }
        }

        #region ... Variables ...
        private FrameworkElement _eventSource;
        private TransformGroup _transform;
        private TranslateTransform _translate = new TranslateTransform();
        private RotateTransform _rotate = new RotateTransform();
        private ScaleTransform _scale = new ScaleTransform();
        private double _scaleFactor = _minScaleFactor;
        private Size _viewerSize;
        private Point _previousPosition;
        private Vector _vecOffset;
        private Vector _vecStartOffset;
        private double _angle;
        private double _startAngle;
        private double _startScaleFactor = 1.0;
        private Size _contentSize;
        private Cursor _cursor;

        public event Action<Cursor> OnCursorChanged;
        
        #endregion

        #region ... Constructors ...
        public Trackball2D()
        {
            // The children are applied in order: world points are scaled first, then rotated about
            // the origin, then shifted to the viewer centre plus the offset.
            _transform = new TransformGroup();
            _transform.Children.Add(_scale);
            _transform.Children.Add(_rotate);
            _transform.Children.Add(_translate);
        }
        #endregion

        #region ... Events Handlers ...
        /// <summary>
        /// Called only when ContentSize changes; it needs EventSource to be set, and it resets the
        /// scale to 35 whatever the zoom was before.
        /// </summary>
        private void OnInitSize()
        {
            double height = EventSource.ActualHeight;
            double width = EventSource.ActualWidth;
            ViewerSize = new Size(width, height);
            ScaleFactor = 35;
        }
        #endregion

        #region ... Properies ...
        public Size ViewerSize
        {
            get
            {
                return _viewerSize;
            }

            set
            {
                _viewerSize = value;
                // With a zero offset the world origin sits at the viewer centre: for an 800x600
                // viewer and an offset of (10,-20), the translation is (410,280).
                _translate.X = _vecOffset.X + _viewerSize.Width/2.0;
                _translate.Y = _vecOffset.Y + _viewerSize.Height/2.0;
                NotifyPropertyChanged("ViewerSize"); 
            }
        }

        public Vector VecOffset
        {
            get
            {
                return _vecOffset;
            }

            set
            {
                _vecOffset = value;
                _translate.X = _vecOffset.X + _viewerSize.Width / 2.0;
                _translate.Y = _vecOffset.Y + _viewerSize.Height / 2.0;
                NotifyPropertyChanged("VecOffset");
            }
        }

        public double ScaleFactor
        {
            get
            {
                return _scaleFactor;
            }

            set
            {
                // A requested 150 becomes 100 and a requested 5 becomes 20.
                _scaleFactor = doubleEx.LimitToRange(value, _minScaleFactor, _maxScaleFactor);

                _scale.ScaleX = _scaleFactor;
                // The negative Y scale flips screen Y so that positive world Y is drawn upward.
                _scale.ScaleY = -_scaleFactor;
                NotifyPropertyChanged("ScaleFactor");
            }
        }

        public double Angle
        {
            get
            {
                return _angle;
            }

            set
            {
                _angle = value;
                _rotate.Angle = _angle;
                NotifyPropertyChanged("Angle");
            }
        }

        public Transform Transform
        {
            get { return _transform; }
        }

        

        public Size ContentSize
        {
            set
            {
                // The property is set-only; an equal size is ignored, and a new one re-reads the
                // viewer size and resets the zoom.
                if (_contentSize == value)
                    return;
                _contentSize = value;
                OnInitSize();
                NotifyPropertyChanged("ContentSize"); 
            }
        }

        public Cursor Cursor
        {
            get
            {
                return _cursor;
            }
            set
            {
                // The event fires on every assignment, even when the cursor is unchanged.
                _cursor = value;
                NotifyPropertyChanged("Cursor");
                if(OnCursorChanged != null)
                    OnCursorChanged(_cursor);
            }
        }

        public Point CenterPoint
        {
            get
            {
                // This inverts the transform with the angle ignored: the screen centre gives
                // scale·x = -offset.X and -scale·y = -offset.Y, so an offset of (70,-35) at scale
                // 35 yields the point (-2,-1).
                var vec = VecOffset;
                vec.X /= -ScaleFactor;
                vec.Y /= ScaleFactor;
                return (Point)vec;
            }
        }

        public FrameworkElement EventSource
        {
            get
            {
                return _eventSource;
            }

            set
            {
                // The setter unhooks from the old element before hooking the new one, so handlers
                // never fire twice; a null value throws at the first subscription.
                if (_eventSource != null)
                {
                    _eventSource.MouseDown -= OnMouseDown;
                    _eventSource.MouseUp -= OnMouseUp;
                    _eventSource.MouseMove -= OnMouseMove;
                    _eventSource.MouseWheel -= OnMouseWheel;
                    _eventSource.LostMouseCapture -= OnLostMouseCapture;
                    _eventSource.SizeChanged -= OnSize;
                }
                _eventSource = value;
                _eventSource.MouseDown += OnMouseDown;
                _eventSource.MouseUp += OnMouseUp;
                _eventSource.MouseMove += OnMouseMove;
                _eventSource.MouseWheel += OnMouseWheel;
                _eventSource.LostMouseCapture += OnLostMouseCapture;
                _eventSource.SizeChanged += OnSize;
            }
        }

        #endregion

        #region ... Functions ...
        /// <summary>
        /// Every drag and zoom computes from these values, so a fresh snapshot must be taken before
        /// each gesture starts.
        /// </summary>
        private void Snapshot()
        {
            _previousPosition = _currentPosition;
            _vecStartOffset = VecOffset;
            _startScaleFactor = ScaleFactor;
            _startAngle = Angle;
        }

        private StatusObject _restorePoint;

        public void SetRestorePoint()
        {
            _restorePoint = StatusObject.GetStatus(this);
        }

        public void Restore()
        {
            // Restore does nothing until SetRestorePoint has been called at least once.
            if(_restorePoint == null)
                return;
            _restorePoint.SetStatus(this);
        }
        #endregion
    
        #region Other Stuff

        private DrawMode _drawMode;

        public DrawMode DrawMode
        {
            get { return _drawMode; }
            set
            {
                _drawMode = value;
                // Each DrawMode case maps to a TrackMode, which switches the cursor; any other
                // DrawMode value leaves TrackMode as it was.
                switch (_drawMode)
                {
                    case DrawMode.Pan:
                        TrackMode = TrackMode.Translate;
                        break;

                    case DrawMode.Rotate:
                        TrackMode = TrackMode.Rotate;
                        break;

                    case DrawMode.Zoom:
                        TrackMode = TrackMode.Zoom;
                        break;
                }
            }
        }

        private bool _isDragging;
        private TrackMode _trackMode;
        private Point _currentPosition;

        private TrackMode TrackMode
        {
            get
            {
                return _trackMode;
            }
            set
            {
                // The cursor is replaced only when the mode actually changes, but the notification
                // is raised on every assignment.
                if (_trackMode != value)
                {
                    _trackMode = value;
                    Cursor = _cursors[_trackMode];
                }
                NotifyPropertyChanged("TrackMode");
                
            }
        }
        
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press during a drag, such as a second button, is ignored entirely, so the running
            // snapshot survives.
            if (_isDragging) return;
            _currentPosition = e.GetPosition(EventSource);
            // The snapshot is taken for every press, including ones that go on to start no drag.
            Snapshot();

            if (e.ChangedButton == MouseButton.Left)
            {
                switch (DrawMode)
                {
                    case DrawMode.Pan:
                        Cursor = PresenterResourceDictionary.Instance.PanMouseDownCursor;
                        break;
                    case DrawMode.Rotate:
                        break;
                    case DrawMode.Zoom:
                        break;
                    default:
                        // A left press in any other DrawMode starts no drag, so later moves are
                        // ignored.
                        return;
                }
                _isDragging = true;
                CaptureMouse();
            }
            else if(e.ChangedButton == MouseButton.Middle)
            {
                // The middle button starts a pan drag whatever DrawMode is.
                _isDragging = true;
                CaptureMouse();
            }
        }

        private void CaptureMouse()
        {
            // If another element already holds the capture, nothing is captured and the flag stays
            // false, so ReleaseMouse later leaves that element's capture alone; the drag still
            // runs.
            if (Mouse.Captured != null) return;
            Mouse.Capture(EventSource, CaptureMode.Element);
            _captureMouse = true;
        }

        private void ReleaseMouse()
        {
            if (_captureMouse)
            {
                Mouse.Capture(EventSource, CaptureMode.None);
                _captureMouse = false;
            }
        }

        private bool _captureMouse;

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragging)
            {
                // Released while still dragging, so the capture-loss handler resets the cursor.
                ReleaseMouse();
                _isDragging = false;
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moves without a drag started by OnMouseDown do nothing.
            if (!_isDragging) return;
            _currentPosition = e.GetPosition(EventSource);

            // The left button is checked first, so when both buttons are held, the DrawMode action
            // wins over the middle-button pan.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                switch (DrawMode)
                {
                    case DrawMode.Pan:
                        Translate();
                        break;
                    case DrawMode.Rotate:
                        Rotate();
                        break;
                    case DrawMode.Zoom:
                        Zoom();
                        break;
                    default:
                        return;
                }
            }
            else if (e.MiddleButton == MouseButtonState.Pressed)
            {
                Translate();
            }
        }

        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // One standard wheel notch of 120 gives exp(0.12), about 1.13, so a scale of 35
            // becomes about 39.5.
            Snapshot();
            Zoom(e.Delta / 1000.0);
        }

        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            // Ending the drag here also covers a capture taken away from outside; restoring the
            // mode's cursor undoes the pan-down cursor set on the press.
            if (_isDragging)
            {
                _isDragging = false;
                _captureMouse = false;
                Cursor = _cursors[TrackMode];
            }
        }

        private void OnSize(object sender, SizeChangedEventArgs e)
        {
            double height = EventSource.ActualHeight;
            double width = EventSource.ActualWidth;
            // The offset is kept, so after a resize the same world point stays at the new viewer
            // centre.
            ViewerSize = new Size(width, height);
        }

        private void Translate()
        {
            // The full travel since the press is added to the starting offset, so repeated move
            // events replace the offset rather than adding to it.
            Vector delta = _currentPosition - _previousPosition;
            VecOffset = _vecStartOffset + delta;
        }

        /// <summary>
        /// Turns the view by the angle the mouse has swept about the viewer centre since the press.
        /// </summary>
        private void Rotate()
        {
            Point center = new Point(_viewerSize.Width / 2.0, _viewerSize.Height / 2.0);
            // AngleBetween gives signed degrees: with the centre at (400,300), a press at
            // (500,300) and the mouse now at (400,200), the vectors (100,0) and (0,-100) give -90.
            Angle = _startAngle + Vector.AngleBetween(_previousPosition - center, _currentPosition - center);
        }

        /// <summary>
        /// Shifts the offset by delta screen units along one axis; any direction not listed leaves
        /// the offset unchanged.
        /// </summary>
        internal void Translate(double delta, MotionDirection dir)
        {
            switch (dir)
            {
                case MotionDirection.Up:
                    VecOffset = new Vector(VecOffset.X, VecOffset.Y + delta);
                    break;

                case MotionDirection.Right:
                    VecOffset = new Vector(VecOffset.X + delta, VecOffset.Y);
                    break;

                case MotionDirection.Down:
                    VecOffset = new Vector(VecOffset.X, VecOffset.Y - delta);
                    break;

                case MotionDirection.Left:
                    VecOffset = new Vector(VecOffset.X - delta, VecOffset.Y);
                    break;
            }
        }

        private void Zoom()
        {
            // Dragging upward gives a positive delta and zooms in: 100 units up gives a delta of
            // 1, a factor of e (about 2.72).
            double delta = _previousPosition.Y - _currentPosition.Y;
            Zoom(delta / _maxScaleFactor);
        }

        private void Zoom(double delta)
        {
            // The exponential makes zoom multiplicative, so equal drags up and down cancel out.
            // Scaling the offset by the clamped ratio keeps the world point at the centre fixed:
            // scale 35 with offset (70,-35) and factor 2 becomes 70 with (140,-70), and
            // CenterPoint stays (-2,-1).
            double factor = Math.Exp(delta);
            ScaleFactor = _startScaleFactor * factor;
            VecOffset = _vecStartOffset*(ScaleFactor/_startScaleFactor);
        }

        public void FitToContent(Rect contentBounds)
        {
            // Empty or negative content sizes are ignored; the computed scale is still clamped, so
            // very large or very small content may not fit exactly.
            if (contentBounds.Width <= 0 || contentBounds.Height <= 0) return;
            ScaleFactor = GetScalarToFitSize(contentBounds.Size);
            Point p = contentBounds.GetCenter();

            // This inverts CenterPoint: for content centred at (5,10) at scale 30, the offset is
            // (-150,300), and CenterPoint maps that back to (5,10).
            Vector v = new Vector(-p.X*ScaleFactor, p.Y*ScaleFactor);
            VecOffset = v;
        }
        
        public double GetScalarToFitSize(Size size)
        {
            // The tighter axis wins: an 800x600 viewer and 10x20 content give min(80,30) = 30. The
            // result is unclamped, and a zero content dimension divides to infinity.
            double x = _viewerSize.Width / size.Width;
            double y = _viewerSize.Height / size.Height;
            return Math.Min(x, y);
        }
        #endregion

        #region Implementing Interface INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            // The event is raised only when a handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
    }
}
        #endregion
    

    }
        
}
