/*
 * A serializable wall fixture registered under the balcony product class path. It is built from a
 * product id and adds no behaviour of its own.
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
    /// 阳台模型
    /// </summary>
    [Serializable]
    [ProductClassPath("/Product/WallFixture/Balcony")]
    public class Balcony : WallFixture
    {
        public Balcony(int productId)
            : base(productId)
        {
        }
    }
}
