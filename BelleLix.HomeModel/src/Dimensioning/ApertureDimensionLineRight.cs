using System;
using BelleLix.Utilities.Serialization;

namespace BelleLix.HomeModel.Dimensioning
{
    /// <summary>
    /// Right line measuring the openings; the group adds it only when walls remain.
    /// </summary>
    [Serializable]
    [DeprecatedProperties(DeprecatedClassName = "BelleLix.HomeModel.Dimension.ApertureDimensionLineRight")]
    public class ApertureDimensionLineRight : DimensionLineRight
    {
        public ApertureDimensionLineRight(DimensionLineGroupRight lineGroup)
            : base(lineGroup)
        {
        }
    }
}
