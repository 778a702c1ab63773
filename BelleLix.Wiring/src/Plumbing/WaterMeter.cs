/*
 * Water meter treated as a kind of main panel. The one-per-type check therefore applies to it
 * separately from MainPanel, and its initial elevation is 0.
 */
using System;
using BelleLix.HomeModel;
using System.Windows.Media.Media3D;

namespace BelleLix.Wiring.Plumbing
{
    [Serializable]
    [ProductClassPath("/Product/WiringFixture/MainPanel/WaterMeter")]
    public class WaterMeter : MainPanel
    {
        public WaterMeter(int productId)
            : base(productId)
        { }

        public override double InitialElevation
        {
            get
            {
                return 0;
            }
        }
    }
}
