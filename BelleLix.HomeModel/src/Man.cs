/*
 * Keeps a Man object and a WPF PerspectiveCamera in step in both directions. A camera change
 * copies the camera position into LocalLocation, and turns the look direction into an angle about
 * Z that goes into LocalRotation. Changes to the Man's own location or rotation are written back
 * to the camera, keeping the camera's height and the vertical part of its look direction. Two
 * flags mark updates that came from the camera, so the property-changed callbacks they cause are
 * not pushed straight back.
 */
using System;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;
using System.ComponentModel;
using System.Windows;
using BelleLix.Utilities.Serialization;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// A man representing the virtual camera, his eyes are the viewport
    /// </summary>
    [Serializable()]
    public class Man : HandledHomeObject
    {
        private bool _cameraLocChanged;

        private bool _cameraRotChanged;
        public Man()
            : base()
        {
            // The 2D footprint is a 0.5-unit square centred on the Man's origin.
            _bounds2D = new Rect(-0.25, -0.25, 0.5, 0.5);
        }

        protected override void HomeObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "LocalLocation":
                    if (Camera != null && !_cameraLocChanged)
                    {
                        //avoiding infinite cycling... it could be troubling
                        Point3D p = WorldLocation;
                        p.Z = Camera.Position.Z;
                        Camera.Position = p;
                    }
                    // The flag is cleared whether or not the camera was written, so it suppresses
                    // only the single LocalLocation notification that follows a camera change.
                    this._cameraLocChanged = false;
                    break;
                case "LocalRotation":
                    if (Camera != null && !_cameraRotChanged)
                    {
                        // The Man's local X axis, taken into world space, gives the horizontal
                        // heading. The camera's current Z component is kept, so turning doesn't
                        // reset how far the camera looks up or down.
                        Vector3D v = TransformToWorld(new Vector3D(1, 0, 0));
                        v.Z = Camera.LookDirection.Z;
                        Camera.LookDirection = v;
                    }
                    this._cameraRotChanged = false;
                    break;
            }
        }

        #region Camera

        private PerspectiveCamera _camera;

        public PerspectiveCamera Camera
        {
            get { return _camera; }
            // Unhooks the previous camera before hooking the new one, then syncs the Man from the
            // new camera at once. Assigning null only unhooks.
            set
            {
                if (_camera != null)
                {
                    _camera.Changed -= new EventHandler(_camera_Changed);
                }
                _camera = value;
                if (_camera != null)
                {
                    _camera.Changed += new EventHandler(_camera_Changed);
                    _camera_Changed(null, null);
                }
            }
        }

        /// <summary>
        /// Both flags are set first, because the two assignments below raise LocalLocation and
        /// LocalRotation changes that would otherwise write the same values back into the camera.
        /// The rotation is a turn about the Z axis by the look direction's angle, converted to
        /// degrees. The location takes the camera's full position, height included.
        /// </summary>
        void _camera_Changed(object sender, EventArgs e)
        {
            _cameraLocChanged = true;
            _cameraRotChanged = true;
            LocalLocation = Camera.Position;

            double angle = MathUtil.GetVector3DAngle(Camera.LookDirection);
            double angleDegree = MathUtil.RadiansToDegrees(angle);
            LocalRotation = new Quaternion(new Vector3D(0, 0, 1), angleDegree);
        }
        #endregion

        public override bool CanDrag
        {
            get { return true; }
        }

        private static Type[] _parentsAllowed = new Type[]
 				{
 				typeof(World),
 				};
    }
}
