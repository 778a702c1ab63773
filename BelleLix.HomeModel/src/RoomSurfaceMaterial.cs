/*
 * Serializable room-surface material tagged with a product class path and built from a product id.
 */
using System;

namespace BelleLix.HomeModel
{
    [Serializable]
    [ProductClassPath("/Product/RoomSurfaceMaterial")]
    public class RoomSurfaceMaterial : HomeMaterial
    {
        public RoomSurfaceMaterial(int productId)
            : base(productId)
        {
        }
    }
}
