/*
 * Declares a serializable left-side dimension line kind with no members of its own; its
 * constructor only passes the left line group to DimensionLineLeft.
 */
using System;
using BelleLix.Utilities.Serialization;
namespace BelleLix.HomeModel.Dimensioning
{
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.HomeModel.Dimension.AxisDimensionLineLeft")]
    public class AxisDimensionLineLeft : DimensionLineLeft
    {
        public AxisDimensionLineLeft(DimensionLineGroupLeft lineGroup)
            : base(lineGroup)
        {

        }
    }
}
