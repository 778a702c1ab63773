using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx.GraphAlgorithms;

namespace BelleLix.Wiring.Searching
{
    /// <summary>
    /// A helper class that can search the graph comprised by <see cref="WiringNode"/>s.
    /// </summary>
    public class SearchHelper
    {
        /// <summary>
        /// Price on the Ceiling surface.
        /// </summary>
        public Price PriceOnCeiling { get; set; }
        /// <summary>
        /// Price on normal WallSurface
        /// </summary>
        public Price PriceOnSurface { get; set; }
        /// <summary>
        /// Price on the side of the WallSurface. MUST be higher than the above two.
        /// </summary>
        public Price PriceOnCorner { get; set; }
        /// <summary>
        /// Price on the Floor. MUST be higher than the ceiling.
        /// </summary>
        public Price PriceOnFloor { get; set; }
        /// <summary>
        /// Price on crossing the other room.
        /// </summary>
        public Price PriceCrossingWall { get; set; }
        /// <summary>
        /// Offset distance between the Electic and the wall surface.
        /// (Along the negative z axes of the WallSurface)
        /// </summary>
        public double Offset { get; set; }

        /// <summary>
        /// Defaults to outlet wiring prices and offset.
        /// </summary>
        public SearchHelper()
            : this(ElectricType.Outlet)
        { }
        public SearchHelper(ElectricType type)
        {
            PriceOfElectricType priceList = PriceOfElectricType.GetPrices(type);

            Offset = ElectricTypeHelper.GetOffSet(type);
            PriceOnCeiling = priceList.PriceOnCeiling;
            PriceOnSurface = priceList.PriceOnSurface;
            PriceOnCorner = priceList.PriceOnCorner;
            PriceOnFloor = priceList.PriceOnFloor;
            PriceCrossingWall = priceList.PriceCrossingWall;
        }

        /// <summary>
        /// Search using Dijkstra's algorithm.
        /// </summary>
        /// <param name="startWF"></param>
        /// <param name="endWF"></param>
        /// <returns></returns>
        public Path<Edge> ShortestPathSearch(WiringFixture startWF, WiringFixture endWF)
        {
            World world = startWF.World;
            return ShortestPathSearch(world, startWF, endWF);
        }

        /// <summary>
        /// Search using Dijkstra's algorithm.
        /// </summary>
        /// <param name="world"></param>
        /// <param name="startWF"></param>
        /// <param name="endWF"></param>
        /// <returns></returns>
        public Path<Edge> ShortestPathSearch(World world, WiringFixture startWF, WiringFixture endWF)
        {
            WiringWorker worker = new WiringWorker(world)
            {
                PriceOnSurface  = PriceOnSurface,
                PriceOnCorner   = PriceOnCorner,
                PriceOnFloor    = PriceOnFloor,
                PriceOnCeiling  = PriceOnCeiling,
                PriceCrossingWall = PriceCrossingWall,
                OffSet = Offset
            };
            // The node list must begin with the start and end fixtures' nodes, in that order,
            // because indices 0 and 1 are used as the endpoints.
            List<WiringNode> wrNodes = worker.GetSearchNodes(new WiringFixture[2] { startWF, endWF });

            return Graph.DijkstraSearch(wrNodes[0], wrNodes[1]);
        }

        /// <summary>
        /// Searching using Prim's algorithom.
        /// </summary>
        /// <param name="existFixtures"> Fixtures already have relationship,
        /// these fixtures will be used as the fixtures provide electricity. </param>
        /// <param name="fixtures"></param>
        /// <returns></returns>
        public List<Path<Edge>> MSTSearch(IEnumerable<WiringFixture> existFixtures, params WiringFixture[] fixtures)
        {
            // Fewer than two fixtures cannot form any edge, so the result is an empty list and the
            // World is never read.
            if (fixtures.Length < 2)
            {
                return new List<Path<Edge>>();
            }
            World world = fixtures[0].World;
            return MSTSearch(world, existFixtures, fixtures);
        }

        /// <summary>
        /// Searching using Prim's algorithom.
        /// </summary>
        /// <param name="world"></param>
        /// <param name="existFixtures"> Fixtures already have relationship,
        /// these fixtures will be used as the fixtures provide electricity. </param>
        /// <param name="fixtures"></param>
        /// <returns></returns>
        public List<Path<Edge>> MSTSearch(World world, IEnumerable<WiringFixture> existFixtures, params WiringFixture[] fixtures)
        {

            WiringWorker worker = new WiringWorker(world)
            {
                PriceOnSurface = PriceOnSurface,
                PriceOnCorner = PriceOnCorner,
                PriceOnFloor = PriceOnFloor,
                PriceOnCeiling = PriceOnCeiling,
                PriceCrossingWall = PriceCrossingWall,
                OffSet = Offset
            };
            List<WiringNode> allNodes = worker.GetSearchNodes(fixtures);
            List<WiringNode> relNodes = new List<WiringNode>();
            foreach (WiringNode wn in allNodes)
            {
                // Only each fixture's centre node can be a seed. Nodes of fixtures that are
                // already connected become the roots the tree grows from.
                if (wn.Type == NodeType.Self && existFixtures.Contains(wn.Tag as WiringFixture))
                {
                    relNodes.Add(wn);
                }
            }

            return Graph.PrimSearch(allNodes.Select(n => n as INode), relNodes.Select(n => n as INode));
        }
    }
}
