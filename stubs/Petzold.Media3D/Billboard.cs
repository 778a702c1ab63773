// Stand-in for the Petzold.Media3D library, which is not served; written from its callers
// (BelleLix.HomePresenter3D WallPresenter and CarpetPresenter).
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Petzold.Media3D
{
    /// <summary>
    /// A quad through four corners; its front faces a viewer who sees each corner where its name
    /// puts it. Texture coordinates: UpperLeft (0,0), UpperRight (1,0),
    /// LowerLeft (0,1), LowerRight (1,1).
    /// </summary>
    public class Billboard : ModelVisualBase
    {
        private Point3D _upperLeft, _upperRight, _lowerLeft, _lowerRight;

        public Billboard()
        {
            Update();
        }

        public Point3D UpperLeft
        {
            get { return _upperLeft; }
            set { _upperLeft = value; Update(); }
        }

        public Point3D UpperRight
        {
            get { return _upperRight; }
            set { _upperRight = value; Update(); }
        }

        public Point3D LowerLeft
        {
            get { return _lowerLeft; }
            set { _lowerLeft = value; Update(); }
        }

        public Point3D LowerRight
        {
            get { return _lowerRight; }
            set { _lowerRight = value; Update(); }
        }

        protected override void Triangulate(MeshGeometry3D mesh)
        {
            mesh.Positions = new Point3DCollection { _upperLeft, _upperRight, _lowerLeft, _lowerRight };
            mesh.TextureCoordinates = new PointCollection { new Point(0, 0), new Point(1, 0), new Point(0, 1), new Point(1, 1) };
            mesh.TriangleIndices = new Int32Collection { 0, 2, 1, 1, 2, 3 };
        }
    }
}
