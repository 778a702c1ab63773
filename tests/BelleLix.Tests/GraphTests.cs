/*
 * Builds the same small graph before each test, because xUnit creates a new instance of the class
 * for every fact, and Link adds each edge in both directions. The facts check the routes and costs
 * from Graph.DijkstraSearch and Graph.PrimSearch. They also check that an unreachable node gives
 * an empty path of infinite cost, that a node read back through BinaryFormatter has no neighbours
 * but accepts new ones, and that two infinite costs compare equal.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using BelleLix.MathEx.GraphAlgorithms;
using Xunit;

namespace BelleLix.Tests
{
    /// <summary>
    /// The route search the wiring runs: Dijkstra for one wire, Prim for a tree of wires.
    /// </summary>
    public class GraphTests
    {
        private static void Link(Node a, Node b, double weight)
        {
            a.AddNeighbour(b, new Cost(weight));
            b.AddNeighbour(a, new Cost(weight));
        }

        // a -1- b -1- c -1- d, with a costly shortcut a -5- c, and e on its own.
        private readonly Node a = new Node(), b = new Node(), c = new Node(), d = new Node(), e = new Node();

        public GraphTests()
        {
            Link(a, b, 1);
            Link(b, c, 1);
            Link(a, c, 5);
            Link(c, d, 1);
        }

        [Fact]
        public void WiresFollowTheCheapestRoutes()
        {
            Path<Edge> path = Graph.DijkstraSearch(a, d);
            // The route a-b-c-d costs 1+1+1 = 3, which is cheaper than the shortcut a-c at 5
            // followed by c-d at 1, a total of 6. The last argument compares to 6 decimal places.
            Assert.Equal(3, path.Cost, 6);
            Assert.Equal(new INode[] { a, b, c }, path.Select(edge => edge.StartNode));
            Assert.Equal(new INode[] { b, c, d }, path.Select(edge => edge.EndNode));

            // A new node joins the nodes already wired by its cheapest route.
            var tree = Graph.PrimSearch(new INode[] { a, c, d }, new INode[] { c, d });
            // With c and d already wired, a joins by a-b-c at a cost of 2 rather than by a-c at 5,
            // so the tree holds a single path.
            Assert.Equal(2, Assert.Single(tree).Cost, 6);
        }

        [Fact]
        public void AFixtureThatCannotBeReachedGetsNoWire()
        {
            Path<Edge> path = Graph.DijkstraSearch(a, e);
            Assert.Empty(path);
            Assert.True(double.IsPositiveInfinity(path.Cost));

            var tree = Graph.PrimSearch(new INode[] { a, e, d });
            // e cannot be reached, so only a and d are joined, by a-b-c-d at a cost of 3.
            Assert.Equal(3, Assert.Single(tree).Cost, 6);
        }

        [Fact]
        public void ANodeReadBackTakesNewNeighbours()
        {
            var stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, a);
            stream.Position = 0;
            var node = (Node)new BinaryFormatter().Deserialize(stream);

            Assert.Empty(node.Neighbours);
            node.AddNeighbour(b, new Cost(2));
            Assert.Equal(2, node.CostTo(b).Weight);
        }

        [Fact]
        public void NoPathCostsCompareEqual()
        {
            var none = new Cost(double.PositiveInfinity);
            var other = new Cost(double.PositiveInfinity);
            Assert.Equal(0, Comparer<Cost>.Default.Compare(none, other));
            Assert.True(none == other);
        }
    }
}
