using BelleLix.HomeModel;
using BelleLix.HomePresenter3D.Tools;

namespace BelleLix.HomePresenter3D.Presenters
{
    /// <summary>
    /// Root of the 3D presenter tree; HomeViewport creates it for HomeDesign.Instance.World.
    /// </summary>
    [HomeObject(typeof(World))]
    public class WorldPresenter : HomeObjectPresenter
    {
        public WorldPresenter(HomeObject homeObject)
            : base(homeObject)
        {
        }
    }
}
