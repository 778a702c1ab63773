/*
 * Opens an editing popup for an FjSwitch: loads its XAML, wraps the switch in a SwitchViewModel
 * for binding, and records it as the current object.
 */
using System.Windows;
using BelleLix.HomePopup;
using BelleLix.HomeModel;
using BelleLix.Wiring.HighVoltage;
using BelleLix.Wiring.HomePopup.ViewModels;

namespace BelleLix.Wiring.HomePopup
{
    [HomeObject(typeof(FjSwitch))]
    public partial class SwitchPopup
    {
        private readonly FjSwitch _switch;

        public SwitchPopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent(); // INFO: from SwitchPopup.Xaml
            // homeObject must be an FjSwitch, as the attribute names; any other type makes this
            // cast throw.
            _switch = (FjSwitch)homeObject;

            DataContext = new SwitchViewModel(dataContext, _switch, this);

            var homeObjectTracker = dataContext as IHomeObjectTracker;
            homeObjectTracker.CurrentHomeObject = _switch;
        }
    }
}
