/*
 * Stores a directed edge as a start node, an end node and a settable cost; the non-generic Edge
 * fixes the types to INode and Cost and can be recast to narrower ones.
 */
using System;
using BelleLix.Utilities.Serialization;

namespace BelleLix.MathEx.GraphAlgorithms
{
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.MathEx.Graph")]
    public class Edge<TNode, TCost> : IEdge<TNode, TCost> where TNode : INode where TCost : Cost
    {
        public TCost Cost { get; set; }
        public TNode StartNode { get { return _nodes[0]; } }
        public TNode EndNode { get { return _nodes[1]; } }
        /// <summary>
        /// Index 0 holds the start node and index 1 the end node, both set once in the constructor.
        /// </summary>
        private readonly TNode[] _nodes = new TNode[2];
        public Edge(TNode start, TNode end, TCost cost)
        {
            _nodes[0] = start;
            _nodes[1] = end;
            Cost = cost;
        }
    }

    public class Edge : Edge<INode, Cost>
    {
        public Edge(INode start, INode end, Cost cost) : base(start, end, cost) { }

        public Edge<TNode, TCost> ToGenericEdge<TNode, TCost>() where TNode : INode where TCost : Cost {
    			// Each cast is checked at run time, so a non-null node or cost of another type
    			// throws InvalidCastException.
    			return new Edge<TNode, TCost>((TNode)StartNode, (TNode)EndNode, (TCost)Cost);
    		}
    }
}
