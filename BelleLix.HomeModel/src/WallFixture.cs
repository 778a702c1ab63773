/*
 * Product types placed on walls. WallFixture is constructed exactly like HomeProduct and keeps a
 * private static type list naming WallSurface and TemporaryContainer. HomeWin changes only
 * InitialElevation, which it fixes at 0.5.
 */
using System;
using System.Windows;
using BelleLix.DesignFileIO;
using System.Windows.Media.Media3D;
using BelleLix.Utilities.Serialization;
using BelleLix.MathEx;

namespace BelleLix.HomeModel
{
    [Serializable()]
    [ProductClassPath("/Product/WallFixture")]
    public class WallFixture : HomeProduct
    {
        public WallFixture(int productId)
            : base(productId)
        {
        }

        private static Type[] _parentsAllowed = new Type[]
                                                    {
                                                        typeof (WallSurface),
                                                        typeof (TemporaryContainer),
                                                    };
    }

    [Serializable()]
    [ProductClassPath("/Product/WallFixture/Window")]
    public class HomeWin : WallFixture
    {
        public HomeWin(int productId)
            : base(productId)
        {
        }

        public override double InitialElevation
        {
            get { return 0.5; }
        }
    }
}
