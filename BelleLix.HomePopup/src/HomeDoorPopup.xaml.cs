/*
 * Builds a door's editing window: casts the home object to HomeDoor, sets a new HomeDoorViewModel
 * as DataContext, then records the door as the tracker's current home object.
 */
using System.Windows;
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
  [HomeObject(typeof(HomeDoor))]
  public partial class HomeDoorPopup
  {
    private readonly HomeDoor _homeDoor;

    public HomeDoorPopup(object dataContext, HomeObject homeObject)
    {
      InitializeComponent();
      _homeDoor = (HomeDoor) homeObject;

      var vm = new HomeDoorViewModel(dataContext, _homeDoor, this);
      DataContext = vm;

      // Register the current home object
      var tracker = dataContext as IHomeObjectTracker;
      tracker.CurrentHomeObject = _homeDoor;
    }
  }
}
