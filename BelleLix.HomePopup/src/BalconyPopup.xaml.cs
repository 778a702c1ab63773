using System.Windows;
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
    [HomeObject(typeof(Balcony))]
    public partial class BalconyPopup : HomePopupWin
    {
        private readonly Balcony _balcony;
        public BalconyPopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent();
            _balcony = (Balcony)homeObject;
            // The view model is built before DataContext is set so the bindings see the copied
            // model values.
            var vm = new BalconyViewModel(dataContext, _balcony, this);
            DataContext = vm;
            // We need to set the CurrentItem in the popup in case 
            // the user changed the CurrentItem in the main window 
            var tracker = dataContext as IHomeObjectTracker;
            // This cast yields null if dataContext is not an IHomeObjectTracker, and this line
            // would then throw.
            tracker.CurrentHomeObject = _balcony;
        }
    }
}
