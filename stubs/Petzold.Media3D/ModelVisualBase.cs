// Stand-in for the Petzold.Media3D library, which is not served; written from its callers
// (BelleLix.HomePresenter3D WallPresenter and CarpetPresenter, BelleLix.Wiring.Presenter3D
// WireSegmentPresenter).
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Petzold.Media3D
{
    /// <summary>
    /// A visual whose Content is one GeometryModel3D, kept for its whole life: when a property
    /// changes, only the model's geometry is replaced, so callers may hold on to Content.
    /// </summary>
    public abstract class ModelVisualBase : ModelVisual3D
    {
        private readonly GeometryModel3D _model = new GeometryModel3D();

        protected ModelVisualBase()
        {
            Content = _model;
        }

        public Material Material
        {
            get { return _model.Material; }
            set { _model.Material = value; }
        }

        public Material BackMaterial
        {
            get { return _model.BackMaterial; }
            set { _model.BackMaterial = value; }
        }

        protected void Update()
        {
            var mesh = new MeshGeometry3D();
            Triangulate(mesh);
            _model.Geometry = mesh;
        }

        protected abstract void Triangulate(MeshGeometry3D mesh);
    }
}
