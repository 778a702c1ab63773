/*
 * Binds Outlet objects to a 2D presenter through the HomeObject attribute; all drawing and
 * updating is inherited from HomeProductPresenter, and the constructor only passes the object and
 * viewport on.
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
    ///   Outlet presenter
    /// </summary>
    [HomeObject(typeof(Outlet))]
    public class OutletPresenter : HomeProductPresenter
    {
        public OutletPresenter(HomeObject homeObject, HomeViewport hv)
            : base(homeObject, hv)
        {
        }
    }
}
