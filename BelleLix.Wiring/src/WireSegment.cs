using System;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx.GraphAlgorithms;
using BelleLix.Wiring.Searching;

namespace BelleLix.Wiring
{
    /// <summary>
    /// One straight piece of a wire, made from one edge of the search graph. It keeps its own
    /// geometry (the graph is not serialized): it starts at its local origin and ends at EndLocation.
    /// </summary>
    [Serializable]
    public class WireSegment : HomeObject
    {
        private static Type[] _parentsAllowed = { typeof(Wire) };

        private Point3D _endLocation;

        public WireSegment()
        {
        }

        /// <summary>
        /// The wire and its container sit at the world origin, so the start node's world location
        /// is the segment's local location.
        /// </summary>
        public WireSegment(Edge e)
        {
            Point3D start = ((WiringNode)e.StartNode).Location;
            LocalLocation = start;
            _endLocation = (Point3D)(((WiringNode)e.EndNode).Location - start);
        }

        /// <summary>
        /// End of the segment in its own coordinates.
        /// </summary>
        public Point3D EndLocation
        {
            get { return _endLocation; }
        }

        public double Length
        {
            get { return ((Vector3D)_endLocation).Length; }
        }

        /// <summary>
        /// The wire this segment belongs to.
        /// </summary>
        public Wire Wire
        {
            get { return Parent as Wire; }
        }
    }
}
