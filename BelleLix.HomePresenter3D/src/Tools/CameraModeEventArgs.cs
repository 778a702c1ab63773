using System;
using System.Windows.Media.Media3D;

namespace BelleLix.HomePresenter3D.Tools
{
    /// <summary>
    /// Raised by Trackport3D when the camera mode changes; Camera is the camera now in use.
    /// </summary>
    public class CameraModeEventArgs : EventArgs
    {
        public CameraModeEventArgs(CameraViewMode cameraView, PerspectiveCamera camera)
        {
            CameraView = cameraView;
            Camera = camera;
        }

        public CameraViewMode CameraView { get; private set; }

        public PerspectiveCamera Camera { get; private set; }
    }
}
