/*
 * Presents a wall container. Each time the camera position changes, it rebuilds the wall visuals
 * in the order that SceneSortingHelper.SortWalls returns.
 */
using System.Linq;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePresenter3D.Tools;

namespace BelleLix.HomePresenter3D.Presenters
{
    [HomeObject(typeof(WallContainer))]
    public class WallContainerPresenter : HomeObjectPresenter
    {
        private readonly WallContainer _wallContainer;

        public WallContainerPresenter(HomeObject homeObject) : base(homeObject)
        {
            _wallContainer = (WallContainer) homeObject;
        }


        public void UpdateViewPoint(Point3D cameraPos)
        {
            try
            {
                // Every child is cast to Wall. Any exception raised anywhere in this block is
                // caught and discarded, so UpdateViewPoint never throws.
                var walls = _wallContainer.Children.Select(ho=>(Wall) ho);
                var result = SceneSortingHelper.SortWalls(cameraPos, walls);
                // Clearing and then re-adding the walls makes the order of ChildrenContent follow
                // the sorted result.
                ChildrenContent.Children.Clear();
                foreach (var wall in result)
                {
                    var presenter = (WallPresenter) GetHomePresenter(wall);
                    ChildrenContent.Children.Add(presenter.Visual3D);
                }
            }
            catch
            {} 
        }
    }
}
