/*
 * Base for placed wiring products such as outlets and panels, whose allowed parents are a wall
 * surface or a temporary container. Surface is the parent viewed as a wall surface. Room walks up
 * the parent chain to the first wall surface or room it meets.
 */
using System;

using System.Windows.Media.Media3D;
using System.Windows;
using BelleLix.HomeModel;

namespace BelleLix.Wiring
{
    [Serializable]
    [ProductClassPath("/Product/WiringFixture")]
    public class WiringFixture : HomeProduct
    {
        private static Type[] _parentsAllowed = { typeof(BelleLix.HomeModel.WallSurface), typeof(BelleLix.HomeModel.TemporaryContainer) };

        public WiringFixture(int productId)
            : base(productId)
        {
        }

        /// <summary>
        /// Uses product id 0 and makes the surface the parent before setting the local location.
        /// </summary>
        public WiringFixture(BelleLix.HomeModel.WallSurface surface, Point3D location)
            : this(0) 
        {
            this.Surface = surface;
            LocalLocation = location;
        }

        public BelleLix.HomeModel.WallSurface Surface
        {
            get
            {
                // Null when the parent is anything other than a wall surface, such as a temporary
                // container.
                return Parent as BelleLix.HomeModel.WallSurface;
            }
            set
            {
                Parent = value;
            }
        }

        public Room Room
        {
            get
            {
                // The nearest wall surface or room decides the result: a wall surface gives its
                // own Room, and a room gives itself. A fixture under a ceiling whose parent is a
                // room skips the ceiling and returns that room. With neither in the chain, the
                // result is null.
                for (HomeObject parent = this.Parent; parent != null; parent = parent.Parent)
                {
                    if (parent is WallSurface)
                    {
                        return ((WallSurface)parent).Room;
                    }
                    else if (parent is Room)
                    {
                        return parent as Room;
                    }
                }
                return null;
            }
        }
    }
}
