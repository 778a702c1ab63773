/*
 * Code-behind for a floorplan-loading page. The click handler builds a localized image-type
 * filter, shows an open-file dialog, and passes the chosen path to the page's view model through
 * its FloorplanPath property. If the DataContext is not a LoadFloorplanPageViewModel, the
 * selection is silently dropped.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

using BelleLix.ViewModels;

namespace BelleLix.Views
{
    /// <summary>
    /// Interaction logic for LoadFloorplanPageView.xaml
    /// </summary>
    public partial class LoadFloorplanPageView : UserControl
    {
        private void OnLoadFloorplanClick(object sender, RoutedEventArgs e)
        {
            // The filter alternates display text and pattern segments separated by "|", giving
            // JPEG, PNG and BMP pairs; the final pattern has no trailing bar, which would
            // otherwise leave an unpaired empty segment.
            StringBuilder filterStringBuilder = new StringBuilder();
            string jpgImageFilter = LocResources.MainWindow.JPGImageFilter;
            string s = string.Format("{0}(*.jpg, *.jpeg)", jpgImageFilter);
            filterStringBuilder.Append(s);
            filterStringBuilder.Append("|*.jpg;*.jpeg|");
            string pngImageFilter = LocResources.MainWindow.PNGImageFilter;
            s = string.Format("{0}(*.png)", pngImageFilter);
            filterStringBuilder.Append(s);
            filterStringBuilder.Append("|*.png|");
            string bmpImageFilter = LocResources.MainWindow.BMPImageFilter;
            s = string.Format("{0}(*.bmp)", bmpImageFilter);
            filterStringBuilder.Append(s);
            filterStringBuilder.Append("|*.bmp");

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = filterStringBuilder.ToString();
            bool? ret = dlg.ShowDialog();

            // ShowDialog returns a nullable bool, so only an explicit true counts as a picked
            // file; false or null leaves the current path untouched.
            if (ret == true)
            {
                LoadFloorplanPageViewModel viewModel = this.DataContext as LoadFloorplanPageViewModel;
                if (viewModel == null)
                {
                    return;
                }

                viewModel.FloorplanPath = dlg.FileName;
            }

            return;
        }

        public LoadFloorplanPageView()
        {
            InitializeComponent();
        }
    }
}
