using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
    [HomeObject(typeof(Skirting))]
    public partial class SkirtingPopup : HomePopupWin
    {
        private readonly Skirting _skirting;
        public SkirtingPopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent();

            _skirting = (Skirting)homeObject;
            var vm = new SkirtingViewModel(dataContext, _skirting, this);
            // DataContext is set only after the view model has copied the model values.
            DataContext = vm;
            // We need to set the CurrentItem in the popup in case 
            // the user changed the CurrentItem in the main window 
            var tracker = dataContext as IHomeObjectTracker;
            // This cast yields null if dataContext is not an IHomeObjectTracker, and this line
            // would then throw.
            tracker.CurrentHomeObject = _skirting;
        }
    }
}
