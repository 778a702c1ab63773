/*
 * Builds the cost graph for one surface of the home. Price gives a fixed cost and a per-length
 * cost, and a SearchSurface holds the nodes of one wall, corner, ceiling or floor, linking them as
 * they are added. The factory methods pair each kind with its mode and rule: floor, ceiling and
 * corner surfaces link every pair of nodes, while walls link only nodes at the same plan point.
 * Links go both ways and carry a WiringCost made from the computed weight and the surface's mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelleLix.HomeModel;
using BelleLix.MathEx;
using System.Windows.Media.Media3D;
using System.Windows;

namespace BelleLix.Wiring.Searching
{
    /// <summary>
    /// Cost model for a surface: a fixed cost per link plus a cost per unit of length.
    /// </summary>
    public struct Price
    {
        public double InitPrice { get; set; }
        public double PricePerUnit { get; set; }

        public static Price Create(double initPrice, double pricePerUnit)
        {
            return new Price()
            {
                InitPrice = initPrice,
                PricePerUnit = pricePerUnit
            };
        }

        /// <summary>
        /// Both parts are infinite, so a surface with this price links no nodes. That holds even
        /// for coincident nodes, where infinity times 0 is NaN, which also fails the below-infinity
        /// test.
        /// </summary>
        public static Price PositiveInfinity
        {
            get
            {
                return Price.Create(double.PositiveInfinity, double.PositiveInfinity);
            }
        }
    }

    public class SearchSurface
    {
        public List<WiringNode> Nodes { get; set; }
        public ConnectionMode Mode
        {
            get; private set;
        }
        protected ConnectingRules Rules
        {
            get;
            set;
        }
        public Price Price { get; private set; }
        public HomeObject Object
        {
            get;
            set;
        }

        protected SearchSurface()
        {
            this.Nodes = new List<WiringNode>();
        }

        protected SearchSurface(HomeObject obj, Price price, ConnectionMode mode)
            : this()
        {
            this.Object = obj;
            this.Mode = mode;
            this.Price = price;
        }

        /// <summary>
        /// Object is the given wall surface, which may be null; the node linking does not read it.
        /// </summary>
        public static SearchSurface CreateAFloorSurface(WallSurface surface, Price price)
        {
            return new SearchSurface(surface, price, ConnectionMode.OnFloor)
            {
                Rules = ConnectingRules.CompleteConnected
            };
        }

        public static CeilingSearchSurface CreateACeilingSurface(Ceiling ceiling, Price price)
        {
            // A ceiling not held by a room, or one whose room has negative area, gets an infinite
            // price, which leaves its nodes unlinked.
            Room room = ceiling.Parent as Room;
            if (room == null || room.Area < 0)
            {
                price = Price.PositiveInfinity;
            }
            return new CeilingSearchSurface(ceiling, price, ConnectionMode.OnCeiling)
            {
                Rules = ConnectingRules.CompleteConnected
            };
        }

        public static CornerSearchSurface CreateACornerSurface(WallSurface surface, Price price)
        {
            return new CornerSearchSurface(surface, price, ConnectionMode.OnCorner)
            {
                Rules = ConnectingRules.CompleteConnected
            };
        }

        /// <summary>
        /// Wall surfaces use ConnectInZAxes, which links only nodes stacked on the same plan point.
        /// </summary>
        public static SearchSurface CreateAWallSurface(WallSurface surface, Price price)
        {
            return new SearchSurface(surface, price, ConnectionMode.OnSurface)
            {
                Rules = ConnectingRules.ConnectInZAxes
            };
        }

        public void AddNodes(params WiringNode[] nodes)
        {
            foreach (WiringNode node in nodes)
            {
                AddSingleNode(node);
            }
        }

        /// <summary>
        /// Computes a weight from the rule for each existing node and links the pair when that
        /// weight is finite, then stores the new node.
        /// </summary>
        protected virtual void AddSingleNode(WiringNode node)
        {
            Double weight = Double.PositiveInfinity;
            foreach (WiringNode n in Nodes)
            {
                switch (Rules)
                {
                    case ConnectingRules.CompleteConnected:
                        weight = WeightBetween(node, n);
                        break;

                    case ConnectingRules.ConnectInZAxes:
                        // Only the 2D projections are compared. Nodes at (1,2,0) and (1,2,2.6) are
                        // 0 apart in plan, so they link at a weight based on their full 3D
                        // distance of 2.6.
                        double distance = (node.Location.ToPoint() - n.Location.ToPoint()).Length;
                        if (distance < 0.01)
                        {
                            weight = WeightBetween(node, n);
                        }
                        else
                        {
                            weight = double.PositiveInfinity;
                        }
                        break;
                }
                // The same cost object is used for both directions of the link.
                if (weight < double.PositiveInfinity)
                {
                    var wW = new WiringCost(weight, Mode);
                    node.AddNeighbour(n, wW);
                    n.AddNeighbour(node, wW);
                }
            }
            // Re-adding a node repeats the linking pass but does not put it in Nodes twice.
            if (!Nodes.Contains(node))
            {
                Nodes.Add(node);
            }
        }

        /// <summary>
        /// 计算两点之间的权重
        /// </summary>
        protected double WeightBetween(WiringNode node1, WiringNode node2)
        {
            // Weight is the fixed cost plus the per-unit cost times the 3D distance. For example,
            // InitPrice 2 and PricePerUnit 10 with nodes 0.5 apart give 10 * 0.5 + 2 = 7.
            return Price.PricePerUnit * (node1.Location - node2.Location).Length + this.Price.InitPrice;
        }
    }
}
