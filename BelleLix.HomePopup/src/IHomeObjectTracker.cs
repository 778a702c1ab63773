using BelleLix.HomeModel;

namespace BelleLix.HomePopup
{
  /// <summary>
  ///   Interface implemented by a popup view model in order to get
  ///   the current home object being populated. It is defines for
  ///   the validation process.
  /// </summary>
  public interface IHomeObjectTracker
  {
    /// <summary>
    /// The object the open popup is editing, set in the popup's constructor.
    /// </summary>
    HomeObject CurrentHomeObject { get; set; }
  }
}
