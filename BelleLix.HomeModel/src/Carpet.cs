using System;
using System.Windows;
using BelleLix.Utilities;
using System.Windows.Media;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// 地毯
    /// </summary>
    [Serializable]
    [ProductClassPath("/Product/Carpet")]
    public class Carpet : HomeProduct
    {
        /// <summary>
        /// The 2D footprint is taken from the "standard" 2D model when it is a rectangle geometry.
        /// Any other drawing or geometry, or no model or no "standard" drawing, leaves _bounds2D
        /// unchanged.
        /// </summary>
        public Carpet(int productId)
            : base(productId)
        {
            if (this.Product.ProductModel == null || !this.Product.ProductModel.Models2D.ContainsKey("standard"))
            {
                return;
            }
            GeometryDrawing geo = this.Product.ProductModel.Models2D["standard"]
                as GeometryDrawing;
            if (geo == null)
            {
                return;
            }

            RectangleGeometry rectGeo = geo.Geometry as RectangleGeometry;
            if (rectGeo == null)
            {
                return;
            }

            Rect rect = rectGeo.Rect;
            _bounds2D = rect;
        }

        /// <summary>
        /// A carpet can only be placed on a Floor or a TemporaryContainer.
        /// </summary>
        static Type[] _parentsAllowed = new Type[] { typeof(Floor),
                                                     typeof(TemporaryContainer), };
    }
}
