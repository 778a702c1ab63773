/*
 * Builds the search graph used to route wiring through a building. GetSearchNodes lazily creates
 * one search surface per wall face, wall corner, ceiling and room floor, each priced from this
 * worker's Price properties. It then places a node for each fixture, plus related nodes on
 * neighbouring, opposite, ceiling and floor surfaces, and returns the fixtures' own nodes as
 * search endpoints. Nodes on the two faces of a wall are joined by crossing-wall links. The prices
 * and OffSet should be set before GetSearchNodes, because surfaces and opposite nodes are created
 * during that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.Wiring.Searching;
using BelleLix.HomeModel;
using BelleLix.Utilities;
using BelleLix.MathEx.GraphAlgorithms;
using BelleLix.MathEx;

namespace BelleLix.Wiring
{
    class WiringWorker
    {
        private readonly World _world;
        public World World
        {
            get
            {
                return _world;
            }
        }
        /// <summary>
        /// The containers are read once in the constructor; if the world later swaps in new
        /// container objects, this worker does not see them.
        /// </summary>
        private readonly WallJunctionContainer _wallJunctionContainer;
        private readonly WallContainer _wallContainer;
        private readonly RoomContainer _roomContainer;

        /// <summary>
        /// Each map is filled on first lookup by the GetDefault factory that GetSearchNodes
        /// assigns, then reused, so all nodes for one wall face, corner, ceiling or room land in
        /// the same graph.
        /// </summary>
        private AdvancedDictionary<WallSurface, SearchSurface> _surfaces = new AdvancedDictionary<WallSurface, SearchSurface>();
        private AdvancedDictionary<WallSurface, CornerSearchSurface> _surfaceCorner = new AdvancedDictionary<WallSurface, CornerSearchSurface>();
        private AdvancedDictionary<Ceiling, SearchSurface> _surfacesCeiling = new AdvancedDictionary<Ceiling, SearchSurface>();
        private AdvancedDictionary<Room, SearchSurface> _surfacesFloor = new AdvancedDictionary<Room, SearchSurface>();

        /// <summary>
        /// Wall faces already processed. The set is never cleared, so a second GetSearchNodes call
        /// on the same worker skips every face handled before and returns none of those faces'
        /// fixture nodes.
        /// </summary>
        private HashSet<WallSurface> _extended = new HashSet<WallSurface>();

        public WiringWorker(World world)
        {
            _world = world;
            _wallJunctionContainer = _world.WallJunctionContainer;
            _wallContainer = _world.WallContainer;
            _roomContainer = _world.RoomContainer;
        }

        public Price PriceOnSurface
        {
            get;
            set;
        }

        public Price PriceOnCorner
        {
            get;
            set;
        }

        public Price PriceOnCeiling
        {
            get;
            set;
        }

        public Price PriceOnFloor
        {
            get;
            set;
        }

        public Price PriceCrossingWall
        {
            get;
            set;
        }

        /// <summary>
        /// Offset passed to Mapping both when placing fixture nodes on a face and when finding a
        /// node's counterpart on the other side of the wall.
        /// </summary>
        public double OffSet
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the Self nodes in the order they are found: fixtures found on wall faces first,
        /// then ceiling fixtures room by room.
        /// </summary>
        public List<WiringNode> GetSearchNodes(params WiringFixture[] wfs)
        {
            List<WiringNode> res = new List<WiringNode>(wfs.Length);

            // Factories are assigned here, so each surface takes the price current at its first
            // lookup; surfaces already cached keep their earlier price.
            _surfaces.GetDefault = SearchSurfaceCtorHelper;
            _surfacesCeiling.GetDefault = CeilingSearchSurfaceCtorHelper;
            _surfaceCorner.GetDefault = CornerSearchSurfaceCtorHelper;
            _surfacesFloor.GetDefault = FloorSearchSurfaceCtorHelper;
            // Each junction runs the same wall loop, but the _extended check makes every pass
            // after the first do nothing. With no junctions, no wall face is visited.
            foreach (WallJunction junction in _wallJunctionContainer.Children)
            {
                foreach (Wall wall in _wallContainer.Children)
                {
                    // A wall's children 0 and 2 are used as its two faces.
                    foreach (WallSurface wallSurface in
                        new HomeObject[] { 
                        wall.Children[0], 
                        wall.Children[2]
                    })
                    {
                        if (!_extended.Contains(wallSurface))
                        {
                            _extended.Add(wallSurface);

                            // The corner node at the start of the previous face is the hinge
                            // between that face and this one.
                            WiringNode right = _surfaceCorner[wallSurface.PreviousSurface].RightSearchNode;

                            // Only the opposite link is added here, because the constructor of the
                            // previous face's corner surface already put the node on it.
                            PutOppositeNodes(
                                    _surfaceCorner[wallSurface.PreviousSurface],
                                    _surfaceCorner[wallSurface.PreviousSurface.OppositeSurface],
                                    right
                                    );

                            // Adding that same node to this face's corner surface shares it, so
                            // paths can pass from one face's corner graph into the next.
                            PutNodesAndOppositeNodes(
                                    _surfaceCorner[wallSurface],
                                    _surfaceCorner[wallSurface.OppositeSurface],
                                    _surfaceCorner[wallSurface.PreviousSurface].RightSearchNode
                                    );

                            // Mapping gives one node set per fixture on this face. Right goes to
                            // the next face, Left to the previous face, Top to the ceiling, and
                            // Bottom to the corner and floor graphs.
                            foreach (NodeSetOnWallSurface nodeSet in Mapping.GetNodes(wallSurface, OffSet, wfs))
                            {
                                // The Self node is the fixture's own endpoint and is the one
                                // returned to the caller.
                                WiringNode searchNode = nodeSet[RelationShip.Self];

                                res.Add(searchNode);

                                // All nodes of the set go on this face's wall graph and, through
                                // opposite copies, on the other side of the wall.
                                PutNodesAndOppositeNodes(_surfaces[wallSurface], _surfaces[wallSurface.OppositeSurface], nodeSet.GetArray());
                                PutNodesAndOppositeNodes(_surfaces[wallSurface.NextSurface], _surfaces[wallSurface.NextSurface.OppositeSurface], new WiringNode[] { nodeSet[RelationShip.Right] });
                                PutNodesAndOppositeNodes(_surfaces[wallSurface.PreviousSurface], _surfaces[wallSurface.PreviousSurface.OppositeSurface], new WiringNode[] { nodeSet[RelationShip.Left] });
                                PutNodesAndOppositeNodes(_surfaceCorner[wallSurface], _surfaceCorner[wallSurface.OppositeSurface], new WiringNode[] { nodeSet[RelationShip.Bottom] });

                                // Top joins only the ceiling graph and gets no opposite copy;
                                // Bottom joins both the corner and the floor graphs.
                                _surfacesCeiling[wallSurface.Room.Ceiling].AddNodes(nodeSet[RelationShip.Top]);
                                _surfacesFloor[wallSurface.Room].AddNodes(nodeSet[RelationShip.Bottom]);
                            }
                        }
                    }
                }
            }

            // Places fixtures whose parent is a ceiling, room by room.
            foreach (Room room in
                _roomContainer.Children.Where(r => r is Room))
            {
                #region 天花板上的节点
                Ceiling ce = room.Ceiling;

                // Each face's absolute line is taken once per room and reused for every ceiling
                // fixture in it.
                Dictionary<WallSurface, Line> surfaceLines = new Dictionary<WallSurface, Line>();
                foreach (WallSurface surface in room.Surfaces)
                {
                    surfaceLines[surface] = surface.AbsoluteLine;
                }

                // Only fixtures that are direct children of this room's ceiling are taken.
                foreach (WiringFixture wf in wfs.Where(b => ce.Children.Contains(b)))
                {
                    Point3D wfLocation = wf.WorldLocation;
                    Point wfLocation2D = wfLocation.ToPoint();
                    WiringNode wiringNode = new WiringNode(
                                wfLocation,
                                wf,
                                NodeType.Self
                            );


                    // The fixture's node goes in first, so the edge nodes added next link to it
                    // under the ceiling's complete rule.
                    _surfacesCeiling[ce].AddNodes(
                        wiringNode
                    );

                    res.Add(wiringNode);
                    // For each face, the fixture's plan position is projected onto the face's
                    // line. A fixture at plan (2,3) over a face along y = 0 gives foot (2,0), so
                    // the nodes are (2,0,ceiling Z) and (2,0,0).
                    foreach (WallSurface surface in room.Surfaces)
                    {
                        Point footofPerp = surfaceLines[surface].GetFootofPerpendicular(wfLocation2D);

                        WiringNode ceilingEdgeNode = new WiringNode(
                                        footofPerp.ToPoint3D(ce.WorldLocation.Z),
                                        wf,
                                        NodeType.Virtual
                                    );

                        _surfacesCeiling[ce].AddNodes(
                            ceilingEdgeNode
                        );
                        // On the wall too, so the wall's vertical rule joins it to the node at
                        // height 0 below: the ceiling is then reachable from the corners.
                        _surfaces[surface].AddNodes(ceilingEdgeNode);


                        // The side node goes on the wall graph, where it stacks under the
                        // ceiling-edge node, and on its opposite copy. It also goes on the corner
                        // graph, which links every node to every other.
                        WiringNode sideNode = new WiringNode(
                            footofPerp.ToPoint3D(0),
                            wf,
                            NodeType.Virtual
                        );

                        PutNodesAndOppositeNodes(
                                _surfaces[surface],
                                _surfaces[surface.OppositeSurface],
                                sideNode);

                        PutNodesAndOppositeNodes(
                           _surfaceCorner[surface],
                           _surfaceCorner[surface.OppositeSurface],
                           sideNode
                       );
                    }
                }
                #endregion
            }

            return res;
        }

        /// <summary>
        /// Factories for the lazy maps; each builds one surface kind with the matching price as it
        /// stands at first lookup.
        /// </summary>
        private SearchSurface SearchSurfaceCtorHelper(WallSurface surface)
        {
            return SearchSurface.CreateAWallSurface(surface, PriceOnSurface);
        }

        private CornerSearchSurface CornerSearchSurfaceCtorHelper(WallSurface surface)
        {
            return SearchSurface.CreateACornerSurface(surface, PriceOnCorner);
        }

        private CeilingSearchSurface CeilingSearchSurfaceCtorHelper(Ceiling ceiling)
        {
            return SearchSurface.CreateACeilingSurface(ceiling, PriceOnCeiling);
        }

        /// <summary>
        /// The room is not passed on, so the floor surface's Object is null.
        /// </summary>
        private SearchSurface FloorSearchSurfaceCtorHelper(Room room)
        {
            return SearchSurface.CreateAFloorSurface(null, PriceOnFloor);
        }

        /// <summary>
        /// Adds the nodes to a surface, then gives each one a linked copy on the opposite surface.
        /// </summary>
        private void PutNodesAndOppositeNodes(SearchSurface searchSurface, SearchSurface oppSearchSurface, params WiringNode[] nodes)
        {
            searchSurface.AddNodes(nodes);
            PutOppositeNodes(searchSurface, oppSearchSurface, nodes);
        }

        private void PutOppositeNodes(SearchSurface searchSurface, SearchSurface oppSearchSurface, params WiringNode[] nodes)
        {
            foreach (WiringNode node in nodes)
            {
                // Mapping supplies the node's counterpart for this surface and offset. The pair is
                // joined both ways at PriceCrossingWall's fixed price, and its per-unit price
                // plays no part.
                WiringNode opp = Mapping.GetOppositeNode(searchSurface, node, OffSet);
                WiringCost weight = new WiringCost(PriceCrossingWall.InitPrice, ConnectionMode.CrossingWall);
                opp.AddNeighbour(node, weight);
                node.AddNeighbour(opp, weight);
                // The copy is then added to the opposite surface, which links it by that surface's
                // own rule.
                oppSearchSurface.AddNodes(opp);
            }
        }
    }
}
