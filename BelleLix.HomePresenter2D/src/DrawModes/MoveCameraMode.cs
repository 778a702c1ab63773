/*
 * Drags a Man object on behalf of a MoveObjectMode. A press makes the hovered object the dragged
 * one and captures the mouse only if that object is a Man. Each move shifts the Man by the mouse's
 * movement since the previous event. Release ends capture and clears both the outer mode's
 * InternalMode and the viewport's dragged object.
 */
using System.Windows.Input;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx;
using System.Windows;
using BelleLix.HomeModel.Texts;
using BelleLix.HomeModel.Framework;
using BelleLix.Wiring;


namespace BelleLix.HomePresenter2D.DrawModes
{
    internal class MoveCameraMode : DrawModeBase
    {
        private HomeViewport _homeViewport;

        private Man _camera;
        private Point3D _locStart;
        private Point3D _locEnd;

        private MoveObjectMode _outerMoveMode;

        public MoveCameraMode(MoveObjectMode mode)
            : base(mode.HomeViewport)
        {
            _homeViewport = mode.HomeViewport;
            _outerMoveMode = mode;
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            // ObjectDragging is set even when the object is not a Man, and it stays set until
            // MouseUp.
            HomeViewport.ObjectDragging = HomeViewport.ObjectHovering;
            HomeViewport.ObjectHovering = null;

            _camera = _homeViewport.ObjectDragging as Man;
            if (_camera == null)
                return;

            MouseProvider.CaptureMouse();
            _locStart = MouseProvider.MouseLocation.ToPoint3D();
        }

        public override void MouseMove(MouseEventArgs e)
        {
            if (!MouseProvider.IsMouseCaptured || _camera == null)
                return;

            _locEnd = MouseProvider.MouseLocation.ToPoint3D();
            // Step-by-step delta: a move from (10, 10) to (13, 14) shifts the Man by 3 in X and 4
            // in Y.
            Vector3D delta = _locEnd - _locStart;
            _camera.LocalLocation += delta;

            // Moving the reference point forward means each event adds only its own step, not the
            // total since the press.
            _locStart = _locEnd;
        }

        public override void MouseUp(MouseButtonEventArgs e)
        {
            // Without an outer mode, nothing is released or cleared.
            if (_outerMoveMode == null)
                return;

            if (MouseProvider.IsMouseCaptured)
                MouseProvider.ReleaseMouse();

            _outerMoveMode.InternalMode = null;
            _homeViewport.ObjectDragging = null;
        }
    }
}
