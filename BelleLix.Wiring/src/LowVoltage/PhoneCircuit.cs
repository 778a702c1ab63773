/*
 * Phone circuit: its wires follow the shared star topology, and each new wire gets the Phone
 * electric type.
 */
using BelleLix.Wiring.Topologies;

namespace BelleLix.Wiring.LowVoltage
{
    public class PhoneCircuit : Circuit
    {
        public override ITopology Topology
        {
            get { return BuiltInTopologies.StarTopology; }
        }

        public override Wire CreateWire()
        {
            return new Wire(ElectricType.Phone);
        }
    }
}
