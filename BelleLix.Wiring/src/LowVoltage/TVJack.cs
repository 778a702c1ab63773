/*
 * Declares a serializable Jack subtype whose product class path nests under the jack path, adding
 * no behaviour.
 */
using System;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx;

namespace BelleLix.Wiring.LowVoltage
{
    [Serializable]
    [ProductClassPath("/Product/WiringFixture/Outlet/Jack/TVJack")]
    public class TVJack : Jack
    {
        public TVJack(int productId) : base(productId)
        {
        }
    }
}
