/*
 * Edits a wall surface's color in a popup: the model color is copied into the Color dependency
 * property, any later change to it sets ColorIsDirty and IsDirty, and OnOK writes it to the wall
 * surface only if ColorIsDirty is set.
 */
using System.Windows;
using System.Windows.Media;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    public class WallSurfaceViewModel : ViewModelBase
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color",
                                                                                              typeof(Color),
                                                                                              typeof(WallSurfaceViewModel),
                                                                                              new UIPropertyMetadata(
                                                                                                  Colors.Transparent));
        private readonly WallSurface _wallSurface;
        public WallSurfaceViewModel(object dataContext, WallSurface wallSurface, Window view)
            : base(dataContext, view)
        {
            _wallSurface = wallSurface;
            // Loading a color other than the Transparent default raises OnPropertyChanged, so both
            // dirty flags are cleared afterwards and the popup opens unmodified.
            Color = _wallSurface.Color;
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
            // Only a Color change falls through to set IsDirty; any other property returns first.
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
            // base.OnOK runs before the write-back, and an unchanged color is not assigned to the
            // model here.
            if (ColorIsDirty)
                _wallSurface.Color = Color;
        }
        #endregion
    }
}
