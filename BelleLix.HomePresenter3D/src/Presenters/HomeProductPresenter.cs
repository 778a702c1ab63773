using BelleLix.HomePresenter3D.Presenters;
using BelleLix.HomeModel;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Media;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter3D.Presenters
{
    using Tools;
    using BelleLix.DesignFileIO;

    /// <summary>
    /// Makes a 3D visual of a home product
    /// </summary>
    [HomeObject(typeof(HomeProduct))]
    public class HomeProductPresenter : HomeObjectPresenter
    {
        private readonly HomeProduct _hp;
        private Model3DGroup _modelGroup;

        public HomeProduct HomeProduct
        {
            get { return _hp; }
        }

        /// <summary>
        /// homeObject must be a HomeProduct, or the cast throws InvalidCastException.
        /// </summary>
        public HomeProductPresenter(HomeObject homeObject)
            : base(homeObject)
        {
            _hp = (HomeProduct)homeObject;
        }

        protected override void InitialUpdateTransform()
        {
            base.InitialUpdateTransform();
            // Inserted at index 0 so this shift by -Bounds.Z runs before every other initial
            // transform, because a Transform3DGroup applies its children in order.
            TranslateTransform3D m = new TranslateTransform3D(0, 0, -HomeObject.Bounds.Z); 
            InitialTransform.Children.Insert(0, m);
        }

        protected override void InitialUpdateContentCore()
        {
            UpdateProductModel();
        }

        /// <summary>
        /// With no ProductModel or no Model3D, the current content stays as it is.
        /// </summary>
        private void UpdateProductModel()
        {
            var p = _hp.Product == null ? null : _hp.Product.ProductModel;
            if (p == null)
                return;

            _modelGroup = p.Model3D;
            if (_modelGroup == null)
                return;

            Content.Content = _modelGroup;
        }

        private void EnumModel3D(Model3D model3d)
        {
            if (model3d is Model3DGroup)
            {
                var mg = (Model3DGroup)model3d;
                foreach (var m in mg.Children)
                {
                    EnumModel3D(m);
                }
            }
            else if (model3d is GeometryModel3D)
            {
                var gm = (GeometryModel3D)model3d;
            }
        }

        /// <summary>
        /// Needs to detect HomeProduct movement, and consequently update 
        /// the Visual Transform property.
        /// </summary>
        protected override void UpdateTransformCore()
        {
            // Each scale is the set size over the model's own size, e.g. ActualLength 200 and
            // XScaling 100 give 2. A zero set size, or no product or model, keeps the model's own
            // size (scale 1).
            var pm = _hp.Product == null ? null : _hp.Product.ProductModel;
            double scaleX = _hp.ActualLength.EqualsZero() || pm == null ? 1 : _hp.ActualLength / pm.Metadata.XScaling;
            double scaleY = _hp.ActualWidth.EqualsZero() || pm == null ? 1 : _hp.ActualWidth / pm.Metadata.YScaling;
            double scaleZ = _hp.ActualHeight.EqualsZero() || pm == null ? 1 : _hp.ActualHeight / pm.Metadata.ZScaling;

            // The scale is centred at z = Bounds.Z, so heights grow from that level and not from
            // the origin.
            ScaleTransform3D s = new ScaleTransform3D(scaleX, scaleY, scaleZ, 0, 0, HomeObject.Bounds.Z);
            // FlipY mirrors the model by negating the X axis.
            ScaleTransform3D us = new ScaleTransform3D(_hp.FlipY ? -1 : 1, 1, 1);

            // Order matters: scale, then mirror, then the initial placement. This way scaling and
            // mirroring act in model space before the model is moved.
            Transform3DGroup tg = new Transform3DGroup();
            tg.Children.Add(s);
            tg.Children.Add(us);
            tg.Children.Add(InitialTransform);
            Visual3D.Transform = tg;
        }

#if BOUNDING_BOX // uncalled, and needs BoxMesh, which the Petzold.Media3D stand-in lacks: out of the build (README)
        private GeometryModel3D GenerateBoundingBox(Point3D location, Size3D size)
        {
            GeometryModel3D model = new GeometryModel3D();
            model.Material = new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(128, 255, 0, 0)));
            MeshGeometry3D g = null;
            
            Petzold.Media3D.BoxMesh bm = new Petzold.Media3D.BoxMesh();
            bm.Width = size.X;
            bm.Height = size.Y;
            bm.Depth = size.Z;
            g = bm.Geometry;
            Point3D center = new Point3D(location.X + size.X / 2, location.Y + size.Y / 2,
                location.Z + size.Z / 2);
            model.Geometry = g;
            Point3D boundsCenter = bm.Geometry.Bounds.Location;
            Vector3D move = center - boundsCenter;
            Transform3DGroup tg = new Transform3DGroup();
            tg.Children.Add(new TranslateTransform3D(move.X, move.Y, move.Z));
            tg.Children.Add(new TranslateTransform3D(-size.X / 2, -size.Y / 2, -size.Z / 2));
            model.Transform = tg;
            return model;
        }
#endif

        /// <summary>
        /// Only the "ProductModel" hint reloads the model. Other hints are left to the base class.
        /// </summary>
        protected override void UpdateContentCore(string hint)
        {
            base.UpdateContentCore(hint);

            switch (hint)
            {
                case "ProductModel":
                    UpdateProductModel();
                    break;
            }
        }
    }
}
