using BelleLix.HomePresenter3D.Tools;
using BelleLix.HomeModel;
using System.Windows.Media;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;
using System.Linq;
using BelleLix.DesignFileIO;

namespace BelleLix.HomePresenter3D.Presenters
{
    /// <summary>
    /// Represents a carpet in 3D
    /// </summary>
    [HomeObject(typeof(Carpet))]
    public class CarpetPresenter : HomeProductPresenter
    {
        private readonly Carpet _carpet;
        private ImageBrush _ib;
        private DiffuseMaterial _mat = new DiffuseMaterial();
        private Petzold.Media3D.Billboard _bb = new Petzold.Media3D.Billboard();

        public CarpetPresenter(HomeObject homeObject)
            : base(homeObject)
        {
            _carpet = (Carpet)homeObject;
        }

        /// <summary>
        /// Replaces the 3D product model entirely. The carpet is drawn only as a flat textured
        /// panel.
        /// </summary>
        protected override void InitialUpdateContentCore()
        {
            // It is a 2D structure in 3D. No update will be made
            // upon drag & drop & resize.
            GeometryDrawing gd = _carpet.Product.ProductModel.Models2D["standard"] as GeometryDrawing;
            // Without a "standard" GeometryDrawing, no content is set.
            if (gd == null)
                return;

            Rect r = _carpet.Bounds2D;
            double z = 0.01; // Some distance from the floor to avoid any shadow and clipping.

            // Update the billboard
            _bb.LowerLeft = new Point3D(r.Left, r.Top, z);
            _bb.LowerRight = new Point3D(r.Right, r.Top, z);
            _bb.UpperLeft = new Point3D(r.Left, r.Bottom, z);
            _bb.UpperRight = new Point3D(r.Right, r.Bottom, z);

            // If the drawing's brush is not an ImageBrush, this is null and the panel gets no
            // image.
            _ib = gd.Brush as ImageBrush;

            _mat.Brush = _ib;
            _bb.Material = _mat;

            Content.Content = _bb.Content;
        }
    }
}
