using System.Windows;
using System.Windows.Controls;

namespace BelleLix.HomePopup
{
    /// <summary>
    /// The visible frame of a popup: HomePopupWin is transparent and borderless, so this border
    /// gives its content a background, an edge and some room.
    /// </summary>
    public class HomePopupMasterControl : Border
    {
        public HomePopupMasterControl()
        {
            Background = SystemColors.ControlBrush;
            BorderBrush = SystemColors.ActiveBorderBrush;
            BorderThickness = new Thickness(1);
            CornerRadius = new CornerRadius(4);
            Padding = new Thickness(8);
        }
    }
}
