/*
 * Presents a product in plan view. The body is the product model's "standard" 2D drawing or, when
 * that key is missing, a rectangle filled with the model's decal image. UpdateTransformCore
 * stretches and mirrors BodyGroup. A star for new products and a 45-degree rotated wrong marker
 * sit in separate groups outside BodyGroup, so they are not transformed. Updates are keyed by
 * hint: "Parent" re-checks WrongMarker, "IsNew" re-checks the star, and "ProductModel" rebuilds
 * the body.
 */
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.ProductModel;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.MathEx;
using BelleLix.Wiring;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace BelleLix.HomePresenter2D.Presenters
{
    [HomeObject(typeof(HomeProduct))]
    public class HomeProductPresenter : HandledHomeObjectPresenter
    {
        private DrawingGroup _wrongMarkerGroup = new DrawingGroup();
        private Star _star = new Star();
        private DrawingGroup _starGroup = new DrawingGroup();

        HomeProduct _homeProduct;
        Drawing _draw;
        WrongMarker _wrongMarker;

        public HomeProductPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
            _homeProduct = (HomeProduct)homeObject;
            _wrongMarker = new WrongMarker();

            if(_homeProduct.Product == null)
            {
                // A product with no Product gets no mouse handle, so the base state update skips
                // handle display.
                MouseHandle = null;
            }
        }

        protected override void InitialUpdateContentCore()
        {
            base.InitialUpdateContentCore();
            _star.InitialUpdateContentCore();
            // These groups are added after the base has placed BodyGroup, so the star and marker
            // draw over the body.
            ContentUnderChildren.Children.Add(_starGroup);
            ContentUnderChildren.Children.Add(_wrongMarkerGroup);
            // The rotation turns the marker's horizontal bar into a diagonal stroke through its
            // circle.
            _wrongMarkerGroup.Transform = new RotateTransform(45);
            UpdateProductModel();

            // At initial update the star is shown only for a new WiringFixture. The "IsNew" hint
            // path below checks only IsNew.
            if((_homeProduct is WiringFixture) && _homeProduct.IsNew)
            {
                _starGroup.Children.Add(_star.Drawing);
            }

            if(_homeProduct.WrongMarker)
            {
                _wrongMarkerGroup.Children.Add(_wrongMarker.Drawing);
            }
        }

        void UpdateProductModel()
        {
            // Clearing first means a missing product or model leaves the body empty.
            Body.Children.Clear();
            if (_homeProduct.Product == null || _homeProduct.Product.ProductModel == null)
                return;
            global::BelleLix.DesignFileIO.ProductModel pm = _homeProduct.Product.ProductModel;
            if (!pm.Models2D.ContainsKey("standard"))
            {
                GeometryDrawing d = new GeometryDrawing();
                _draw = d;
                Rect3D bounds = _homeProduct.Bounds;
                Point3D location = bounds.Location;
                Size3D size = bounds.Size;

                BitmapImage bi = _homeProduct.Product.ProductModel.Decal2D;
                ImageBrush brush = new ImageBrush(bi);
                // With a viewport from -1 to 0 and FlipX tiling, the tile covering the 0 to 1
                // range is a mirrored copy, so the decal appears flipped horizontally.
                brush.Viewport = new Rect(-1.0, 0, 1.0, 1.0);
                brush.TileMode = TileMode.FlipX;

                d.Brush = brush;
                RectangleGeometry rg = new RectangleGeometry();
                // The rectangle uses the X and Y of the 3D bounds and drops Z.
                Rect r = new Rect(location.X, location.Y, size.X, size.Y);
                rg.Rect = r;
                d.Geometry = rg;

                Body.Children.Add(_draw);
                return;
            }

            _draw = pm.Models2D["standard"];
            Body.Children.Add(_draw);
        }

        protected override void UpdateTransformCore()
        {
            // Only the X axis is stretched: for example, an ActualLength of 2.4 with an XScaling
            // of 1.2 gives xRatio 2. A zero length keeps the model's own size, so there is no
            // scaling to zero, and a product with no model is not scaled.
            var pm = _homeProduct.Product == null ? null : _homeProduct.Product.ProductModel;
            double xRatio = doubleEx.EqualsZero(_homeProduct.ActualLength) || pm == null ?
                1.0 :
                _homeProduct.ActualLength / pm.Metadata.XScaling;
            ScaleTransform scale = new ScaleTransform(xRatio, 1);
            // When FlipY is set, the second transform negates the X scale, mirroring across the Y
            // axis. Both transforms scale about the origin, so xRatio 2 with FlipY gives an
            // overall X factor of -2.
            int n = _homeProduct.FlipY ? -1 : 1;
            ScaleTransform flipY = new ScaleTransform(n, 1);
            TransformGroup tg = new TransformGroup();
            tg.Children.Add(scale);
            tg.Children.Add(flipY);
            BodyGroup.Transform = tg;
        }

        protected override void UpdateContentCore(string hint)
        {
            // The base update runs first, then the hint selects which overlay or body part to
            // rebuild.
            base.UpdateContentCore(hint);
            switch(hint)
            {
            case "Parent":
                _wrongMarkerGroup.Children.Clear();
                if(_homeProduct.WrongMarker)
                {
                    _wrongMarkerGroup.Children.Add(_wrongMarker.Drawing);
                }
                break;
            case "IsNew":
                _starGroup.Children.Clear();
                if(_homeProduct.IsNew)
                {
                    _starGroup.Children.Add(_star.Drawing);
                }
                break;
            case "ProductModel":
                UpdateProductModel();
                break;
            }
        }
    }
}
