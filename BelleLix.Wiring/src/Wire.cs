/*
 * A wire of one fixed electric type whose route is a graph path. Assigning the path rebuilds the
 * wire's children as one WireSegment per edge, and Length is the sum of those segments.
 */
using System;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx.GraphAlgorithms;

namespace BelleLix.Wiring
{
    [Serializable]
    public class Wire : HomeObject
    {
        private static Type[] _parentsAllowed = { typeof(WireContainer) };

        private readonly ElectricType _electricType;
        /// <summary>
        /// Not serialized, so a deserialized wire has a null Path.
        /// </summary>
        [NonSerialized]
        private Path<Edge> _path;

        public Wire(ElectricType electricType)
        {
            this._electricType = electricType;
        }

        public ElectricType ElectricType { get { return _electricType; } }

        public Path<Edge> Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
                // The old segments are cleared first, so the children always mirror the latest
                // path. A null path fails at the foreach after the children are already cleared.
                Children.Clear();
                foreach (Edge e in _path)
                {
                    AddChild(new WireSegment(e));
                }
            }
        }

        public double Length
        {
            get
            {
                double length = 0;
                // Each child is cast to WireSegment, so a child of any other type throws
                // InvalidCastException.
                foreach (WireSegment wire in Children)
                {
                    length += wire.Length;
                }
                return length;
            }
        }
    }
}
