/*
 * Describes an edge from StartNode to EndNode carrying a Cost-derived cost.
 */
namespace BelleLix.MathEx.GraphAlgorithms
{
    public interface IEdge<TNode, TCost>
        where TNode : INode
        where TCost : Cost
    {
        TCost Cost { get; }
        TNode StartNode { get; }
        TNode EndNode { get; }
    }
}
