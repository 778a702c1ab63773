/*
 * Places a text annotation: a left click immediately adds a sample text to the annotation
 * container at the cursor and captures the mouse, and the following release records that addition
 * as a transaction and returns the viewport to point mode.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Input;
using BelleLix.HomeModel;
using BelleLix.Utilities;
using BelleLix.MathEx;
using BelleLix.Utilities.Transactions;
using BelleLix.HomePresenter2D.Resources;

namespace BelleLix.HomePresenter2D.DrawModes
{
    class DrawTextMode : DrawModeBase
    {
        private AnnotationContainer _container;
        private HomeText _homeText;
        private HomeViewport _homeViewport;
        public DrawTextMode(HomeViewport hv)
            : base(hv)
        {
            _homeViewport = hv;
            _container = hv.World.AnnotationContainer;
        }

        public override void MouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only the left button creates text; other buttons do nothing here.
            if (e.ChangedButton == MouseButton.Left)
            {
                Point pt = MouseProvider.MouseLocation;
                string s = PresenterResourceDictionary.Instance.SampleText;
                _homeText = new HomeText(s);
                _homeText.LocalLocation = PointEx.ToPoint3D(pt);
                // The text appears in the container at once, while the transaction is recorded
                // only on release.
                _container.AddChild(_homeText);
                MouseProvider.CaptureMouse();
            }
        }

        public override void MouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // A release without a pending text from this mode falls back to the base behaviour.
            if (!MouseProvider.IsMouseCaptured || _homeText == null || _homeViewport == null)
            {
                base.MouseUp(e);
                return;
            }

            Transaction tran = _homeText.GetAddTransaction(_container);
            TransactionManager.Add(tran);

            // One text per click: the viewport returns to point mode after each placement.
            _homeViewport.RevertToPointMode();

            MouseProvider.ReleaseMouse();
        }

        public override void MouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.MouseMove(e);
        }

        public override Cursor DefaultCursor
        {
            get { return PresenterResourceDictionary.Instance.DrawTextCursor; }
        }

    }
}
