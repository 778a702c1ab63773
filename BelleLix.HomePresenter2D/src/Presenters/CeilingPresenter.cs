/*
 * Presents Ceiling model objects, marked by the HomeObject attribute, with only the behavior
 * inherited from HomeObjectPresenter.
 */
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Tools;
using System.Windows;
using System.Windows.Controls;

namespace BelleLix.HomePresenter2D.Presenters
{
    [HomeObject(typeof(Ceiling))]
    public class CeilingPresenter : HomeObjectPresenter
    {
        /// <summary>
        /// Passes the model object and viewport to the base constructor unchanged.
        /// </summary>
        public CeilingPresenter(HomeObject homeObject, HomeViewport hv) : base(homeObject, hv)
        {
        }

    }
}
