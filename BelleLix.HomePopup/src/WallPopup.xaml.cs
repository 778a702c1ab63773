/*
 * Popup for a Wall, which the attribute names as its model type: it builds a WallViewModel as its
 * DataContext and marks the wall as current on the data context, which must implement
 * IHomeObjectTracker. Popup_Closed sets the wall's ExtendSide back to None.
 */
using System.Windows;
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
    [HomeObject(typeof(Wall))]
    public partial class WallPopup : HomePopupWin
    {
        private readonly Wall _wall;

        public WallPopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent();
            _wall = (Wall)homeObject;
            var viewModel = new WallViewModel(dataContext, _wall, this);
            DataContext = viewModel;

            var homeObjectTracker = dataContext as IHomeObjectTracker;
            homeObjectTracker.CurrentHomeObject = _wall;
        }

        private void Popup_Closed(object sender, System.EventArgs e)
        {
            // *** LEAVE THIS LINE AT END OF METHOD ***
            // Reset extension for next default which is no extension.
            _wall.ExtendSide = Wall.ExtendSideType.None;
        }
    }
}
