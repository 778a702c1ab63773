/*
 * Base for top-side dimension lines, such as ApertureDimensionLineTop; it adds nothing to
 * DimensionLine beyond a constructor requiring a top line group.
 */
using System;
using System.Windows;
using BelleLix.MathEx;
using BelleLix.Utilities.Serialization;

namespace BelleLix.HomeModel.Dimensioning
{
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.HomeModel.Dimension.DimensionLineTop")]
    public class DimensionLineTop : DimensionLine
    {
        public DimensionLineTop(DimensionLineGroupTop lineGroup)
            : base(lineGroup)
        {

        }
    }
}
