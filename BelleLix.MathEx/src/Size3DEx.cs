/*
 * Projects a Size3D to a 2D Size by keeping X and Y and dropping Z.
 */
using System.Windows;
using System.Windows.Media.Media3D;

namespace BelleLix.MathEx {
    public static class Size3DEx {
        public static Size ToSize(this Size3D size) {
            return new Size(size.X, size.Y);
        }
    }
}
