/*
 * A bottom dimension line for apertures that adds nothing to DimensionLineBottom.
 * DimensionLineGroupBottom.Populate creates one only when at least one wall survives its filters.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;

namespace BelleLix.HomeModel.Dimensioning
{
    [Serializable]
    [BelleLix.Utilities.Serialization.DeprecatedPropertiesAttribute(
        DeprecatedClassName = "BelleLix.HomeModel.Dimension.ApertureDimensionLineBottom")]
    public class ApertureDimensionLineBottom : DimensionLineBottom
    {
        public ApertureDimensionLineBottom(DimensionLineGroupBottom lineGroup)
            : base(lineGroup)
        {
        }
    }
}
