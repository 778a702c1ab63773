using BelleLix.HomeModel;

namespace BelleLix.Wiring
{
    /// <summary>
    /// Visits the placed products and the wire segments of a world (double dispatch through DoVisit).
    /// </summary>
    public interface IVisitor
    {
        void Visit(HomeProduct homeProduct);
        void Visit(WireSegment wireSegment);
    }

    public static class VisitorExtensions
    {
        /// <summary>
        /// Hands the object to the visitor overload of its type; other objects are not visited.
        /// </summary>
        public static void DoVisit(this HomeObject homeObject, IVisitor visitor)
        {
            if (homeObject is WireSegment)
            {
                visitor.Visit((WireSegment)homeObject);
            }
            else if (homeObject is HomeProduct)
            {
                visitor.Visit((HomeProduct)homeObject);
            }
        }
    }
}
