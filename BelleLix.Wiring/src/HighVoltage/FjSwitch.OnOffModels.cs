/*
 * Adds on/off state to the switch fixture, where IsOn picks which of the product's two models is
 * shown: Model3D when on and AltModel3D when off. The constructor applies that choice once at
 * creation, and skips it when no product was found. The setter repeats the choice on every real
 * change, then raises a property change for IsOn and an environment change marked Modified.
 */
using System;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.IdGenerator;
using BelleLix.MathEx.Geometries;
using BelleLix.Shapes;
using BelleLix.MathEx;
using BelleLix.Utilities;

namespace BelleLix.Wiring.HighVoltage
{
    [Serializable]
    [ProductClassPath("/Product/WiringFixture/Elec/Switch")]
    public partial class FjSwitch : HighVoltageOutlet
    {
        public FjSwitch(int productId)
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

        public bool IsOn
        {
            get
            {
                return _isOn;
            }
            set
            {
                // Assigning the current value again does nothing, so no model is reassigned and no
                // event is raised.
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
                    OnEnvironmentChanged(this, new ChangeEventArgs(ChangeAction.Modified, this));
                }
            }
        }


        /// <summary>
        /// Starts off, so a newly built switch shows AltModel3D.
        /// </summary>
        private bool _isOn = false;
    }
}
