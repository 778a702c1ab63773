/*
 * A WireSegment subclass that adds nothing and has an empty constructor.
 */
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;

namespace BelleLix.Wiring
{
    public class FakeWireSegment : WireSegment
    {
        public FakeWireSegment()
        {
        }
    }
}
