using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;

namespace BelleLix.HomePresenter3D.Tools
{
    public static class SceneSortingHelper
    {
        /// <summary>
        /// Walls by the distance of their midpoint from the camera, farthest first, so that they
        /// are drawn back to front.
        /// </summary>
        public static IEnumerable<Wall> SortWalls(Point3D cameraPos, IEnumerable<Wall> walls)
        {
            return walls.OrderByDescending(w => (w.TransformToWorld(new Point3D(w.Length / 2, 0, 0)) - cameraPos).LengthSquared).ToList();
        }
    }
}
