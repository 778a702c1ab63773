/*
 * Holds at most one wiring node per relationship to a fixture on a wall surface. Setting a slot
 * also tags that node with the relationship.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelleLix.Wiring.Searching
{
    internal class NodeSetOnWallSurface
    {
        private Dictionary<RelationShip, WiringNode> nodes = new Dictionary<RelationShip, WiringNode>();

        public WiringNode this[RelationShip relationship]
        {
            get
            {
                // Reading a relationship that was never set throws KeyNotFoundException.
                return nodes[relationship];
            }
            set
            {
                nodes[relationship] = value;
                nodes[relationship].RelatedToTag = relationship;
            }
        }

        public WiringNode[] GetArray()
        {
            return nodes.Values.ToArray();
        }

    }
}
