/*
 * Builds star wiring: each new outlet of the circuit gets its own wire along the shortest path to
 * the main panel. Nothing is built when the circuit has no main panel.
 */
using BelleLix.MathEx.GraphAlgorithms;
using BelleLix.Wiring.Searching;

namespace BelleLix.Wiring
{
	public class StarTopology : Topology
	{
        public StarTopology(Circuit circuit) : base(circuit) {}

        public override void MakeWiring(WireSet wireSet)
		{
            if (_circuit.MainPanel == null)
                return;

            foreach (Outlet outlet in _circuit.Outlets)
            {
                // Outlets not marked new are skipped and get no wire here.
                if (!outlet.IsNew) continue;
                var sh = new SearchHelper(_circuit.CircuitType);
                Path<Edge>  path = sh.ShortestPathSearch(outlet, _circuit.MainPanel);
                Wire wire = _circuit.CreateWire();
                wire.Path = path;
                wireSet.AddWire(wire);
            }
		}
	}
}
