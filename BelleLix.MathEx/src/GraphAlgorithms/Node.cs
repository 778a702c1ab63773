using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace BelleLix.MathEx.GraphAlgorithms
{
    /// <summary>
    /// The map is NonSerialized, so neighbours are not restored; field initializers do not run on
    /// deserialization, so the empty map is made there.
    /// </summary>
    [Serializable]
    public class Node : INode
    {
        [NonSerialized]
        Dictionary<INode, Cost> _neighbours = new Dictionary<INode,Cost>();
        public ICollection<INode> Neighbours { get { return _neighbours.Keys; } }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _neighbours = new Dictionary<INode, Cost>();
        }

        /// <summary>
        /// Links are one-way; add both directions for an undirected link. A repeated neighbour
        /// keeps the cheaper cost.
        /// </summary>
        public void AddNeighbour(INode node, Cost cost)
		{
			if (_neighbours.ContainsKey(node))
				_neighbours[node] = Min(cost, _neighbours[node]);
			else
				_neighbours.Add(node, cost);
		}

        Cost Min(params Cost[] costs)
        {
            return costs.Min();
        }

        /// <summary>
        /// Throws for a node that is not a neighbour; DijkstraSearch asks only about listed
        /// neighbours.
        /// </summary>
        public Cost CostTo(INode node)
		{
			if (_neighbours.ContainsKey(node))
				return _neighbours[node];
			throw new ArgumentOutOfRangeException("The given node is not the neighbour of this node.");
		}
    }
}
