/*
 * Lets the user walk a PerspectiveCamera through a 3D view by dragging, with the arrow keys and
 * with the mouse wheel. A left press shows the direction board, captures the mouse and starts a
 * 100 ms timer. On each tick Walk steps and turns the camera according to how far the pointer has
 * moved from where the press began. Releasing or losing capture runs Abort, which hides the board
 * and stops the timer. Vertical look is held in the look panel's Value: keys and the wheel change
 * that value, and its PropertyChanged handler tilts the camera.
 */
using System;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using BelleLix.MathEx;
using System.Windows.Threading;

namespace BelleLix.HomePresenter3D.Tools
{
    /// <summary>
    /// Handles interactions with a view to simulate walking
    /// </summary>
    /// <remarks>
    /// To use this class, follow these instructions.
    /// 1. Supply an eventSource. Need mouse and key events.
    /// 2. Supply an existing camera. PositionCamera() will not create the camera
    ///    or assign it to the view.
    /// </remarks>
    public class WalkView : CameraViewBase
    {
        /// <summary>
        /// Dead zone, in EventSource position units: each axis of the drag is ignored until it is
        /// at least 20 away from the press point.
        /// </summary>
        private const double Threshold = 20;
        private const double PanSpeed = 0.5;
        private const double TranslateSpeed = 0.1;

        private Point _startPosition;
        private Point _currentPosition;
        private DispatcherTimer _timer = new DispatcherTimer();

        /// <summary>
        /// CurrentCamera must be set before any input arrives, since every movement and tilt method
        /// reads it.
        /// </summary>
        public WalkView(Trackport3D trackport)
        {
            _timer.Interval = TimeSpan.FromMilliseconds(100);
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Stop();
            Trackport = trackport;
            // The look panel's Value is an absolute tilt. Every change to it re-tilts the camera
            // through Tilt.
            Trackport.LookDirectionPanel.PropertyChanged += LookDirectionPanel_PropertyChanged;
        }

        public DirectionBoard DirectionBoard
        {
            get { return Trackport.Anchor; }
        }

        public Trackport3D Trackport { get; set; }

        private void LookDirectionPanel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value") return;
            double angle = Trackport.LookDirectionPanel.Value;
            Tilt(angle);
        }

        /// <summary>
        /// Because the Z part of the look direction is dropped first, the tilt is absolute. Setting
        /// Value to 10 twice leaves the camera at 10 degrees from horizontal, not 20. The right
        /// axis is taken before flattening, and the Quaternion angle is in degrees.
        /// </summary>
        private void Tilt(double degree)
        {
            Vector3D dir = CurrentCamera.LookDirection;
            Vector3D right = GetCameraRight();
            dir.Z = 0;
            dir.Normalize();
            Quaternion q = new Quaternion(right, degree);
            CurrentCamera.LookDirection = Vector3DEx.Rotate(dir, q);
        }

        private Vector3D GetCameraRight()
        {
            return Vector3D.CrossProduct(CurrentCamera.LookDirection, CurrentCamera.UpDirection);
        }

        private void _timer_Tick(object sender, EventArgs e)
        {
            Walk();
        }

        /// <summary>
        /// Only the left button starts a walk. Other buttons leave the board, the timer and the
        /// capture unchanged.
        /// </summary>
        protected override void OnMouseDown(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed) return;
            DirectionBoard.Visibility = Visibility.Visible;
            _startPosition = e.GetPosition(EventSource);
            _currentPosition = _startPosition;
            DirectionBoard.SetCenter(_currentPosition);
            _timer.Start();
            CaptureMouse();
            _isWalking = true;
        }

        bool _isWalking = false;

        /// <summary>
        /// Releasing capture raises LostMouseCapture, so the walk actually ends in OnLostMouse
        /// through Abort.
        /// </summary>
        protected override void OnMouseUp(object sender, MouseEventArgs e)
        {
            if (!_isWalking) return;
            ReleaseMouse();
        }

        protected override void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!IsMouseCaptured) return;
            if (!_isWalking) return;
            _currentPosition = e.GetPosition(EventSource);
            DirectionBoard.SetDirection(_currentPosition);
        }

        /// <summary>
        /// This override does not call the base handler. IsMouseCaptured is cleared by
        /// ReleaseMouse, or else stays as it was.
        /// </summary>
        protected override void OnLostMouse(object sender, MouseEventArgs e)
        {
            Abort();
        }

        private void Abort()
        {
            DirectionBoard.Visibility = Visibility.Hidden;
            _timer.Stop();
            _isWalking = false;
        }

        private void LookDirectionSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }
 
        /// <summary>
        /// Runs every 100 ms while walking, so a held offset keeps moving the camera. The combined
        /// factors are 0.005 per unit of bounded Y for steps and 0.01 degree per unit of bounded X
        /// for turns.
        /// </summary>
        private void Walk()
        {
            Vector currentToStart = _currentPosition - _startPosition;

            // Holding Shift alone suppresses forward motion and leaves only turning. Shift
            // together with another modifier still walks.
            if (Keyboard.Modifiers != ModifierKeys.Shift && Math.Abs(currentToStart.Y) >= Threshold)
            {
                double offset = -MathUtil.Bound(currentToStart.Y, Threshold) * TranslateSpeed * 0.05;
                TranslateForward(offset);
            }

            if (Math.Abs(currentToStart.X) < Threshold) return;

            double angle = -MathUtil.Bound(currentToStart.X, Threshold) * PanSpeed * 0.02;
            Pan(angle);
        }

        /// <summary>
        /// The look direction is not normalized after Z is zeroed, so the step length also scales
        /// with its horizontal length. The camera height never changes here.
        /// </summary>
        private void TranslateForward(double offset)
        {
            Vector3D dir = CurrentCamera.LookDirection;
            dir.Z = 0;
            CurrentCamera.Position += (dir * offset);
        }

        private void TranslateRight(double offset)
        {
            Vector3D rv = GetCameraRight();
            CurrentCamera.Position += (rv * offset);
        }

        private void Pan(double angle)
        {
            Quaternion q = new Quaternion(MathUtil.ZAxis, angle);
            CurrentCamera.LookDirection = Vector3DEx.Rotate(CurrentCamera.LookDirection, q);
        }

        protected override void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                        Pan(0.5);
                    else
                        TranslateRight(-TranslateSpeed);
                    break;
                case Key.Right:
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                        Pan(-0.5);
                    else
                        TranslateRight(TranslateSpeed);
                    break;
                case Key.Up:
                    // Shift+Up and Shift+Down change the panel Value by one degree rather than
                    // tilting directly; the PropertyChanged handler then tilts the camera.
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                        Trackport.LookDirectionPanel.Value = Trackport.LookDirectionPanel.Value + 1;
                    else
                        TranslateForward(TranslateSpeed);
                    break;
                case Key.Down:
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) != 0)
                        Trackport.LookDirectionPanel.Value = Trackport.LookDirectionPanel.Value - 1;
                    else
                        TranslateForward(-TranslateSpeed);
                    break;
                // Unlisted keys return before Handled is set, so other handlers still receive
                // them.
                default:
                    return;
            }
            e.Handled = true;
        }

        protected override void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // A Delta of zero falls into the else branch and lowers the value by 2.
            if (e.Delta > 0)
            {
                Trackport.LookDirectionPanel.Value += 2;
            }
            else
            {
                Trackport.LookDirectionPanel.Value -= 2;
            }
        }
    }
}
