/*
 * Finds a cheapest path between two nodes with a Dijkstra search over each node's Neighbours and
 * CostTo weights, and builds a Prim-style spanning set from such paths. PrimSearch first runs
 * DijkstraSearch for pairs of the given nodes and stores the resulting paths in an EdgeSet. It
 * then grows a tree by repeatedly taking the cheapest stored path from a node in the tree to one
 * outside it. Each Path<Edge> carries its summed weight in Cost, or positive infinity when no path
 * was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelleLix.Utilities;

namespace BelleLix.MathEx.GraphAlgorithms
{
    public static class Graph
    {
        /// <summary>
        /// Example: edges S–A 1, A–T 2, S–T 5. Round one settles A at 1; round two sees S→T 5 and
        /// A→T 3, settles T with predecessor A, and returns edges S→A, A→T with Cost 3.
        /// </summary>
        public static Path<Edge> DijkstraSearch(INode startNode, INode targetNode)
        {
            var result = new Path<Edge>();
            result.Cost = double.PositiveInfinity;
            var distances = new EdgeSet<INode, double>(double.PositiveInfinity);
            var previousNodes = new AdvancedDictionary<INode, INode>();

            // Nodes in extended are settled; each round rescans every edge leaving the set instead
            // of keeping a priority queue.
            var extended = new HashSet<INode>();
            extended.Add(startNode);
            // Tentative distances are keyed (startNode, node); pairs never set read back as
            // positive infinity.
            distances[startNode, startNode] = 0;
            INode newNode = null;
            var minValue = double.PositiveInfinity;
            do{
                minValue = double.PositiveInfinity;
                foreach (var from in extended)
                {
                    foreach (var to in from.Neighbours.Where(n => ! extended.Contains(n)))
                    {
                        //Find the minimum tag value of the node outside the set from the node inside the set.
                        if ((distances[startNode, from] + from.CostTo(to).Weight) < minValue)
                        {
                            minValue = distances[startNode, from] + from.CostTo(to).Weight;
                            // A distance and predecessor are written for each improving candidate;
                            // the last write in a round belongs to the node then settled, so
                            // earlier writes for other nodes are overwritten when those nodes are
                            // settled or never read.
                            distances[startNode, to] = minValue;
                            newNode = to;
                            previousNodes[newNode] = from;
                        }
                    }
                }
                // If the scan found nothing, newNode still holds the previous round's node (or
                // null in the first round) and minValue stays infinite, which ends the loop.
                extended.Add(newNode);

                if (newNode == targetNode)
                {
                    // The walk runs from the target back to startNode, and AddFirst puts each edge
                    // in front, so the path reads from startNode to targetNode.
                    var previousNode = newNode;
                    newNode = previousNodes[newNode];
                    // startNode never gets a predecessor, since it is in extended before any scan;
                    // the loop expects that lookup to give null.
                    while (newNode != null)
                    {
                        result.AddFirst(new Edge(newNode, previousNode, newNode.CostTo(previousNode)));
            			previousNode = newNode; 
            			newNode = previousNodes[newNode];
                    }
                    result.Cost = minValue;
                    return result;
                }
            }while(minValue < double.MaxValue);

            return result;
        }

        public static List<Path<Edge>> PrimSearch(IEnumerable<INode> nodes)
        {
            return PrimSearch(nodes, new List<INode>());
        }

        public static List<Path<Edge>> PrimSearch(IEnumerable<INode> nodes, IEnumerable<INode> nodesPresent)
        {
            // nodes is enumerated several times here, so it must yield the same items each time.
            if (nodes.Count() < 2) return new List<Path<Edge>>();
            var defaultPath = new Path<Edge>();
            defaultPath.Cost = double.PositiveInfinity;
            var numNodes = nodes.Count();
            var mst = new List<Path<Edge>>(numNodes);
            var graph = new EdgeSet<INode, Path<Edge>>(defaultPath);
            var extended = new HashSet<INode>();
            // extended grows during this loop, so each unordered pair is searched once, with the
            // earlier node as start; unset pairs read back as defaultPath, whose Cost is infinite.
            foreach (var node in nodes)
            {
                extended.Add(node);
                foreach (var neighbor in nodes.Where(n => !extended.Contains(n)))
                {
                    graph[node, neighbor] = DijkstraSearch(node, neighbor);
                }
            }
            
            extended.Clear();
            // Nodes in nodesPresent seed the tree; without them it starts from the first node.
            if (nodesPresent != null && nodesPresent.Count() > 0)
            {
                foreach (var node in nodesPresent)
                {
                    extended.Add(node);
                }
            }
            else
            {
                extended.Add(nodes.First());
            }

            var count = 0;
			// Each round adds the outside node reached by the cheapest stored path, together with
			// that path; count caps the rounds at the number of nodes.
			do
            {
                var minPath = double.PositiveInfinity;
                INode pivot = null;
                Path<Edge> pivotEdge = null;

                foreach (var node in extended)
                {
                    foreach (var neighbor in nodes.Where(n => ! extended.Contains(n)))
                    {
                        if (graph[node, neighbor].Cost < minPath)
                        {
                            minPath = graph[node, neighbor].Cost;
                            pivotEdge = graph[node, neighbor];
							
                            pivot = neighbor;
                        }
                    }
                }
				
                // No finite-cost path to any outside node leaves pivot null, so unreachable nodes
                // are left out of the result.
                if (pivot == null) break;

                extended.Add(pivot);
                mst.Add(pivotEdge);
                
                count ++;
            }while(count < numNodes);

            return mst;
        }
    }
}
