/*
 * Placement rules for outlets, run through the RulesChecker base, which calls each public method
 * marked CheckMethod and fails on the first one that returns false. An outlet passes IsInterior
 * unless its wall surface is exterior. It passes NotTooCloseWithOthers when it is at least 0.3
 * from every other outlet under the same parent. ResultCallback is a hit-test callback that
 * records the distance of the first mesh hit and then stops the test.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

using BelleLix.HomeModel;
using BelleLix.MathEx;
using BelleLix.Wiring.Searching;

namespace BelleLix.Wiring.RulesChecking
{
    /// <summary>
    /// Outlet
    /// </summary>
    class OutletChecker : RulesChecker<Outlet>
    {
        /// <summary>
        /// Stays at -1 until ResultCallback records a mesh hit.
        /// </summary>
        private double distanceOfNearestObj = -1;

        /// <summary>
        /// Check if a outlet is inside of a room.
        /// </summary>
        /// <param name="outlet"></param>
        /// <returns>True if is inside of a room. Otherwise False.</returns>
        [CheckMethod]
        public bool IsInterior(Outlet outlet)
        {
            WallSurface ws = outlet.Parent as WallSurface;
            // An outlet whose parent is not a wall surface, or that has no parent, passes.
            if (ws == null)
            {
                return true;
            }

            return ws.IsInterior;
        }

        [CheckMethod]
        public bool NotTooCloseWithOthers(Outlet outlet)
        {
            // Distances are measured between local locations of siblings under the same parent,
            // and a distance of exactly 0.3 passes. Example: outlets at x=1.0 and x=1.25 are 0.25
            // apart and fail.
            double DISTANCE = 0.3;
            HomeObject parent = outlet.Parent;
            foreach (HomeObject h in parent.Children.Where(c => c is Outlet && (!(c == outlet))))
            {
                double dist = (outlet.LocalLocation - h.LocalLocation).Length;
                if (dist < DISTANCE)
                {
                    return false;
                }
            }
            return true;
        }

        [CheckMethod]
        public bool NotBeenCovered(Outlet outlet)
        {
            return true;
        }

        public HitTestResultBehavior ResultCallback(HitTestResult result)
        {
            RayHitTestResult rayHitTestResult = result as RayHitTestResult;
            if (rayHitTestResult != null)
            {
                RayMeshGeometry3DHitTestResult rayMesh3DHitTestResult = rayHitTestResult as RayMeshGeometry3DHitTestResult;
                if (rayMesh3DHitTestResult != null)
                {
                    // Only mesh hits are recorded. Stop ends the test at the first one, and any
                    // other result lets it continue.
                    distanceOfNearestObj = rayMesh3DHitTestResult.DistanceToRayOrigin;
                    return HitTestResultBehavior.Stop;
                }
            }

            return HitTestResultBehavior.Continue;
        }
    }
}
