/*
 * A wall surface material that carries a paint colour and an area. Callers set both freely and no
 * change notification is raised. It may sit under a wall surface or a temporary container.
 */
using System;
using System.Windows.Media;
using BelleLix.Utilities.Surrogates;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// Paint for walls; Area and Color here hide the base members of the same name.
    /// </summary>
    [Serializable()]
    [ProductClassPath("/Product/WallSurfaceMaterial/HomePaint")]
    public class HomePaint : WallSurfaceMaterial
    {
        /// <summary>
        /// Kept as a ColorSurrogate and converted on every get and set of Color.
        /// </summary>
        private ColorSurrogate _color;

        public Double Area { set; get; }
        public Color Color { set { _color = value; } get { return _color; } }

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
