/*
 * A serializable wall fixture registered under the door product class path. It is built from a
 * product id, with no behaviour beyond WallFixture.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;
using BelleLix.Utilities;
using BelleLix.DesignFileIO;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// 门的模型
    /// </summary>
    [Serializable]
    [ProductClassPath("/Product/WallFixture/Door")]
    public class HomeDoor : WallFixture
    {
        public HomeDoor(int productId)
            : base(productId)
        {
        }
    }
}
