using System.Windows;

namespace BelleLix.Wiring.HomePopup.ViewModels
{
    /// <summary>
    /// The view model of a wiring fixture's popup; a plain fixture or main panel only shows its
    /// product's name, the lights and switches add their group and on/off state.
    /// </summary>
    public class WiringFixtureViewModel : global::BelleLix.HomePopup.ViewModels.ViewModelBase
    {
        private readonly WiringFixture _wiringFixture;

        public WiringFixtureViewModel(object dataContext, WiringFixture wiringFixture, Window view)
            : base(dataContext, view)
        {
            _wiringFixture = wiringFixture;
            IsDirty = false;
        }

        public string ProductName { get { return _wiringFixture.Product.Name; } }
    }
}
