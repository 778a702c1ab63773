/*
 * Binds HighVoltage.FjSwitch objects to a 2D presenter through the HomeObject attribute; drawing
 * and updating are all inherited from HomeProductPresenter, and the constructor only forwards the
 * object and viewport.
 */
using System.Windows;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D;
using BelleLix.HomePresenter2D.Presenters;
using BelleLix.HomePresenter2D.Tools;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace BelleLix.Wiring.Presenter2D
{
    /// <summary>
    ///   High-voltage switch presenter
    /// </summary>
    [HomeObject(typeof (HighVoltage.FjSwitch))]
    public class SwitchPresenter : HomeProductPresenter
    {
        public SwitchPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
        }
    }
}
