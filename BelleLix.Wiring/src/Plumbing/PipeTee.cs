/*
 * A home object with no members of its own, used as a node in pipe paths and as a map key.
 */
using BelleLix.HomeModel;
using System.Windows.Media.Media3D;

namespace BelleLix.Wiring.Plumbing
{
    public class PipeTee : HomeObject
    {
        
    }
}
