using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter3D.Tools
{
    /// <summary>
    /// A planar polygon in the XY plane, triangulated and facing +Z. Content is one model, updated
    /// in place when Points or Material change. Texture coordinates are the (x, y) of each point,
    /// so a tiled brush repeats in model units.
    /// </summary>
    public class Polygon
    {
        private readonly GeometryModel3D _model = new GeometryModel3D();
        private ObservableCollection<Point3D> _points;

        public Model3D Content
        {
            get { return _model; }
        }

        public Material Material
        {
            get { return _model.Material; }
            set { _model.Material = value; }
        }

        public ObservableCollection<Point3D> Points
        {
            get { return _points; }
            set
            {
                _points = value;
                UpdateGeometry();
            }
        }

        private void UpdateGeometry()
        {
            var mesh = new MeshGeometry3D();
            var helper = new PolygonHelper(_points);
            // The triangulation takes counter-clockwise outlines only.
            if (helper.Area < 0)
                helper = new PolygonHelper(_points.Reverse());
            var triangles = helper.Triangulate();
            if (triangles != null)
            {
                foreach (var p in helper.Points)
                {
                    mesh.Positions.Add(p);
                    mesh.TextureCoordinates.Add(new Point(p.X, p.Y));
                }
                foreach (var t in triangles)
                {
                    foreach (var i in t.Indices)
                        mesh.TriangleIndices.Add(i);
                }
            }
            _model.Geometry = mesh;
        }
    }
}
