/*
 * Describes an air-conditioning circuit: its wires follow the shared star topology, and each new
 * wire carries the AirConditioning electric type.
 */
using System.Windows.Media.Media3D;
using BelleLix.Wiring.Topologies;

namespace BelleLix.Wiring.HighVoltage
{
    public class AirConditioningCircuit : Circuit
    {
        public override ITopology Topology
        {
            get { return BuiltInTopologies.StarTopology; }
        }

        public override Wire CreateWire()
        {
            return new Wire(ElectricType.AirConditioning);
        }
    }
}
