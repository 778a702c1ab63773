using System.Windows.Media.Media3D;
using System.Windows.Input;
using System.Windows;

namespace BelleLix.HomePresenter3D.Tools
{
    /// <summary>
    /// Synthesizes mouse events in a view
    /// </summary>
    public abstract class CameraViewBase
    {
        private FrameworkElement _eventSource;

        /// <summary>
        /// True when mouse was captured with CaptureMouse()
        /// </summary>
        protected bool IsMouseCaptured { get; set; }

        /// <summary>
        /// Allows derived class or others to change camera
        /// </summary>
        public virtual PerspectiveCamera CurrentCamera { get; set; }

        /// <summary>
        /// Event sources. So that you can register to view events.
        /// </summary>
        public FrameworkElement EventSource
        {
            get { return _eventSource; }
            // Handlers are removed from the old source first, so a reassigned source never fires
            // them twice. Assigning null just detaches.
            set
            {
                if (_eventSource != null)
                {
                    _eventSource.MouseDown -= OnMouseDown;
                    _eventSource.MouseUp -= OnMouseUp;
                    _eventSource.MouseMove -= OnMouseMove;
                    _eventSource.MouseWheel -= OnMouseWheel;
                    _eventSource.LostMouseCapture -= OnLostMouse;
                    _eventSource.KeyDown -= OnKeyDown;
                }

                _eventSource = value;
                if (_eventSource != null)
                {
                    _eventSource.MouseDown += OnMouseDown;
                    _eventSource.MouseUp += OnMouseUp;
                    _eventSource.MouseMove += OnMouseMove;
                    _eventSource.MouseWheel += OnMouseWheel;
                    _eventSource.LostMouseCapture += OnLostMouse;
                    _eventSource.KeyDown += OnKeyDown;
                }
            }
        }

        protected virtual void OnMouseDown(object sender, MouseEventArgs e) { }

        protected virtual void OnMouseUp(object sender, MouseEventArgs e) { }

        protected virtual void OnMouseMove(object sender, MouseEventArgs e) { }

        protected virtual void OnMouseWheel(object sender, MouseWheelEventArgs e) { }

        /// <summary>
        /// Capture can be taken away without ReleaseMouse, for example by another element. The flag
        /// is cleared here so it matches the real state.
        /// </summary>
        protected virtual void OnLostMouse(object sender, MouseEventArgs e)
        {
            IsMouseCaptured = false;
        }

        protected virtual void OnKeyDown(object sender, KeyEventArgs e) { }

        /// <summary>
        /// Captures mouse over EventSource in the view
        /// </summary>
        protected void CaptureMouse()
        {
            // CaptureMode.Element keeps mouse events coming to EventSource even when the pointer
            // leaves it, so a drag is not cut off.
            Mouse.Capture(EventSource, CaptureMode.Element);
            IsMouseCaptured = true;
        }

        /// <summary>
        /// Releases captured mouse
        /// </summary>
        protected void ReleaseMouse()
        {
            // CaptureMode.None releases capture. This also raises LostMouseCapture, so OnLostMouse
            // runs.
            Mouse.Capture(EventSource, CaptureMode.None);
            IsMouseCaptured = false;
        }
    }
}
