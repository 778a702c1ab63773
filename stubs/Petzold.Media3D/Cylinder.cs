// Stand-in for the Petzold.Media3D library, which is not served; written from its caller
// (BelleLix.Wiring.Presenter3D WireSegmentPresenter).
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Petzold.Media3D
{
    /// <summary>
    /// An open tube from Point1 (radius Radius1) to Point2 (radius Radius2), its round made of
    /// Slices flat sides, facing outwards.
    /// </summary>
    public class Cylinder : ModelVisualBase
    {
        private Point3D _point1;
        private Point3D _point2 = new Point3D(0, 1, 0);
        private double _radius1 = 1;
        private double _radius2 = 1;
        private int _slices = 32;

        public Cylinder()
        {
            Update();
        }

        public Point3D Point1
        {
            get { return _point1; }
            set { _point1 = value; Update(); }
        }

        public Point3D Point2
        {
            get { return _point2; }
            set { _point2 = value; Update(); }
        }

        public double Radius1
        {
            get { return _radius1; }
            set { _radius1 = value; Update(); }
        }

        public double Radius2
        {
            get { return _radius2; }
            set { _radius2 = value; Update(); }
        }

        /// <summary>
        /// The number of sides; fewer than 3 draws nothing.
        /// </summary>
        public int Slices
        {
            get { return _slices; }
            set { _slices = value; Update(); }
        }

        protected override void Triangulate(MeshGeometry3D mesh)
        {
            var axis = _point2 - _point1;
            if (_slices < 3 || axis.Length == 0)
                return;
            axis.Normalize();
            // u and v span the plane across the axis, with u x v = axis so that the sides face out.
            var u = Vector3D.CrossProduct(axis, Math.Abs(axis.Z) < 0.9 ? new Vector3D(0, 0, 1) : new Vector3D(1, 0, 0));
            u.Normalize();
            var v = Vector3D.CrossProduct(axis, u);
            var positions = new Point3DCollection();
            var normals = new Vector3DCollection();
            var indices = new Int32Collection();
            for (int i = 0; i < _slices; i++)
            {
                double angle = 2 * Math.PI * i / _slices;
                var round = Math.Cos(angle) * u + Math.Sin(angle) * v;
                positions.Add(_point1 + _radius1 * round);
                positions.Add(_point2 + _radius2 * round);
                normals.Add(round);
                normals.Add(round);
                int a = 2 * i, b = 2 * ((i + 1) % _slices);
                // a, b on the Point1 end; a + 1, b + 1 on the Point2 end.
                indices.Add(a); indices.Add(b); indices.Add(a + 1);
                indices.Add(b); indices.Add(b + 1); indices.Add(a + 1);
            }
            mesh.Positions = positions;
            mesh.Normals = normals;
            mesh.TriangleIndices = indices;
        }
    }
}
