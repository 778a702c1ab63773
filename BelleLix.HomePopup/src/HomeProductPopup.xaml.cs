/*
 * Popup for a HomeProduct, which the attribute names as its model type: it builds a
 * HomeProductViewModel as its DataContext and marks the product as current on the data context,
 * which must implement IHomeObjectTracker.
 */
using System.Windows;
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
    [HomeObject(typeof(HomeProduct))]
    public partial class HomeProductPopup : HomePopupWin
    {
        private readonly HomeProduct _homeProduct;

        public HomeProductPopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent();
            // The passed object must be a HomeProduct, or this cast throws InvalidCastException.
            _homeProduct = (HomeProduct)homeObject;
            var viewModel = new HomeProductViewModel(dataContext, _homeProduct, this);
            DataContext = viewModel;

            var homeObjectTracker = dataContext as IHomeObjectTracker;
            homeObjectTracker.CurrentHomeObject = _homeProduct;
        }
    }
}
