/*
 * Holds a LightFixture's group id and on state as dependency properties for the popup to bind, and
 * tracks which ones the user changed. The constructor copies the fixture's values in and then
 * clears the dirty flags that this copying raised. OnPropertyChanged marks a field dirty on each
 * later change, and OnOK writes back only the dirty fields.
 */
using System.Windows;
using BelleLix.Wiring.HighVoltage;

namespace BelleLix.Wiring.HomePopup.ViewModels
{
    public class LightFixtureViewModel : WiringFixtureViewModel
    {
        private readonly LightFixture _lightFixture;

        #region DependencyProperties

        public int GroupId
        {
            get { return (int)GetValue(GroupIdProperty); }
            set { SetValue(GroupIdProperty, value); }
        }

        public static readonly DependencyProperty GroupIdProperty =
            DependencyProperty.Register("GroupId", typeof(int), typeof(LightFixtureViewModel), new UIPropertyMetadata(0));

        public bool IsOn
        {
            get { return (bool)GetValue(IsOnProperty); }
            set { SetValue(IsOnProperty, value); }
        }

        public static readonly DependencyProperty IsOnProperty =
            DependencyProperty.Register("IsOn", typeof(bool), typeof(LightFixtureViewModel), new UIPropertyMetadata(false));

        #endregion DependencyProperties

        protected bool GroupIdIsDirty { get; set; }
        protected bool IsOnIsDirty { get; set; }

        public LightFixtureViewModel(object dataContext, LightFixture lightFixture, Window view)
            : base(dataContext, lightFixture, view)
        {
            _lightFixture = lightFixture;

            GroupId = _lightFixture.GroupId;
            IsOn = _lightFixture.IsOn;

            // Copying a nonzero GroupId such as 3 over the default 0 raises OnPropertyChanged and
            // sets its flag, so both flags and IsDirty are cleared here, after loading.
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
                    return;
            }

            IsDirty = true;
        }

        protected override void OnOK()
        {
            base.OnOK();

            if (GroupIdIsDirty)
                _lightFixture.GroupId = GroupId;
            // A value changed and then changed back, such as IsOn going false, true, false, stays
            // dirty and is still written.
            if (IsOnIsDirty)
                _lightFixture.IsOn = IsOn;
        }
    }
}
