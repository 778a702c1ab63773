/*
 * Network circuit that uses the built-in star topology instead of the tree; every wire it creates
 * carries the Network electric type.
 */
using BelleLix.Wiring.Topologies;

namespace BelleLix.Wiring.LowVoltage
{
    public class NetworkCircuit : Circuit
    {
        public override ITopology Topology
        {
            get { return BuiltInTopologies.StarTopology; }
        }
        public override Wire CreateWire()
        {
            return new Wire(ElectricType.Network);
        }
    }
}
