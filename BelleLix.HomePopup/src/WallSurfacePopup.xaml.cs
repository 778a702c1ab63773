/*
 * Opens the property popup for a wall surface: it casts the object to WallSurface, sets a
 * WallSurfaceViewModel as the DataContext, and records the surface as the tracker's current
 * object.
 */
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
    /// <summary>
    /// WallSurfacePopup.xaml の相互作用ロジック
    /// </summary>
    [HomeObject(typeof(WallSurface))]
    public partial class WallSurfacePopup : HomePopupWin
    {
        readonly WallSurface _wallSurface;

        public WallSurfacePopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent();
            // The cast throws if the object is not a WallSurface.
            _wallSurface = (WallSurface) homeObject;
            var vm = new WallSurfaceViewModel(dataContext, _wallSurface, this);
            DataContext = vm;

            // The data context must implement IHomeObjectTracker.
            var mainVM = dataContext as IHomeObjectTracker;
            mainVM.CurrentHomeObject = _wallSurface;
        }
    }
}
