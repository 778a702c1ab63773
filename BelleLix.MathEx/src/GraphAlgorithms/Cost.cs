/*
 * Wraps a double weight as a comparable cost. The < and > operators compare weights exactly, while
 * == decides equality through doubleEx.LogicallyEquals; !=, <=, >= and Equals are built from
 * these. The explicit CompareTo compares exactly, so ordering by CompareTo and testing with == can
 * disagree for close weights.
 */
using System;
using System.Linq.Expressions;
using BelleLix.Utilities.Serialization;

namespace BelleLix.MathEx.GraphAlgorithms
{
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.MathEx.Graph")]
    public class Cost : IComparable<Cost>
    {
        public double Weight { get; set; }

        public Cost(double weight)
        {
            Weight = weight;
        }

        /// <summary>
        /// Both operands are dereferenced, so comparing with a null Cost throws
        /// NullReferenceException; &gt; behaves the same way.
        /// </summary>
        public static bool operator <(Cost cost1, Cost cost2)
        {
            return cost1.Weight < cost2.Weight;
        }

        public static bool operator >(Cost cost1, Cost cost2)
        {
            return cost1.Weight > cost2.Weight;
        }

        public static bool operator ==(Cost cost1, Cost cost2)
        {
            // The reference check comes first, so two nulls compare equal and a cost compared with
            // itself skips the weight test.
            if (ReferenceEquals(cost1, cost2))
            {
                return true;
            }
            if (ReferenceEquals(cost1, null) || ReferenceEquals(cost2, null))
            {
                return false;
            }
            return doubleEx.LogicallyEquals(cost1.Weight, cost2.Weight);
        }

        public static bool operator !=(Cost cost1, Cost cost2)
        {
            return !(cost1 == cost2);
        }

        public static bool operator <=(Cost cost1, Cost cost2)
        {
            // A null operand passes the == test but then throws in <, so <= and >= still need both
            // costs non-null.
            return cost1 < cost2 || cost1 == cost2;
        }

        public static bool operator >=(Cost cost1, Cost cost2)
        {
            return cost1 > cost2 || cost1 == cost2;
        }

        public override bool Equals(Object obj)
        {
            // A non-Cost object becomes null here, and == then returns false because this is never
            // null.
            var cost = obj as Cost;
            return this == cost;
        }

        public override int GetHashCode()
        {
            // Equal costs may differ within the tolerance, so they all share one hash.
            return 0;
        }

        public override string ToString()
        {
            return "Cost " + Weight.ToString();
        }

        int IComparable<Cost>.CompareTo(Cost other)
        {
            // Compares the weights exactly, not through doubleEx.LogicallyEquals; two infinite
            // weights compare equal.
            return this.Weight.CompareTo(other.Weight);
        }
    }
}
