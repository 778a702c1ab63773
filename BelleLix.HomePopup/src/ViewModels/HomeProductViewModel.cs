/*
 * Read-only view model for a product popup that exposes only the product's name. It starts with
 * IsDirty false, so OK stays disabled until something marks the view model dirty.
 */
using System.Windows;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    public class HomeProductViewModel : ViewModelBase
    {
        private readonly HomeProduct _homeProduct;

        public HomeProductViewModel(object dataContext, HomeProduct homeProduct, Window view) : base(dataContext, view)
        {
            _homeProduct = homeProduct;
            IsDirty = false;
        }

        public string ProductName { get { return _homeProduct.Product.Name; } }
    }
}
