/*
 * Low-voltage main panel fixture built from a product id, whose starting elevation is fixed at 1.5
 * and overrides the MainPanel value.
 */
using System;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.MathEx;
using BelleLix.Utilities;

namespace BelleLix.Wiring.LowVoltage
{
    [Serializable]
    [ProductClassPath("/Product/WiringFixture/MainPanel/LowVoltage")]
    public class LowVoltageMainPanel : MainPanel
    {
        public LowVoltageMainPanel(int productId) : base(productId)
        {
        }

        public override double InitialElevation
        {
            get
            {
                return 1.5;
            }
        }
    }
}
