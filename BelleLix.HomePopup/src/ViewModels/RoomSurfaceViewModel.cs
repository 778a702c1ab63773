/*
 * Edits a room surface's texture angle and color in a popup: the constructor copies both from the
 * model into dependency properties, OnPropertyChanged flags whichever one the user changes, and
 * OnOK writes back only the flagged values. Per-property dirty flags keep an untouched value from
 * overwriting the model, while IsDirty records that anything changed at all.
 */
using System.Windows;
using System.Windows.Media;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    public class RoomSurfaceViewModel : ViewModelBase
    {
        /// <summary>
        /// The 0.0 default matters because the constructor's assignment raises a change only when
        /// the model angle differs from it.
        /// </summary>
        public static readonly DependencyProperty TextureAngleProperty = DependencyProperty.Register("TextureAngle",
                                                                                                     typeof(double),
                                                                                                     typeof(
                                                                                                         RoomSurfaceViewModel
                                                                                                         ),
                                                                                                     new
                                                                                                         UIPropertyMetadata
                                                                                                         (0.0));

        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color",
                                                                                              typeof(Color),
                                                                                              typeof(RoomSurfaceViewModel),
                                                                                              new UIPropertyMetadata(
                                                                                                  Colors.Transparent));
        private readonly RoomSurface _roomSurface;
        public RoomSurfaceViewModel(object dataContext, RoomSurface roomSurface, Window view)
            : base(dataContext, view)
        {
            _roomSurface = roomSurface;
            // These assignments can fire OnPropertyChanged and set dirty flags, for instance when
            // the model color is anything but Transparent, so the flags are reset below.
            TextureAngle = _roomSurface.TextureAngle;
            Color = _roomSurface.Color;
            TextureAngleIsDirty = false;
            ColorIsDirty = false;
            IsDirty = false;
        }
        public double TextureAngle
        {
            get { return (double)GetValue(TextureAngleProperty); }
            set { SetValue(TextureAngleProperty, value); }
        }
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        /// <summary>
        /// Set by OnPropertyChanged and read by OnOK; the constructor clears it after loading the
        /// model value.
        /// </summary>
        protected bool TextureAngleIsDirty { get; set; }
        protected bool ColorIsDirty { get; set; }

        #region Overrides
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Changes to any other dependency property return early and leave IsDirty untouched.
            switch (e.Property.Name)
            {
                case "TextureAngle":
                    TextureAngleIsDirty = true;
                    break;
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
            // Example: if the user only picked a new color, TextureAngleIsDirty stays false and
            // the model's angle is not reassigned.
            base.OnOK();
            if (TextureAngleIsDirty)
            {
                _roomSurface.TextureAngle = TextureAngle;
            }
            if (ColorIsDirty)
                _roomSurface.Color = Color;
        }
        #endregion
    }
}
