/*
 * Left-side dimension lines, which can be built only around a DimensionLineGroupLeft and otherwise
 * behave exactly like DimensionLine. The aperture subtype adds no members and serves only as a
 * distinct type.
 */
using System;
using System.Windows;
using BelleLix.MathEx;
using DeprecatedAttribute = BelleLix.Utilities.Serialization.DeprecatedPropertiesAttribute;

namespace BelleLix.HomeModel.Dimensioning
{
    [Serializable()]
    [DeprecatedAttribute(DeprecatedClassName = "BelleLix.HomeModel.Dimension.DimensionLineLeft")]
    public class DimensionLineLeft : DimensionLine
    {
        public DimensionLineLeft(DimensionLineGroupLeft lineGroup)
            : base(lineGroup)
        {
        }
    }

    [Serializable()]
    [DeprecatedAttribute(DeprecatedClassName = "BelleLix.HomeModel.Dimension.ApertureDimensionLineLeft")]
    public class ApertureDimensionLineLeft : DimensionLineLeft
    {
        public ApertureDimensionLineLeft(DimensionLineGroupLeft lineGroup)
            : base(lineGroup)
        { 
        }
    }
}
