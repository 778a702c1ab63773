using System.ComponentModel;
using System.Windows.Controls;

namespace BelleLix.HomePresenter3D.Tools
{
    /// <summary>
    /// Vertical slider for the walking camera's tilt in degrees (0 is level); WalkView follows
    /// its Value through PropertyChanged.
    /// </summary>
    public class LookDirectionPanel : Slider, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public LookDirectionPanel()
        {
            Orientation = Orientation.Vertical;
            Minimum = -80;
            Maximum = 80;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("Value"));
        }
    }
}
