/*
 * A floor plan import wizard page that turns a ruler drawn over the imported image into a scale.
 * The user's real-world length lives in the ActualLength dependency property, whose change
 * callback copies it onto the DrawingCanvas ruler. DrawingCanvas and ScalingImage are set from
 * outside, and until both are set ScalingRatio returns 1.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;

namespace BelleLix.ViewModels
{
    /// <summary>
    /// Represents the floor plan import wizard page that sets the scale of the imported image.
    /// </summary>
    public class FloorplanScalingSettingPageViewModel : ImportWizardPageViewModelBase
    {
        #region private fields
        /// <summary>
        /// Defaults to 1.0. The callback does nothing while the page has no canvas or the canvas
        /// has no ruler yet, so a length set earlier reaches the ruler only through DrawingCanvas's
        /// own stored value.
        /// </summary>
        static readonly DependencyProperty ActualLengthProperty =
            DependencyProperty.Register("ActualLength", typeof(double), typeof(FloorplanScalingSettingPageViewModel),
            new UIPropertyMetadata(1.0, new PropertyChangedCallback((d, e) =>
                {
                    var scalingSettingPageViewModel = d as FloorplanScalingSettingPageViewModel;
                    if (scalingSettingPageViewModel != null && scalingSettingPageViewModel.DrawingCanvas != null && scalingSettingPageViewModel.DrawingCanvas.LineRuler != null)
                    {
                        var lineRuler = scalingSettingPageViewModel.DrawingCanvas.LineRuler;
                        if (lineRuler != null)
                        {
                            lineRuler.LengthValue = (double)e.NewValue;
                        }
                    }
                })));
        #endregion

        public FloorplanScalingSettingPageViewModel(FloorplanImportWizardViewModel owner)
            : base(owner)
        {
        }

        #region internal properties

        internal DrawingCanvas DrawingCanvas
        {
            get; set;
        }

        internal Image ScalingImage
        {
            get; set;
        }

        #endregion

        private double LineLength
        {
            get
            {
                if (this.DrawingCanvas != null)
                {
                    // Once a canvas is set, this expects its ruler to exist, which is only true
                    // after the canvas's Loaded handler has run.
                    return this.DrawingCanvas.LineRuler.Length;
                }

                return 0;
            }
        }

        #region public properties

        public double ScalingRatio
        {
            get
            {
                // A zero ActualLength also returns 1, which keeps the division below from dividing
                // by zero.
                if (ScalingImage == null || DrawingCanvas == null || this.Owner == null || this.ActualLength == 0)
                {
                    return 1;
                }

                // Opens the image file from Owner.ImagePath on every read, just to get its pixel
                // width.
                var bitmap = new BitmapImage(new Uri(Owner.ImagePath));
                // Converts the ruler from screen pixels to image pixels, then divides by the real
                // length. Example: a 100-pixel ruler over an image shown 500 wide whose file is
                // 2000 pixels wide, with ActualLength 4, gives 100 × 4 / 4 = 100 image pixels per
                // length unit.
                var scale = LineLength * (bitmap.PixelWidth / ScalingImage.ActualWidth) / ActualLength;
                return scale;
            }
        }

        public override string DisplayName
        {
            get { return LocResources.MainWindow.ScalingSettingPage; }
        }

        internal override bool IsValid
        {
            // This page never blocks the wizard from moving on.
            get { return true; }
        }

        public Double ActualLength
        {
            get { return (Double)GetValue(ActualLengthProperty); }
            set
            {
                SetValue(ActualLengthProperty, value);
            }
        }

        #endregion
    }
}
