/*
 * Opens an editing popup for a WiringFixture: loads its XAML, binds a WiringFixtureViewModel
 * directly to the fixture, and records it as the current object.
 */
using System.Windows;
using BelleLix.HomePopup;
using BelleLix.HomeModel;
using BelleLix.Wiring.HomePopup.ViewModels;

namespace BelleLix.Wiring.HomePopup
{
    [HomeObject(typeof(WiringFixture))]
    public partial class WiringFixturePopup
    {
        private readonly WiringFixture _wiringFixture;

        public WiringFixturePopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent();
            _wiringFixture = (WiringFixture)homeObject;

            DataContext =
                new WiringFixtureViewModel(dataContext, _wiringFixture, this);

            // dataContext must implement IHomeObjectTracker; otherwise the as-cast gives null and
            // this assignment throws.
            var homeObjectTracker = dataContext as IHomeObjectTracker;
            homeObjectTracker.CurrentHomeObject = _wiringFixture;
        }
    }
}
