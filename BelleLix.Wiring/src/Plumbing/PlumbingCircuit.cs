/*
 * Plumbing circuit: unlike the star-based circuits, its wires follow the shared tree topology, and
 * each new wire gets the Plumbing type.
 */
using System.Windows.Media.Media3D;

using  BelleLix.Wiring.Topologies;

namespace BelleLix.Wiring.Plumbing
{
    public class PlumbingCircuit : Circuit
    {
        public override ITopology Topology
        {
            get { return BuiltInTopologies.TreeTopology; }
        }

        public override Wire CreateWire()
        {
            return new Wire(ElectricType.Plumbing);
        }
    }
}
