/*
 * Hands the page's drawing canvas and image to its view model once loaded, and shows the model's
 * actual length on the canvas.
 */
using System.Windows;
using System.Windows.Controls;
using BelleLix.ViewModels;

namespace BelleLix.Views
{
    /// <summary>
    /// Interaction logic for FloorplanScalingSettingPageView.xaml
    /// </summary>
    public partial class FloorplanScalingSettingPageView : UserControl
    {
        public FloorplanScalingSettingPageView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ScalingPage_Loaded);
        }

        /// <summary>
        /// Waits for Loaded so DataContext and named elements are set; any other DataContext type
        /// leaves the page unwired.
        /// </summary>
        private void ScalingPage_Loaded(object sender, RoutedEventArgs e)
        {
            var viewModel = this.DataContext as FloorplanScalingSettingPageViewModel;
            if (viewModel == null)
                return;

            viewModel.DrawingCanvas = drawingCanvas;
            viewModel.ScalingImage = imageToShow;
            if (viewModel.DrawingCanvas != null)
                viewModel.DrawingCanvas.UpdateLengthValue(viewModel.ActualLength);
        }
    }
}
