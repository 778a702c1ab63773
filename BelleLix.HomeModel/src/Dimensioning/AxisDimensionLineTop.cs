using System;
using BelleLix.Utilities.Serialization;

namespace BelleLix.HomeModel.Dimensioning
{
    /// <summary>
    /// Top line measuring between the wall axes at the junctions.
    /// </summary>
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.HomeModel.Dimension.AxisDimensionLineTop")]
    public class AxisDimensionLineTop : DimensionLineTop
    {
        public AxisDimensionLineTop(DimensionLineGroupTop lineGroup)
            : base(lineGroup)
        {
        }
    }
}
