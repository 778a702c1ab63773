/*
 * Popup for a RoomSurface, which the attribute names as its model type: it builds a
 * RoomSurfaceViewModel as its DataContext and marks the surface as current on the data context,
 * which must implement IHomeObjectTracker.
 */
using System.Windows;
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
    [HomeObject(typeof(RoomSurface))]
    public partial class RoomSurfacePopup : HomePopupWin
    {
        private readonly RoomSurface _roomSurface;

        public RoomSurfacePopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent();
            _roomSurface = (RoomSurface)homeObject;
            var viewModel = new RoomSurfaceViewModel(dataContext, _roomSurface, this);
            DataContext = viewModel;

            var homeObjectTracker = dataContext as IHomeObjectTracker;
            homeObjectTracker.CurrentHomeObject = _roomSurface;
        }
    }
}
