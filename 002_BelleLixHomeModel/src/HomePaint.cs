using System;
using System.Windows.Media;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// Paint for walls; Area and Color here hide the base members of the same name.
    /// </summary>
    [Serializable()]
    [ProductClassPath("/Product/WallSurfaceMaterial/HomePaint")]
    public class HomePaint : WallSurfaceMaterial
    {
        public Double Area { set; get; }
        public Color Color { set; get; }

        public HomePaint(int productId)
            : base(productId)
        {
        }

        private static Type[] _parentsAllowed = new Type[]
                                                    {
                                                        typeof(WallSurface),
                                                        typeof(TemporaryContainer),
                                                    };
    }
}
