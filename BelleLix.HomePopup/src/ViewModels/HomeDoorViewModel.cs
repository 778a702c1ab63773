/*
 * Door view model: passes its arguments on to ScalableViewModel and keeps a typed HomeDoor
 * reference.
 */
using System.Windows;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
  public class HomeDoorViewModel : ScalableViewModel
  {
    private readonly HomeDoor _homeDoor;

    public HomeDoorViewModel(object dataContext, HomeDoor homeDoor, Window view) : base(dataContext, homeDoor, view)
    {
      _homeDoor = homeDoor;
    }
  }
}
