/*
 * Declares a serializable top-side dimension line kind with no members of its own: its constructor
 * hands the top line group straight to DimensionLineTop.
 */
using System;
using System.Windows.Media.Media3D;
using BelleLix.Utilities.Serialization;

namespace BelleLix.HomeModel.Dimensioning
{
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.HomeModel.Dimension.ApertureDimensionLineTop")]
    public class ApertureDimensionLineTop : DimensionLineTop
    {
        public ApertureDimensionLineTop(DimensionLineGroupTop lineGroup)
            : base(lineGroup)
        {

        }
    }
}
