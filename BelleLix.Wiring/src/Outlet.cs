/*
 * Abstract base for outlets. Every outlet starts at an initial elevation of 0.3 unless a subclass
 * overrides it, as LightFixture does with 0.
 */
using System;
using BelleLix.HomeModel;

namespace BelleLix.Wiring
{
    [Serializable]
    [ProductClassPath("/Product/WiringFixture/Outlet")]
    public abstract class Outlet : WiringFixture
    {
        public Outlet(int productId)
            : base(productId)
        { 
        }
    
        public override double InitialElevation
        {
            get
            {
                return 0.3d;
            }
        }
    }
}
