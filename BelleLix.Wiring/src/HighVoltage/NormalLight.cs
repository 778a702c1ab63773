/*
 * Gives a normal light an on/off look, showing Model3D when on and AltModel3D when off. The
 * constructor sets the model from the starting state unless no product was found. The overriding
 * IsOn setter swaps the model on each real change and raises a property change for IsOn. Unlike
 * the switch, it raises no environment change.
 */
using System;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.IdGenerator;
using BelleLix.MathEx;
using BelleLix.MathEx.Geometries;
using BelleLix.Shapes;
using BelleLix.Utilities;

namespace BelleLix.Wiring.HighVoltage
{
    [Serializable]
    [ProductClassPath("/Product/WiringFixture/Light/NormalLight")]
    /// <summary>
    /// a kind of <see cref="LightFixture"/>.
    /// </summary>
    public class NormalLight : LightFixture
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="productId"></param>
        public NormalLight(int productId)
            : base(productId)
        {
            if (Product == null)
                return;
            if (IsOn)
            {
                GetVisual3dContentBody = Product.Model3D;
            }
            else
            {
                GetVisual3dContentBody = Product.AltModel3D;
            }
        }


        /// <summary>
        /// Overrides LightFixture's IsOn, so the group's light.IsOn assignment swaps this light's
        /// model too.
        /// </summary>
        public override bool IsOn
        {
            get
            {
                return _isOn;
            }
            set
            {
                // Only a real change swaps the model and notifies, so reassigning the same state
                // stays silent.
                if (_isOn != value)
                {
                    _isOn = value;
                    if (IsOn)
                    {
                        GetVisual3dContentBody = Product.Model3D;
                    }
                    else
                    {
                        GetVisual3dContentBody = Product.AltModel3D;
                    }
                    OnPropertyChanged("IsOn");
                }
            }
        }

        /// <summary>
        /// A new light starts off and therefore shows AltModel3D.
        /// </summary>
        private bool _isOn = false;
    }
}
