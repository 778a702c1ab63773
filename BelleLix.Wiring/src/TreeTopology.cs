/*
 * Wires a circuit as a tree. It gathers the outlets and the main panel into two sets and passes
 * them to the search helper's MST search. Each path that comes back becomes a wire in the wire
 * set.
 */
using System.Collections.Generic;
using System.Linq;
using BelleLix.MathEx.GraphAlgorithms;
using BelleLix.Wiring.Searching;

namespace BelleLix.Wiring
{
    public class TreeTopology : Topology
    {
        public TreeTopology(Circuit circuit) : base(circuit) { }

        public override void MakeWiring(WireSet wireSet)
        {
            if (_circuit.Outlets.Count == 0)
                return;

            HashSet<WiringFixture> existing_outlets = new HashSet<WiringFixture>();
            HashSet<WiringFixture> new_outlets = new HashSet<WiringFixture>();
            foreach(Outlet outlet in _circuit.Outlets)
            {
                if(!outlet.IsNew)
                    existing_outlets.Add(outlet);

                // Every outlet lands in this set, new or not, so the array passed on holds all
                // outlets plus the panel.
                new_outlets.Add(outlet);
            }
            existing_outlets.Add(_circuit.MainPanel);
            new_outlets.Add(_circuit.MainPanel);

            var sh = new SearchHelper(_circuit.CircuitType);
            List<Path<Edge>> paths = sh.MSTSearch(existing_outlets, new_outlets.ToArray());
            foreach (Path<Edge> path in paths)
            {
                Wire wire = _circuit.CreateWire();
                wire.Path = path;
                wireSet.AddWire(wire);
            }
        }
    }
}
