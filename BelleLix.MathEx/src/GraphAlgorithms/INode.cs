/*
 * A graph node that keeps its neighbours and the Cost of reaching each one.
 */
using System.Collections.Generic;

namespace BelleLix.MathEx.GraphAlgorithms
{
    public interface INode
    {
        System.Collections.Generic.ICollection<INode> Neighbours { get; }
        void AddNeighbour(INode node, Cost cost);
        Cost CostTo(INode node);
    }
}
