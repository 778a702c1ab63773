/*
 * Opens an editing popup for a LightFixture: loads its XAML, binds a LightFixtureViewModel to the
 * fixture, then records the fixture as the tracker's current object.
 */
using System.Windows;
using BelleLix.HomePopup;
using BelleLix.HomeModel;
using BelleLix.Wiring.HighVoltage;
using BelleLix.Wiring.HomePopup.ViewModels;

namespace BelleLix.Wiring.HomePopup
{
    [HomeObject(typeof(LightFixture))]
    public partial class LightPopup
    {
        private readonly LightFixture _lightFixture;

        public LightPopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent(); // INFO: from LightPopup.Xaml
            // homeObject must be a LightFixture, the type named in the attribute, or this cast
            // throws.
            _lightFixture = (LightFixture)homeObject;

            DataContext = new LightFixtureViewModel(dataContext, _lightFixture, this);

            var homeObjectTracker = dataContext as IHomeObjectTracker;
            homeObjectTracker.CurrentHomeObject = _lightFixture;
        }
    }
}
