/*
 * Builds an ellipse's editing window: the home object is cast to HomeEllipse, wrapped in a
 * HomeEllipseViewModel that becomes DataContext, and then stored as the tracker's current home
 * object.
 */
using System.Windows;
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
  [HomeObject(typeof(HomeEllipse))]
  public partial class HomeEllipsePopup
  {
    private readonly HomeEllipse _homeEllipse;

    public HomeEllipsePopup(object dataContext, HomeObject homeObject)
    {
      InitializeComponent();
      // The cast throws InvalidCastException for any other home object type.
      _homeEllipse = (HomeEllipse) homeObject;

      var vm = new HomeEllipseViewModel(dataContext, _homeEllipse, this);
      DataContext = vm;

      // Register the current home object
      var tracker = dataContext as IHomeObjectTracker;
      tracker.CurrentHomeObject = _homeEllipse;
    }
  }
}
