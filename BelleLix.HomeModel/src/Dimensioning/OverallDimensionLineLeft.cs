using System;
using BelleLix.Utilities.Serialization;

namespace BelleLix.HomeModel.Dimensioning
{
    /// <summary>
    /// Left line measuring the whole extent; the group adds it with more than two junctions.
    /// </summary>
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.HomeModel.Dimension.OverallDimensionLineLeft")]
    public class OverallDimensionLineLeft : DimensionLineLeft
    {
        public OverallDimensionLineLeft(DimensionLineGroupLeft lineGroup)
            : base(lineGroup)
        {
        }
    }
}
