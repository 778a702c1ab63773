/*
 * Hot or cold water; the pipe maps file any value other than Cold as hot.
 */
namespace BelleLix.Wiring.Plumbing
{
    public enum PipeType
    {
        Hot,
        Cold
    }
}
