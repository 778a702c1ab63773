/*
 * Opens the property popup for a rectangle: it casts the object to HomeRectangle, creates a
 * HomeRectangleViewModel as the window's DataContext, and makes the rectangle the tracker's
 * current object.
 */
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
    /// <summary>
    /// HomeRectanglePopup.xaml の相互作用ロジック
    /// </summary>
    [HomeObject(typeof(HomeRectangle))]
    public partial class HomeRectanglePopup : HomePopupWin
    {
        readonly HomeRectangle _homeRectangle;

        public HomeRectanglePopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent();

            // The cast throws if the object is not a HomeRectangle.
            _homeRectangle = (HomeRectangle) homeObject;
            var vm = new HomeRectangleViewModel(dataContext, _homeRectangle, this);
            DataContext = vm;

            // The data context must be an IHomeObjectTracker here.
            var mainVM = dataContext as IHomeObjectTracker;
            mainVM.CurrentHomeObject = _homeRectangle;
        }
    }
}
