/*
 * Dimension-line objects, each tied for life to the line group given to its constructor and
 * exposed read-only through LineGroup. The bottom and axis-bottom variants accept only a
 * DimensionLineGroupBottom, so a bottom line can never be paired with another kind of group. Every
 * variant inherits the override that reports it as not hit-test visible.
 */
using System;
using System.Windows;
using BelleLix.MathEx;
using BelleLix.Utilities.Serialization;
using DeprecatedAttribute = BelleLix.Utilities.Serialization.DeprecatedPropertiesAttribute;

namespace BelleLix.HomeModel.Dimensioning
{
    [Serializable()]
    [DeprecatedAttribute(DeprecatedClassName = "BelleLix.HomeModel.Dimension.DimensionLine")]
    public class DimensionLine : HomeObject
    {
        /// <summary>
        /// Set once in the constructor and never replaced; a null group is stored as given, without
        /// a check.
        /// </summary>
        private readonly DimensionLineGroup _lineGroup;
        public DimensionLine(DimensionLineGroup lineGroup)
        {
            this._lineGroup = lineGroup;
        }

        public DimensionLineGroup LineGroup
        {
            get { return _lineGroup; }
        }

        /// <summary>
        /// Fixed at false for this class and every subclass here, so dimension lines never take
        /// part in hit testing.
        /// </summary>
        public override bool IsHitTestVisible
        {
            get { return false; }
        }
    }

    [Serializable()]
    [DeprecatedAttribute(DeprecatedClassName = "BelleLix.HomeModel.Dimension.DimensionLineBottom")]
    public class DimensionLineBottom : DimensionLine
    {
        public DimensionLineBottom(DimensionLineGroupBottom lineGroup)
            : base(lineGroup)
        {
        }
    }

    [Serializable()]
    [DeprecatedAttribute(DeprecatedClassName = "BelleLix.HomeModel.Dimension.AxisDimensionLineBottom")]
    public class AxisDimensionLineBottom : DimensionLineBottom
    {
        public AxisDimensionLineBottom(DimensionLineGroupBottom lineGroup)
            : base(lineGroup)
        {
        }
    }
}
