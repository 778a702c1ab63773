/*
 * Popup for a HomeWin, which the attribute names as its model type: it builds a HomeWinViewModel
 * as its DataContext and marks the object as current on the data context, which must implement
 * IHomeObjectTracker.
 */
using System.Windows;
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
    [HomeObject(typeof(HomeWin))]
    public partial class HomeWinPopup : HomePopupWin
    {
        private readonly HomeWin _homeWin;

        public HomeWinPopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent();
            _homeWin = (HomeWin)homeObject;
            var viewModel = new HomeWinViewModel(dataContext, _homeWin, this);
            DataContext = viewModel;

            var homeObjectTracker = dataContext as IHomeObjectTracker;
            homeObjectTracker.CurrentHomeObject = _homeWin;
        }
    }
}
