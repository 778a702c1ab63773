/*
 * Routes the viewport's mouse, drag and key events to virtual hooks that subclasses override, with
 * a small default in some hooks. Mouse moves and all four drag events ask the viewport's mouse
 * provider to hit-test again. A right-button release goes to the viewport's mouse handle if one is
 * set; otherwise it opens a popup for the hovered object. Escape cancels a captured drag through
 * Abort, and leaving the viewport resets the world presenter's grid snap.
 */
using BelleLix.HomeModel;
using BelleLix.HomePopup;
using System.Windows.Input;
using System.Windows;
using BelleLix.HomeModel.Texts;
using BelleLix.Wiring;
using BelleLix.HomePresenter2D.Presenters;


namespace BelleLix.HomePresenter2D.DrawModes
{
    /// <summary>
    /// Processing mouse input.
    /// </summary>
    public class DrawModeBase
    {
        /// <summary>
        /// Taken from the viewport once, in the constructor; assigning a new HomeViewport later
        /// does not change it.
        /// </summary>
        private IMouse _mouseProvider;

        /// <summary>
        /// Protected so subclasses can read it; Abort sets it to true when it cancels a captured
        /// drag.
        /// </summary>
        protected bool _abort = true;

        public DrawModeBase(HomeViewport hv)
        {
            HomeViewport = hv;
            _mouseProvider = hv.MouseProvider;
        }

        public HomeViewport HomeViewport
        {
            get;
            set;
        }

        protected IMouse MouseProvider
        {
            get { return _mouseProvider; }
        }

        public virtual void MouseDown(MouseButtonEventArgs e)
        {

        }

        public virtual void MouseUp(MouseButtonEventArgs e)
        {
            // Releases of any other button do nothing here.
            if (e.ChangedButton == MouseButton.Right)
            {
                HomeViewport viewport = HomeViewport;
                // A mouse handle on the viewport takes the release instead of a popup.
                if (viewport.MouseHandle != null)
                {
                    viewport.MouseHandle.MouseUp(e);
                }
                else
                {
                    HomeObject ho = HomeViewport.ObjectHovering;
                    if (ho == null)
                        return;
                    // The click location is stored on the viewport before the popup is assigned.
                    HomeViewport.MouseLocationSnapshot = MouseProvider.MouseLocation;
                    HomeViewport.Popup = HomePopupFactory.CreatePopup(viewport.DataContext, ho);
                }
            }
        }

        public virtual void MouseMove(MouseEventArgs e)
        {
            MouseProvider.HitTest();
        }

        public virtual void MouseEnter(RoutedEventArgs e)
        {
        }

        public virtual void MouseLeave(RoutedEventArgs e)
        {
            // The cast throws InvalidCastException if the extension under this key is not a
            // WorldPresenter.
            var ws = (WorldPresenter)((HomeObject)HomeViewport.World).GetExtension("Presenter2D");
            ws.ResetGridSnap();
        }

        public virtual void MouseLost(MouseEventArgs e)
        {

        }

        /// <summary>
        /// Pans by 3 when the cursor is within 10 of an edge, testing top, then left, then right,
        /// then bottom; only the first match moves. For example, a cursor at (5, 5) pans Up only.
        /// The top, left and right tests are strict, but the bottom test also includes exactly
        /// height - 10.
        /// </summary>
        protected void AutoGlideViewport(MouseEventArgs e, HomeViewport hv)
        {
            if (Application.Current == null) return;

            var cursor = e.GetPosition(hv);

            double width = hv.ActualWidth;
            double height = hv.ActualHeight;

            if (cursor.Y < 10)
            {
                hv.TrackBall.Translate(3, MotionDirection.Up);
            }
            else if (cursor.X < 10)
            {
                hv.TrackBall.Translate(3, MotionDirection.Right);
            }
            else if (cursor.X > width - 10)
            {
                hv.TrackBall.Translate(3, MotionDirection.Left);
            }
            else if (cursor.Y >= height - 10)
            {
                hv.TrackBall.Translate(3, MotionDirection.Down);
            }
        }

        public virtual void DragEnter(DragEventArgs e)
        {
            MouseProvider.HitTest();
        }

        public virtual void Drop(DragEventArgs e)
        {
            MouseProvider.HitTest();
        }

        public virtual void DragOver(DragEventArgs e)
        {
            MouseProvider.HitTest();
        }

        public virtual void DragLeave(DragEventArgs e)
        {
            MouseProvider.HitTest();
        }

        public virtual void KeyDown(KeyEventArgs e)
        {
            // Reads the live keyboard state rather than the key carried in e.
            if (Keyboard.IsKeyDown(Key.Escape))
            {
                Abort();
            }
        }

        public virtual void KeyUp(KeyEventArgs e)
        {

        }

        protected virtual void Abort()
        {
            // Without capture there is no drag in progress, so _abort is left unchanged.
            if (!MouseProvider.IsMouseCaptured)
                return;
            _abort = true;

            MouseProvider.ReleaseMouse();
        }

        public virtual Cursor DefaultCursor
        {
            get { return Cursors.Cross; }
        }
    }
}
