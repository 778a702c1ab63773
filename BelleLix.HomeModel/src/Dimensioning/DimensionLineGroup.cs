/*
 * Abstract base for a group of dimension lines bound to the DimensionContainer passed in at
 * construction. Subclasses must supply Populate and Width. Position can be changed only from
 * inside the class hierarchy. WallJunctions and Walls are public, mutable lists created empty for
 * each instance, so any code holding the group can add to them or clear them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using BelleLix.Utilities.Serialization;
using System.Windows.Media.Media3D;

using BelleLix.MathEx;

using DeprecatedAttribute = BelleLix.Utilities.Serialization.DeprecatedPropertiesAttribute;

namespace BelleLix.HomeModel.Dimensioning
{
    [Serializable()]
    [DeprecatedAttribute(DeprecatedClassName = "BelleLix.HomeModel.Dimension.DimensionLineGroup")]
    public abstract class DimensionLineGroup : HomeObject
    {
        #region const

        public const double Padding = 1.5;

        #endregion

        #region Private Fields

        private readonly DimensionContainer _ds;

        #endregion

        #region Helper Properties

        public List<WallJunction> WallJunctions = new List<WallJunction>();
        public List<Wall> Walls = new List<Wall>();

        #endregion

        #region Constructor

        /// <summary>
        /// The container reference is stored without a null check and can't be changed afterwards.
        /// </summary>
        public DimensionLineGroup(DimensionContainer ds)
        {
            this._ds = ds;
        }

        #endregion

        #region Public Functions

        public abstract void Populate();

        #endregion

        #region Public Properties

        public DimensionContainer DimensionContainer
        {
            get { return _ds; }
        }

        /// <summary>
        /// Readable by anyone but writable only by this class and its subclasses.
        /// </summary>
        public double Position { get; protected set; }

        public abstract double Width
        {
            get;
        }
        #endregion
    }
}
