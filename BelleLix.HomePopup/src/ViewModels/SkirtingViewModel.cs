/*
 * Edits a skirting's color in a popup: the constructor loads the model color into the Color
 * dependency property, OnPropertyChanged marks it changed, and OnOK copies it back to the skirting
 * only when it was changed.
 */
using System.Windows;
using System.Windows.Media;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    public class SkirtingViewModel : ViewModelBase
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color",
                                                                                              typeof(Color),
                                                                                              typeof(SkirtingViewModel),
                                                                                              new UIPropertyMetadata(
                                                                                                  Colors.Transparent));
        private readonly Skirting _skirting;
        public SkirtingViewModel(object dataContext, Skirting skirting, Window view)
            : base(dataContext, view)
        {
            _skirting = skirting;
            // Unless the model color is Transparent, this assignment raises OnPropertyChanged and
            // sets the dirty flags, which the next two lines clear.
            Color = _skirting.Color;
            ColorIsDirty = false;
            IsDirty = false;
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        protected bool ColorIsDirty { get; set; }

        #region Overrides
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Only Color counts; other properties return before IsDirty is set.
            switch (e.Property.Name)
            {
                case "Color":
                    ColorIsDirty = true;
                    break;
                default:
                    return;
            }
            IsDirty = true;
        }
        protected override void OnOK()
        {
            base.OnOK();
            // Skipping the write when unchanged leaves the skirting's own color in place.
            if (ColorIsDirty)
                _skirting.Color = Color;
        }
        #endregion
    }
}
