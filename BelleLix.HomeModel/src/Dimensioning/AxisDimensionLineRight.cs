using System;
using BelleLix.Utilities.Serialization;

namespace BelleLix.HomeModel.Dimensioning
{
    /// <summary>
    /// Right line measuring between the wall axes at the junctions.
    /// </summary>
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.HomeModel.Dimension.AxisDimensionLineRight")]
    public class AxisDimensionLineRight : DimensionLineRight
    {
        public AxisDimensionLineRight(DimensionLineGroupRight lineGroup)
            : base(lineGroup)
        {
        }
    }
}
