using System;
using BelleLix.MathEx.GraphAlgorithms;

namespace BelleLix.Wiring.Searching
{
    /// <summary>
    /// Where a graph edge runs.
    /// </summary>
    public enum ConnectionMode
    {
        OnSurface,
        OnCorner,
        OnCeiling,
        OnFloor,
        CrossingWall
    }

    /// <summary>
    /// How a search surface links a new node to the nodes it holds: to all of them, or only to
    /// those straight above or below it.
    /// </summary>
    public enum ConnectingRules
    {
        CompleteConnected,
        ConnectInZAxes
    }

    /// <summary>
    /// A node at a fixture, a helper node on a surface, or a node's twin through a wall.
    /// </summary>
    public enum NodeType
    {
        Self,
        Virtual,
        Opposite
    }

    /// <summary>
    /// Edge cost of the wiring graph, with the kind of run it prices.
    /// </summary>
    [Serializable]
    public class WiringCost : Cost
    {
        public WiringCost(double weight, ConnectionMode mode)
            : base(weight)
        {
            Mode = mode;
        }

        public ConnectionMode Mode { get; private set; }
    }
}
