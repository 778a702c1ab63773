/*
 * A switch fixture that defaults to group 1, mounts at elevation 1.1, and raises the IsOn change
 * notification on every assignment, even when the value is unchanged.
 */
using System;
using BelleLix.HomeModel;
using System.Windows.Media.Media3D;

namespace BelleLix.Wiring.HighVoltage
{
    [Serializable]
    [ProductClassPath("/Product/WiringFixture/Outlet/HighVoltageOutlet/Switch")]
    public partial class FjSwitch :  HighVoltageOutlet
    {
        /// <summary>
        /// MainViewModel.UpdateWiring pairs a switch with the lights whose GroupId matches this
        /// value.
        /// </summary>
        public int GroupId { get; set; }

        public FjSwitch(int productId)
            : base(productId)
        {
            this.GroupId = 1;
        }
        
        /// <summary>
        /// Switches are mounted at 1.1 in model units.
        /// </summary>
        public override double InitialElevation
        {
            get
            {
                return 1.1d;
            }
        }

        private bool _isOn;
        public bool IsOn
        {
            get { return this._isOn; }
            set
            {
                this._isOn = value;
                this.NotifyPropertyChanged("IsOn");
            }
        }
    }
}
