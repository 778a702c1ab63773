using System;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter3D.Tools
{
    /// <summary>
    /// The 3D viewport with its lights and two camera views: the bird view (a camera at the origin
    /// looking down -Z, placed by BirdView.Transform) and the walk view (a Z-up camera that
    /// WalkView moves). Only the active view takes input.
    /// </summary>
    public partial class Trackport3D
    {
        private const double EyeHeight = 1.6;
        private readonly BirdView _birdView;
        private readonly WalkView _walkView;
        private bool _walkPlaced;

        public event EventHandler<CameraModeEventArgs> CameraViewChanged;

        public Trackport3D()
        {
            InitializeComponent();
            _birdView = new BirdView(this)
            {
                CurrentCamera = new PerspectiveCamera(new Point3D(), new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), 45)
            };
            _birdView.CurrentCamera.Transform = _birdView.Transform;
            _walkView = new WalkView(this)
            {
                CurrentCamera = new PerspectiveCamera(new Point3D(0, 0, EyeHeight), new Vector3D(0, 1, 0), new Vector3D(0, 0, 1), 60)
            };
            // Keys reach the views only while the capture border has the focus.
            CaptureBorder.MouseDown += (s, e) => CaptureBorder.Focus();
            SetCameraView(CameraViewMode.Bird);
        }

        public CameraViewMode CameraView { get; private set; }

        public BirdView BirdView
        {
            get { return _birdView; }
        }

        /// <summary>
        /// Shows the visual of the presenter tree in place of the former one.
        /// </summary>
        public void LoadModel(Visual3D visual)
        {
            Scene.Children.Clear();
            Scene.Children.Add(visual);
        }

        private void CameraButton_Checked(object sender, RoutedEventArgs e)
        {
            // Checked already fires while the XAML loads, before the views exist.
            if (_walkView != null)
                SetCameraView(sender == WalkButton ? CameraViewMode.FirstPerson : CameraViewMode.Bird);
        }

        private void SetCameraView(CameraViewMode mode)
        {
            bool walk = mode == CameraViewMode.FirstPerson;
            if (walk && !_walkPlaced)
            {
                // The walk starts at eye height over the middle of the plan.
                Point center = HomeDesign.Instance.GetContentBounds3D().GetCenter();
                _walkView.CurrentCamera.Position = new Point3D(center.X, center.Y, EyeHeight);
                _walkPlaced = true;
            }
            CameraView = mode;
            _birdView.EventSource = walk ? null : CaptureBorder;
            _walkView.EventSource = walk ? CaptureBorder : null;
            Viewport.Camera = walk ? _walkView.CurrentCamera : _birdView.CurrentCamera;
            LookDirectionPanel.Visibility = walk ? Visibility.Visible : Visibility.Collapsed;
            if (CameraViewChanged != null)
                CameraViewChanged(this, new CameraModeEventArgs(mode, (PerspectiveCamera)Viewport.Camera));
        }
    }
}
