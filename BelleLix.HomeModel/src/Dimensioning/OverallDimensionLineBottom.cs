/*
 * A separate bottom dimension-line type, constructed from a DimensionLineGroupBottom and otherwise
 * identical to DimensionLineBottom, including its hit-test behaviour.
 */
using System;
using System.Windows;
using BelleLix.Utilities.Serialization;
using BelleLix.MathEx;
using DeprecatedAttribute = BelleLix.Utilities.Serialization.DeprecatedPropertiesAttribute;

namespace BelleLix.HomeModel.Dimensioning
{
    [Serializable()]
    [DeprecatedAttribute(DeprecatedClassName = "BelleLix.HomeModel.Dimension.OverallDimensionLineBottom")]
    public class OverallDimensionLineBottom : DimensionLineBottom
    {
        public OverallDimensionLineBottom(DimensionLineGroupBottom lineGroup)
            : base(lineGroup)
        {
        }
    }
}
