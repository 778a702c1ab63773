/*
 * Base for wiring layouts; it keeps the circuit, and each subclass fills a wire set from it.
 */
using BelleLix.MathEx.GraphAlgorithms;
using BelleLix.Wiring.Searching;

namespace BelleLix.Wiring
{
	public abstract class Topology
	{
		protected readonly Circuit _circuit;

        public Topology(Circuit circuit)
		{
            _circuit = circuit;
		}

		public abstract void MakeWiring(WireSet wiringSet);
	}
}
