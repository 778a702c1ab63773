/*
 * Opens an editing popup for a MainPanel: loads its XAML, binds a WiringFixtureViewModel to the
 * panel, and records the panel as the tracker's current object.
 */
using System.Windows;
using BelleLix.HomePopup;
using BelleLix.HomeModel;
using BelleLix.Wiring.HomePopup.ViewModels;

namespace BelleLix.Wiring.HomePopup
{
    [HomeObject(typeof(MainPanel))]
    public partial class MainPanelPopup
    {
        private readonly MainPanel _mainPanel;

        public MainPanelPopup(object dataContext, HomeObject homeObject)
        {
            InitializeComponent(); // INFO: from MainPanelPopup.Xaml
            _mainPanel = (MainPanel)homeObject;

            DataContext =
                new WiringFixtureViewModel(dataContext, _mainPanel, this);

            // The as-cast yields null when dataContext is not an IHomeObjectTracker, so callers
            // must pass one for the next line to work.
            var homeObjectTracker = dataContext as IHomeObjectTracker;
            homeObjectTracker.CurrentHomeObject = _mainPanel;
        }
    }
}
