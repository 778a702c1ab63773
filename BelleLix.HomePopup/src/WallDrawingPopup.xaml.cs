/*
 * Popup for drawing a wall. It casts the object to Wall, forces the wall's extension side to
 * double-sided, and binds a WallDrawingViewModel that is exposed through ViewModel. It does not
 * set a tracker's current object.
 */
using DevComponents.WpfRibbon;
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;
using BelleLix.Utilities;

namespace BelleLix.HomePopup
{
    /// <summary>
    /// WallDrawingPopup.xaml の相互作用ロジック
    /// </summary>
    public partial class WallDrawingPopup : HomePopupWin
    {
        readonly Wall _wall;

        readonly WallDrawingViewModel _vm;
        public WallDrawingViewModel ViewModel { get { return _vm; } }


        public WallDrawingPopup(object mainVM, HomeObject homeObject)
        {
            InitializeComponent();
            _wall = (Wall)homeObject;
            // The wall is changed here, before the view model is built.
            _wall.ExtendSide = Wall.ExtendSideType.DoubleSide;
            _vm = new WallDrawingViewModel(mainVM, _wall, this);
            DataContext = ViewModel;
        }


    }
}
