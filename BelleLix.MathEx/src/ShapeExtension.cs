/*
 * Computes a Rect's centre as left plus half the width and top plus half the height; Rect(0, 0, 4,
 * 2) gives (2, 1).
 */
using System.Windows;

namespace BelleLix.MathEx
{
    public static class ShapeExtension
    {
        #region Rect
        //---------------------------------------------------------------------------------------
        public static Point GetCenter(this Rect rect)
        //---------------------------------------------------------------------------------------
        {
            return new Point(rect.Left + rect.Width / 2, rect.Top + rect.Height / 2);
        }
        #endregion
    }
}
