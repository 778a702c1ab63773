/*
 * Base for a circuit. It holds the outlets the circuit serves, its electric type and its main
 * panel. MakeWiring passes the whole circuit to the topology that each subclass returns, so how
 * the wires are laid out depends on that subclass.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using BelleLix.Wiring.Topologies;


namespace BelleLix.Wiring
{
    public abstract class Circuit
    {
        private ElectricType _circuitType;

        public abstract ITopology Topology { get; }
        public MainPanel MainPanel { get; set; }

        public Circuit()
        {
            this.Outlets = new Collection<Outlet>();
        }
        public ElectricType CircuitType { get { return this._circuitType; } set { this._circuitType = value; } }
        public IEnumerable<Wire> MakeWiring()
        {
            return Topology.MakeWiring(this);
        }
        public Collection<Outlet> Outlets { get; set; }

        public abstract Wire CreateWire();

        /// <summary>
        /// Empties only Outlets. The circuit type and the panel stay as they are, and subclasses
        /// may override this to clear more.
        /// </summary>
        public virtual void Clear()
        {
            this.Outlets.Clear();
        }
    }
}
