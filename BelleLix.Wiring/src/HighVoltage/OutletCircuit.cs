/*
 * Power-outlet circuit, wired with the built-in tree topology; every wire it creates carries the
 * Outlet electric type.
 */
using BelleLix.Wiring.Topologies;

namespace BelleLix.Wiring.HighVoltage
{
    public class OutletCircuit : Circuit
    {
        public override ITopology Topology
        {
            get { return BuiltInTopologies.TreeTopology; }
        }
        public override Wire CreateWire()
        {
            return new Wire(ElectricType.Outlet);
        }
    }
}
