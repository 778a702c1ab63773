/*
 * Abstract outlet layer for high-voltage fixtures. It adds only its product class path, so
 * subclasses inherit Outlet's elevation and behaviour.
 */
using System;
using BelleLix.HomeModel;
using System.Windows.Media.Media3D;

namespace BelleLix.Wiring.HighVoltage
{
    [Serializable]
    [ProductClassPath("/Product/WiringFixture/Outlet/HighVoltageOutlet")]
    public abstract class HighVoltageOutlet : Outlet
    {
        public HighVoltageOutlet(int productId)
            : base(productId)
        {
        }
    }
}
