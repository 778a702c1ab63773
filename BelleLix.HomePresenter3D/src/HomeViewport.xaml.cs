using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePopup;
using BelleLix.HomePresenter3D.Presenters;
using BelleLix.HomePresenter3D.Tools;

namespace BelleLix.HomePresenter3D
{
    /// <summary>
    /// The 3D view of HomeDesign.Instance.World. The presenter tree is built at construction, so
    /// it exists (and keeps the BOM's wall material areas) even before the view is shown.
    /// </summary>
    public partial class HomeViewport
    {
        public HomeViewport()
        {
            InitializeComponent();
            LoadWorld();
            // Subscribed before MainWindow's own handler, which reads the new world's presenter.
            HomeDesign.Instance.PropertyChanged += HomeDesign_PropertyChanged;
        }

        public Trackport3D Trackport
        {
            get { return _trackport; }
        }

        /// <summary>
        /// The presenter under the mouse, or null; kept during mouse moves, drag-over and drop.
        /// </summary>
        public HomeObjectPresenter LastMouseObject { get; private set; }

        /// <summary>
        /// Where the mouse ray hit LastMouseObject, in that presenter's local coordinates.
        /// </summary>
        public Point3D PointHit { get; private set; }

        private void HomeDesign_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "World")
                LoadWorld();
        }

        private void LoadWorld()
        {
            LastMouseObject = null;
            _trackport.LoadModel(HomePresenterFactory.CreatePresenter(HomeDesign.Instance.World).Visual3D);
        }

        #region Hit test

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            UpdateHit(e.GetPosition(_trackport.Viewport));
        }

        // No mouse move arrives during a drag, and MainWindow's Drop handler reads the hit.
        protected override void OnPreviewDragOver(DragEventArgs e)
        {
            base.OnPreviewDragOver(e);
            UpdateHit(e.GetPosition(_trackport.Viewport));
        }

        protected override void OnPreviewDrop(DragEventArgs e)
        {
            base.OnPreviewDrop(e);
            UpdateHit(e.GetPosition(_trackport.Viewport));
        }

        private void UpdateHit(Point position)
        {
            HomeObjectPresenter presenter = null;
            var hit = VisualTreeHelper.HitTest(_trackport.Viewport, position) as RayMeshGeometry3DHitTestResult;
            if (hit != null)
            {
                // Each presenter's Content visual carries the presenter. The hit point is in that
                // visual's space (a product's is scaled), so it goes through the scene, which is
                // the world, into the object's own frame.
                presenter = HomeObjectPresenter.GetObjectPresenter(hit.VisualHit);
                if (presenter != null)
                    PointHit = presenter.HomeObject.TransformToLocal(hit.VisualHit.TransformToAncestor(_trackport.Scene).Transform(hit.PointHit));
            }
            if (presenter == LastMouseObject)
                return;
            if (LastMouseObject != null)
                LastMouseObject.MouseLeave();
            LastMouseObject = presenter;
            if (presenter != null)
                presenter.MouseEnter();
        }

        #endregion

        #region Popup

        /// <summary>
        /// A right-button release over an object opens its popup, as in the 2D view.
        /// </summary>
        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            if (LastMouseObject != null)
                Popup = HomePopupFactory.CreatePopup(DataContext, LastMouseObject.HomeObject);
        }

        private Window _popup;

        /// <summary>
        /// Assigning a new window closes the old one first. The dialog is shown at the mouse through
        /// the dispatcher, so the setter returns before ShowDialog blocks, and is cleared once closed.
        /// </summary>
        public Window Popup
        {
            get { return _popup; }
            set
            {
                if (_popup == value)
                    return;
                if (_popup != null)
                    _popup.Close();
                _popup = value;
                if (_popup == null)
                    return;
                Window popup = _popup;
                popup.Owner = Application.Current.MainWindow;
                PopupLocationHelper.AdjustPopupLocation(popup, PointToScreen(Mouse.GetPosition(this)));
                Action action = () =>
                {
                    popup.ShowDialog();
                    if (_popup == popup)
                        _popup = null;
                };
                Dispatcher.BeginInvoke(action);
            }
        }

        #endregion
    }
}
