using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx.GraphAlgorithms;

namespace BelleLix.Wiring.Searching
{
    /// <summary>
    /// Static class for generating wiring nodes form a WiringFixture and a WallSurface.
    /// </summary>
    public static class Mapping
    {
        /// <summary>
        /// Inset in metres from the floor and the ceiling, so the bottom and top bound nodes sit
        /// just inside the wall face rather than on its edges.
        /// </summary>
        private static double _sOffset = 0.03;

        /// <summary>
        /// Get a list of WiringNodes.
        /// </summary>
        /// <param name="surface">The surface where node (wiringfixture) is located.</param>
        /// <param name="zOffset">The z offset of result nodes.</param>
        /// <param name="wiringFixtures">
        /// The wiringfixtures, this function will return the boundary nodes of these wiringfixtures.
        /// </param>
        /// <returns>
        /// The result may contains the boundary nodes of these wirintfixtures, ceiling nodes of the wallSurface, but not the floor nodes of the WallSurface.
        /// </returns>
        internal static List<NodeSetOnWallSurface> GetNodes(this WallSurface surface, double zOffset, IEnumerable<WiringFixture> wiringFixtures)
        {
            List<NodeSetOnWallSurface> nodeSets = new List<NodeSetOnWallSurface>();
            
            foreach (WiringFixture wf in surface.Children.Intersect(wiringFixtures))
            {
                NodeSetOnWallSurface nodesOfWf = wf.GetNodes(zOffset);
                if (nodesOfWf != null)
                {
                    nodeSets.Add(nodesOfWf);
                }
            }
            return nodeSets;
        }

        /// <summary>
        /// Builds the five nodes for one fixture: the fixture itself plus one node at each edge of
        /// its wall surface, level with it across and straight above and below. Returns null for a
        /// fixture with no parent or one on a ceiling, so callers have to skip null.
        /// </summary>
        internal static NodeSetOnWallSurface GetNodes(this WiringFixture wiringFixture, double zOffset)
        {
            // Ceiling fixtures get no wall bound nodes, since the left, right, top and bottom
            // edges here are measured on a wall surface.
            if (wiringFixture.Parent == null || wiringFixture.Parent is Ceiling)
            {
                return null;
            }
            NodeSetOnWallSurface nodeSet = new NodeSetOnWallSurface();
            
            // The location of the center of the mapped wiringFixture
            Point3D wfLocalLocation = wiringFixture.LocalLocation;

            WallSurface surf = wiringFixture.Surface;

            //  Create center node, at the wire's depth zOffset like the top and bottom nodes, so the
            //  wall surface (which links only nodes straight above each other) joins them.
            nodeSet[RelationShip.Self] = new WiringNode(surf.TransformToWorld(new Point3D(wfLocalLocation.X, wfLocalLocation.Y, wfLocalLocation.Z + zOffset)), wiringFixture, NodeType.Self);

            // Create bound nodes
            //  Left bound node;
            Point3D leftBound = new Point3D(surf.SurfaceStart, wfLocalLocation.Y, 0.01);
            // The node at the surface start is stored under Right and the one at the far end under
            // Left. Any code that reads these keys depends on this swapped mapping.
            nodeSet[RelationShip.Right] = new WiringNode(surf.TransformToWorld(leftBound), wiringFixture, NodeType.Virtual);
            //  Right bound node:
            Point3D rightBound = new Point3D(surf.Size.Width + surf.SurfaceEnd, wfLocalLocation.Y, 0.01);
            nodeSet[RelationShip.Left] = new WiringNode(surf.TransformToWorld(rightBound), wiringFixture, NodeType.Virtual);
            //  Bottom bound node:
            Point3D bottomBound = new Point3D(wfLocalLocation.X, 0.0 + _sOffset, wfLocalLocation.Z + zOffset);
            nodeSet[RelationShip.Bottom] = new WiringNode(surf.TransformToWorld(bottomBound), wiringFixture, NodeType.Virtual);
            //  Top bound node:
            Point3D topBound = new Point3D(wfLocalLocation.X, surf.Wall.WallHeight - _sOffset, wfLocalLocation.Z + zOffset);
            nodeSet[RelationShip.Top] = new WiringNode(surf.TransformToWorld(topBound), wiringFixture, NodeType.Virtual);

            return nodeSet;
        }


        #region Search Support for search owing objects.
        
        /// <summary>
        /// Return the boundary point or the opposite point of node or a node which linked to the first by a thin wall. 
        /// </summary>
        /// <param name="searchSurface">A <see cref="SearchSurface"/> object which has been assigned a
        /// wallsurface when running the search.</param>
        /// <param name="node">The node to be opposed.</param>
        /// <param name="zOffset">The z offset of the result node on the opposite surface.</param>
        /// <returns></returns>
        public static WiringNode GetOppositeNode(this SearchSurface searchSurface, WiringNode node, double zOffset)
        {
            WallSurface surface = searchSurface.Object as WallSurface;
            if (surface == null)
            {
                throw new ArgumentException("The searchSurface is not assigned with a Surface.");
            }
            // Takes one unit step along the surface's local -Z in world space and scales it by the
            // wall thickness, which moves the node through the wall. For example, a 0.2 thickness
            // moves it 0.2 units to the far face.
            Point3D pLocationInWorld = node.Location + (surface.TransformToWorld(new Point3D(0, 0, -1)) - surface.WorldLocation) * surface.Wall.Thickness;
            Point3D pLocationInOS = surface.OppositeSurface.TransformToLocal(pLocationInWorld);
            // The Z is reset in the opposite surface's local frame so the node ends up at the
            // requested depth on that side.
            pLocationInOS.Z = zOffset;
            pLocationInWorld = surface.OppositeSurface.TransformToWorld(pLocationInOS);
            return new WiringNode(pLocationInWorld, node.Tag, NodeType.Opposite);
        }

        #endregion
    }
}
