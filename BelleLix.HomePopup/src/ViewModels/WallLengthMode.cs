using System.Windows.Controls;

namespace BelleLix.HomePopup.ViewModels
{
  /// <summary>
  /// Whether a wall's length can be edited freely (its start is locked and its end follows the
  /// mouse) or is fixed (only its direction follows the mouse).
  /// </summary>
  public enum WallLengthMode
  {
    StartLocked,
    Fixed
  }
}
