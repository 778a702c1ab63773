/*
 * Converts a Rect3D into a 2D Rect built from its location and size through ToPoint and ToSize.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace BelleLix.MathEx
{
    public static class Rect3DEx
    {
        public static Rect ToRect(this Rect3D rect)
        {
            return new Rect(rect.Location.ToPoint(),rect.Size.ToSize());
        }
    }
}
