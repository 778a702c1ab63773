/*
 * A HomeMaterial subtype for wall surfaces, built from a product id exactly as HomeMaterial is.
 */
using System;
using System.Windows;

namespace BelleLix.HomeModel
{
    [Serializable()]
    [ProductClassPath("/Product/WallSurfaceMaterial")]
    public class WallSurfaceMaterial : HomeMaterial
    {
        public WallSurfaceMaterial(int productId)
            : base(productId)
        {
        }
    }
}
