/*
 * Shows the server's design list page in an embedded browser, gives the page's script a downloader
 * wrapping the view model, and lets callers ask the page to open its selected design.
 */
using System.Windows;
using BelleLix.NetInterface;
using BelleLix.ViewModels;

namespace BelleLix.Views
{
    /// <summary>
    /// Interaction logic for OnlineDesignsWindow.xaml
    /// </summary>
    public partial class OnlineDesignsWindow
    {
        internal OnlineDesignsWindow(OnlineDesignsViewModel onlineDesignsViewModel)
        {
            InitializeComponent();

            DataContext = onlineDesignsViewModel;
            FileBrowser.Source = UriHelper.BuildUri("client/design/list/");
            // Page script reaches this object through window.external.
            FileBrowser.ObjectForScripting = new OnlineDesignsViewModel.UserDesignDownloader(onlineDesignsViewModel);
        }

        internal void OpenSelectedDesign()
        {
            try
            {
                FileBrowser.InvokeScript("openSelectedDesign", new object[0]);
            }
            catch
            {
                // Any failure of the script call ends here as an error dialog, so callers never
                // see the exception.
                var message = LocResources.MainWindow.FileOpenFailedMessage;
                var title = LocResources.MainWindow.BelleLixMsgTips;
                MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
