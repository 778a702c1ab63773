/*
 * Holds one material at a time as its child. The Material setter removes the old material from the
 * children before inserting the new one, and AddChild routes any HomeMaterial through that setter,
 * so a second material replaces the first instead of joining it. Colour and material exclude each
 * other, because setting Color drops the material. The constructor gives a grey colour before
 * assigning the parent.
 */
using System;
using DeprecatedAttribute = BelleLix.Utilities.Serialization.DeprecatedPropertiesAttribute;
using System.Windows.Media;
using BelleLix.Utilities.Surrogates;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// Strip along a wall surface with a fixed height and thickness, coloured or using one
    /// material.
    /// </summary>
    [Serializable()]
    public class Skirting : HomeObject, IMaterial
    {
        #region const

        /// <summary>
        /// Every skirting has the same height and thickness; there is no per-instance size.
        /// </summary>
        public const double Height = 0.15;
        public const double Thickness = 0.01;

        #endregion

        #region Public Properties

        private HomeMaterial _material;
        public HomeMaterial Material
        {
            get { return _material; }
            set
            {
                // Comparing against the current material avoids removing and reinserting the same
                // child and raising a needless notification.
                if (this.Material != value)
                {
                    if (_material != null)
                    {
                        RemoveChild(_material);
                    }
                    _material = value;
                    if (_material != null)
                    {
                        InsertChild(_material);
                    }
                    NotifyPropertyChanged("Material");
                }
            }
        }

        private ColorSurrogate _color;
        public Color Color
        {
            get { return _color; }
            set
            {
                // Setting a colour always clears the material, even if the colour is unchanged.
                if (_color != value || Material != null)
                {
                    _color = value;
                    // This goes through the Material setter, which removes the old material child
                    // and raises Material before Color is raised.
                    Material = null;
                    NotifyPropertyChanged("Color");
                }
            }
        }

        /// <summary>
        /// A material is routed through Material, which replaces any previous one.
        /// </summary>
        public override bool AddChild(HomeObject child)
        {
            if (child is HomeMaterial)
            {
                Material = (HomeMaterial)child;
                // Returns true without calling base.AddChild, so the material only becomes a child
                // through InsertChild in the setter.
                return true;
            }
            else
            {
                return base.AddChild(child);
            }
        }
        #endregion

        #region Constructor

        public Skirting(WallSurface parent)
            : base()
        {
            // Material is still null here, so this only stores grey and raises Color; no children
            // are touched.
            this.Color = Colors.Gray;
            this.Parent = parent;
        }
        #endregion

        public override bool CanInteractiveRemove
        {
            get
            {
                return false;
            }
        }

        private static Type[] _parentsAllowed = new Type[]
                                                    {
                                                        typeof (WallSurface),
                                                    };
    }
}
