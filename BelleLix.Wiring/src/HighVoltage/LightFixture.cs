/*
 * Light fixture: a high-voltage outlet with a group number and an on/off state. Changes to the
 * state raise a property-changed notification, and the fixture starts at elevation zero instead of
 * the outlet default.
 */
using System;
using BelleLix.HomeModel;
using System.Windows.Media.Media3D;

namespace BelleLix.Wiring.HighVoltage
{
    [Serializable]
    [ProductClassPath("/Product/WiringFixture/Outlet/HighVoltageOutlet/LightFixture")]
    public class LightFixture : HighVoltageOutlet
    {
        private static Type[] _parentsAllowed = { typeof(RoomSurface), typeof(Ceiling), typeof(TemporaryContainer) };

        public LightFixture(int productId) 
            : base(productId)
        {
            // Every new fixture starts in group 1 and switched off.
            GroupId = 1;
            this.IsOn = false;
        }


        public int GroupId
        {
            get;
            set;
        }

        private bool _isOn;
        public virtual bool IsOn
        {
            get { return this._isOn; }
            set
            {
                this._isOn = value;
                // The notification fires on every set, even when the value does not change.
                NotifyPropertyChanged("IsOn");
            }
        }
        
        /// <summary>
        /// Overrides Outlet's 0.3 default, so a light starts at elevation 0.
        /// </summary>
        public override double InitialElevation
        {
            get
            {
                return 0;
            }
        }
    }
}
