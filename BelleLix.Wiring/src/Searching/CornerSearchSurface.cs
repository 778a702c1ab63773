/*
 * Search surface for a wall corner. On construction it adds one virtual node 0.02 past the surface
 * start and 0.02 out in the other two local axes, converted to world coordinates.
 */
using BelleLix.HomeModel;
using System.Windows.Media.Media3D;

namespace BelleLix.Wiring.Searching
{
    public class CornerSearchSurface : SearchSurface
    {
        public CornerSearchSurface(WallSurface surface, Price price, ConnectionMode mode)
            : base(surface, price, mode)
        {
            Point3D point = new Point3D(surface.SurfaceStart + 0.02, 0.02, 0.02);
            RightSearchNode = new WiringNode(
                surface.TransformToWorld(point),
                null,
                NodeType.Virtual
            );

            // The node list is still empty here, so this node just joins it; nodes added later get
            // linked to it.
            this.AddNodes(this.RightSearchNode);
        }

        public WiringNode RightSearchNode { get; set; }
    }
}
