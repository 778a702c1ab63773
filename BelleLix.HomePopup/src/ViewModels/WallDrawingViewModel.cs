using System.Windows;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    /// <summary>
    /// The settings of the wall being drawn: angle snap and length mode. The drawing tool sets them
    /// before the popup shows and reads them back after OK; OK confirms them as they are, so it is
    /// always enabled, and Cancel ends the drawing.
    /// </summary>
    public class WallDrawingViewModel : ViewModelBase
    {
        public static readonly DependencyProperty IsAngleSnapProperty =
            DependencyProperty.Register("IsAngleSnap", typeof(bool), typeof(WallDrawingViewModel), new UIPropertyMetadata(false));

        public static readonly DependencyProperty WallLengthModeProperty =
            DependencyProperty.Register("WallLengthMode", typeof(WallLengthMode), typeof(WallDrawingViewModel), new UIPropertyMetadata(WallLengthMode.StartLocked));

        private static readonly WallLengthMode[] _wallLengthModes = { WallLengthMode.StartLocked, WallLengthMode.Fixed };

        public WallDrawingViewModel(object mainVM, Wall wall, Window view)
            : base(mainVM, view)
        {
            IsDirty = true;
        }

        public WallLengthMode[] WallLengthModes { get { return _wallLengthModes; } }

        public bool IsAngleSnap
        {
            get { return (bool)GetValue(IsAngleSnapProperty); }
            set { SetValue(IsAngleSnapProperty, value); }
        }

        public WallLengthMode WallLengthMode
        {
            get { return (WallLengthMode)GetValue(WallLengthModeProperty); }
            set { SetValue(WallLengthModeProperty, value); }
        }
    }
}
