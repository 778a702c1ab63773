/*
 * Root of the 2D scene for the HomeDesign singleton. Its visual holds the current WorldPresenter's
 * visual. A "World" property change clears that child and builds a new presenter through the
 * factory, and other property names are ignored.
 */
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Tools;
using System.ComponentModel;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Presenters
{
    public class HomeDesignPresenter
    {
        DrawingVisual _visual = new DrawingVisual();
        public DrawingVisual Visual { get { return _visual; } }

        public WorldPresenter WorldPresenter { get; set; }

        private readonly HomeViewport _hv;
        public HomeViewport HomeViewport { get { return _hv; } }

        public HomeDesignPresenter(HomeViewport hv)
        {
            _hv = hv;
            _visual = new DrawingVisual();
            WorldPresenter = (WorldPresenter)HomePresenterFactory.CreatePresenter(HomeDesign.Instance.World, _hv);
            _visual.Children.Add(WorldPresenter.Visual);
            HomeDesign.Instance.PropertyChanged += HomeDesign_PropertyChanged;
        }

        private void HomeDesign_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch(e.PropertyName)
            {
            case "World":
                // The old world visual is removed before the new one is added, so at most one
                // world is ever shown.
                _visual.Children.Clear();
                WorldPresenter = (WorldPresenter)HomePresenterFactory.CreatePresenter(HomeDesign.Instance.World, _hv);
                _visual.Children.Add(WorldPresenter.Visual);
                break;
            }
        }
    }

}
