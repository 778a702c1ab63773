/*
 * Draws a carpet in 2D as a rectangle over its 2D bounds, added after the base product drawing.
 * The rectangle is filled with a tiled copy of the image brush from the product's "standard" 2D
 * model.
 */
using System.Windows;
using System.Windows.Media;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Tools;

namespace BelleLix.HomePresenter2D.Presenters
{
    [HomeObject(typeof(Carpet))]
    public class CarpetPresenter : HomeProductPresenter
    {
        private readonly Carpet _carpet;
        private GeometryDrawing _carpetDrawing = new GeometryDrawing();
        private ImageBrush _ib;
        public CarpetPresenter(HomeObject homeObject, HomeViewport homeViewport): base(homeObject, homeViewport)
        {
            _carpet = (Carpet)homeObject;
        }

        protected override void InitialUpdateContentCore()
        {
            base.InitialUpdateContentCore();

            // A product whose standard model is not a GeometryDrawing, or whose brush is not an
            // image brush, gets no carpet fill.
            var drawing = _carpet.Product.ProductModel.Models2D["standard"] as GeometryDrawing;
            if (drawing == null)
            {
                return;
            }

            var rectGeo = new RectangleGeometry();
            rectGeo.Rect = _carpet.Bounds2D;
            _carpetDrawing.Geometry = rectGeo;

            // NOTE: 要 clone, 因為 _carpetDrawing 也是用同一個 brush
            _ib = drawing.Brush.Clone() as ImageBrush;
            if (_ib == null)
            {
                return;
            }
            // With the brush's default relative viewport units, one tile covers the whole
            // rectangle, shifted one height up; FlipY mirrors alternate tile rows.
            _ib.Viewport = new Rect(0, -1, 1, 1);
            _ib.TileMode = TileMode.FlipY;
            _carpetDrawing.Brush = _ib;

            // Body is extended only when both checks above passed, so an unusable model leaves
            // just the base drawing.
            Body.Children.Add(_carpetDrawing);
        }
    }
}
