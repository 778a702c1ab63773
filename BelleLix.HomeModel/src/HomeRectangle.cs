/*
 * A serializable annotation type that adds no members to HomeAnnotation.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;
using BelleLix.Utilities.Serialization;
using BelleLix.Utilities;

namespace BelleLix.HomeModel
{
    [Serializable]
    public class HomeRectangle : HomeAnnotation
    {
    }
}
