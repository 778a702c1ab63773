using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Resources;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter2D.ProductModel
{
    /// <summary>
    /// The knob drawn beyond the far edge of the active object. Dragging it turns the object about
    /// its own location, around the Z axis of its parent. The drawing is in plan coordinates and
    /// follows the object whenever one of its properties changes.
    /// </summary>
    public class RotationHandle : MouseHandleBase
    {
        private const double KnobRadius = 0.15;
        private const double KnobGap = 0.3;

        private readonly HandledHomeObject _ho;
        private readonly HomeViewport _hv;
        private readonly DrawingGroup _group = new DrawingGroup();
        private readonly GeometryDrawing _knob = new GeometryDrawing();
        private double _startAngle;
        private Quaternion _startRotation;
        private Cursor _cursorBefore;

        public RotationHandle(HandledHomeObject ho, HomeViewport hv)
        {
            _ho = ho;
            _hv = hv;
            _knob.Brush = PresenterResourceDictionary.Instance.RotateHandleBrush;
            _knob.Pen = new Pen(Brushes.Red, 0.02);
            _group.Children.Add(_knob);
            _ho.PropertyChanged += (s, e) => UpdatePlacement();
            UpdatePlacement();
        }

        public override System.Windows.Media.Drawing Group
        {
            get { return _group; }
        }

        private void UpdatePlacement()
        {
            Rect b = _ho.Bounds2D;
            if (b.IsEmpty)
            {
                b = new Rect();
            }
            Point3D local = new Point3D(b.X + b.Width / 2, b.Bottom + KnobGap, 0);
            _knob.Geometry = new EllipseGeometry(_ho.TransformToWorld(local).ToPoint(), KnobRadius, KnobRadius);
        }

        /// <summary>
        /// Direction of the mouse seen from the object's location, in degrees, in the parent's
        /// frame where LocalLocation and LocalRotation live.
        /// </summary>
        private double MouseAngle()
        {
            Point3D mouse = PointEx.ToPoint3D(_hv.MouseProvider.MouseLocation);
            if (_ho.Parent != null)
            {
                mouse = _ho.Parent.TransformToLocal(mouse);
            }
            Vector3D v = mouse - _ho.LocalLocation;
            return MathUtil.RadiansToDegrees(Math.Atan2(v.Y, v.X));
        }

        public override void MouseDown(MouseButtonEventArgs e)
        {
            _startAngle = MouseAngle();
            _startRotation = _ho.LocalRotation;
        }

        public override void MouseMove(MouseEventArgs e)
        {
            var turn = new Quaternion(new Vector3D(0, 0, 1), MouseAngle() - _startAngle);
            _ho.LocalRotation = turn * _startRotation;
        }

        public override void MouseEnter()
        {
            _cursorBefore = _hv.Cursor;
            _hv.Cursor = PresenterResourceDictionary.Instance.RotateCursor;
        }

        public override void MouseLeave()
        {
            _hv.Cursor = _cursorBefore;
        }
    }
}
