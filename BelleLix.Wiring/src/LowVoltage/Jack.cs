/*
 * Declares a serializable Outlet subtype tagged with a jack product class path, adding no
 * behaviour.
 */
using System;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx;

namespace BelleLix.Wiring.LowVoltage
{
    [Serializable]
    [ProductClassPath("/Product/WiringFixture/Outlet/Jack")]
    public class Jack : Outlet
    {
        public Jack(int productId) : base(productId)
        {
        }
    }
}
