/*
 * Presents a WallSurface using the base presenter's child handling, with one exception. An Add
 * whose first new item is a HomeMaterial returns early and never reaches the base handler.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.HomeModel;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter2D.Presenters
{
        [HomeObject(typeof (WallSurface))]
        public class WallSurfacePresenter : HomeObjectPresenter
        {
            private readonly WallSurface _surface;

            public WallSurfacePresenter(HomeObject homeObject, HomeViewport hv) : base(homeObject, hv)
            {
                _surface = (WallSurface)homeObject;
            }

            public override void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // Only the first new item is checked: a batch that starts with a material
                        // is skipped as a whole, while a batch that starts with another type goes
                        // to the base even if it contains materials. An item that is not a
                        // HomeObject throws on the cast.
                        var child = (HomeObject)e.NewItems[0];
                        if(child is HomeMaterial)
                            return;
                        break;

                }
                base.Children_CollectionChanged(sender, e);
            }

            
        }
}
