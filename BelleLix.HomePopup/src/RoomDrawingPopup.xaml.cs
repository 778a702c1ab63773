/*
 * Popup for a room being drawn: it passes the main view model, the room's wall junctions and
 * walls, and itself to a RoomDrawingViewModel that becomes its DataContext.
 */
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
    public partial class RoomDrawingPopup : HomePopupWin
    {
        public RoomDrawingPopup(object mainVM, WallJunction[] roomWjs, Wall[] roomWalls)
        {
            InitializeComponent();
            var viewModel = new RoomDrawingViewModel(mainVM, roomWjs, roomWalls, this);
            DataContext = viewModel;
        }
    }
}
