/*
 * Opens the property popup for a line: it casts the given object to HomeLine, binds a new
 * HomeLineViewModel to this window, and then marks the line as the current object on the caller's
 * tracker.
 */
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
    /// <summary>
    /// HomeLinePopup.xaml の相互作用ロジック
    /// </summary>
    [HomeObject(typeof(HomeLine))]
    public partial class HomeLinePopup : HomePopupWin
    {
        readonly HomeLine _homeLine;

        public HomeLinePopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent();

            // The cast throws if the object is not a HomeLine.
            _homeLine = (HomeLine)homeObject;
            var vm = new HomeLineViewModel(dataContext, _homeLine, this);
            DataContext = vm;

            // The caller's data context must implement IHomeObjectTracker for this assignment to
            // work.
            var mainVM = dataContext as IHomeObjectTracker;
            mainVM.CurrentHomeObject = _homeLine;
        }
    }
}
