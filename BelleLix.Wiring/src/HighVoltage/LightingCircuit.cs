/*
 * Lighting circuit, laid out with the built-in tree topology; every wire it creates is typed
 * LightFixture.
 */
using BelleLix.Wiring.Topologies;
using System.Collections.ObjectModel;

namespace BelleLix.Wiring.HighVoltage
{
    public class LightingCircuit : Circuit
    {
        public override ITopology Topology
        {
            get { return BuiltInTopologies.TreeTopology; }
        }

        /// <summary>
        /// Lights is a separate collection from the base Outlets, and the inherited Clear empties
        /// only Outlets.
        /// </summary>
        public Collection<Outlet> Lights { get; set; }

        public LightingCircuit()
        {
            Lights = new Collection<Outlet>();
        }

        public override Wire CreateWire()
        {
            return new Wire(ElectricType.LightFixture);
        }
    }
}
