/*
 * A serializable graph node placed at a world point, tagged with the home object it belongs to and
 * with a node type. Mapping and SearchHelper build these nodes for the path searches, and
 * SearchHelper keeps the Self nodes of already-related fixtures as Prim's start points.
 */
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx.GraphAlgorithms;

namespace BelleLix.Wiring.Searching
{
    [Serializable]
    public class WiringNode : Node
    {
        /// <summary>
        /// Not serialized, so after deserialization it holds Self, the enum's first value.
        /// </summary>
        [NonSerialized]
        internal RelationShip RelatedToTag;

        public Point3D Location { get; set; }

        public WiringNode()
        {
            Location = new Point3D();
        }

        public WiringNode(Point3D location)
        {
            Location = location;
        }

        public WiringNode(Point3D location, HomeObject tag)
            : this(location)
        {
            Tag = tag;
        }

        public HomeObject Tag { get; set; }

        /// <summary>
        /// Only the three-argument constructor sets Type; the other constructors leave it at the
        /// enum's default.
        /// </summary>
        public NodeType Type { get; private set; }

        public WiringNode(Point3D location, HomeObject tag, NodeType type)
            : this(location, tag)
        {
            Type = type;
        }
        
        public override string ToString()
        {
            string baseStr = base.ToString();
            return string.Format("{0} with {1} neighbours.", baseStr, Neighbours.Count);
        }
    }
}
