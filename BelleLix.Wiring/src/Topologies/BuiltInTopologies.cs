/*
 * Shares one star topology and one tree topology, each created once and returned on every access,
 * so circuits of the same kind use the same object.
 */
namespace BelleLix.Wiring.Topologies
{
    public static class BuiltInTopologies
    {
        private static ITopology _starTopology = new StarTopology();

        private static ITopology _treeTopology = new TreeTopology();

        public static ITopology StarTopology
        {
            get { return _starTopology; }
        }

        public static ITopology TreeTopology
        {
            get { return _treeTopology; }
        }
    }
}
