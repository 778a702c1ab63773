/*
 * Presents an FjSwitch's group id and on state as bindable dependency properties and records which
 * of them changed. Values copied in by the constructor are not counted as edits. Later changes set
 * a per-field dirty flag and IsDirty, and OnOK pushes only the flagged fields back to the switch.
 */
using System.Windows;
using BelleLix.Wiring.HighVoltage;

namespace BelleLix.Wiring.HomePopup.ViewModels
{
    public class SwitchViewModel : WiringFixtureViewModel
    {
        private readonly FjSwitch _switch;

        #region DependencyProperties

        public int GroupId
        {
            get { return (int)GetValue(GroupIdProperty); }
            set { SetValue(GroupIdProperty, value); }
        }

        public static readonly DependencyProperty GroupIdProperty =
            DependencyProperty.Register("GroupId", typeof(int), typeof(SwitchViewModel), new UIPropertyMetadata(0));

        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        /// <summary>
        /// Owned by SwitchViewModel, so it can share the name IsOn with LightFixtureViewModel's
        /// property without a registration clash.
        /// </summary>
        public static readonly DependencyProperty IsOnProperty =
            DependencyProperty.Register("IsOn", typeof(bool), typeof(SwitchViewModel), new UIPropertyMetadata(false));

        #endregion DependencyProperties

        protected bool GroupIdIsDirty { get; set; }
        protected bool IsOnIsDirty { get; set; }

        public SwitchViewModel(object dataContext, FjSwitch fjSwitch, Window view)
            : base(dataContext, fjSwitch, view)
        {
            _switch = fjSwitch;

            GroupId = _switch.GroupId;
            IsOn = _switch.IsOn;

            GroupIdIsDirty = false;
            IsOnIsDirty = false;

            IsDirty = false;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.Property.Name)
            {
                case "GroupId":
                    GroupIdIsDirty = true;
                    break;
                case "IsOn":
                    IsOnIsDirty = true;
                    break;
                default:
                    // Other properties return here, leaving IsDirty as the base handler left it.
                    return;
            }

            IsDirty = true;
        }

        protected override void OnOK()
        {
            base.OnOK();

            // Unflagged fields are skipped, so values the user never touched are not written back.
            if (GroupIdIsDirty)
                _switch.GroupId = GroupId;
            if (IsOnIsDirty)
                _switch.IsOn = IsOn;
        }
    }
}
