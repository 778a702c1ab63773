using System.Windows.Controls;

namespace BelleLix.HomePopup.ViewModels
{
  /// <summary>
  /// Whether a wall's length can be edited freely or is fixed.
  /// </summary>
  public enum WallLengthMode
  {
    Free,
    Fixed
  }
}
