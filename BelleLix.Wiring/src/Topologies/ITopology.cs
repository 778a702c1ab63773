using System.Collections.Generic;

namespace BelleLix.Wiring.Topologies
{
    /// <summary>
    /// Turns a circuit's fixtures into wires.
    /// </summary>
    public interface ITopology
    {
        IEnumerable<Wire> MakeWiring(Circuit circuit);
    }

    /// <summary>
    /// Runs BelleLix.Wiring.StarTopology on the circuit: one run from each new outlet to the panel.
    /// </summary>
    public class StarTopology : ITopology
    {
        public IEnumerable<Wire> MakeWiring(Circuit circuit)
        {
            WireSet wireSet = new WireSet();
            new BelleLix.Wiring.StarTopology(circuit).MakeWiring(wireSet);
            return wireSet.Wires;
        }
    }

    /// <summary>
    /// Runs BelleLix.Wiring.TreeTopology on the circuit: a tree over the outlets and the panel.
    /// </summary>
    public class TreeTopology : ITopology
    {
        public IEnumerable<Wire> MakeWiring(Circuit circuit)
        {
            WireSet wireSet = new WireSet();
            new BelleLix.Wiring.TreeTopology(circuit).MakeWiring(wireSet);
            return wireSet.Wires;
        }
    }
}
