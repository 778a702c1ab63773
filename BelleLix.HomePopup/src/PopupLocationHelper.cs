/*
 * Places a popup at a screen point, pulling it back so that a fixed 300 by 300 box stays inside
 * the right and bottom edges of the primary screen.
 */
using System.Windows;

namespace BelleLix.HomePopup
{
    public class PopupLocationHelper
    {
        public static void AdjustPopupLocation(Window popup, Point screenLoc)
        {
            const double width = 300;
            var screenWidth = SystemParameters.PrimaryScreenWidth;
            var popupX = screenLoc.X;
            var popupRight = popupX + width;
            // For example, on a 1920-wide screen X = 1800 gives a right edge of 2100, so X becomes
            // 1620. Negative coordinates are not corrected.
            if (popupRight > screenWidth)
                popupX = screenWidth - width;

            const double height = 300;
            var screenHeight = SystemParameters.PrimaryScreenHeight;
            var popupY = screenLoc.Y;
            var popupBottom = popupY + height;
            if (popupBottom > screenHeight)
                popupY = screenHeight - height;

            popup.Left = popupX;
            popup.Top = popupY;
        }
    }
}
