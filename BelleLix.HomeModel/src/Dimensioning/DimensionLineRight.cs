/*
 * Base for right-side dimension lines: it adds nothing to DimensionLine except a constructor that
 * requires a right line group.
 */
using System;
using BelleLix.Utilities.Serialization;
namespace BelleLix.HomeModel.Dimensioning
{
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.HomeModel.Dimension.DimensionLineRight")]
    public class DimensionLineRight : DimensionLine
    {
        public DimensionLineRight(DimensionLineGroupRight lineGroup)
            : base(lineGroup)
        {
        }
    }
}
