using BelleLix.NetInterface;
using BelleLix.ViewModels;
using DevComponents.WpfDock;

namespace BelleLix
{
    /// <summary>
    /// The help tab: the help pages of the server, with back, forward and index buttons. It is in
    /// namespace BelleLix so that it wins over the LocResources.HelpWindow strings in MainWindow.
    /// </summary>
    public partial class HelpWindow : DockWindow
    {
        public HelpWindow()
        {
            InitializeComponent();
            var viewModel = new HelpViewModel
            {
                Browser = HelpBrowser,
                HelpPageUri = UriHelper.BuildUri(LocResources.HelpWindow.HelpDocument)
            };
            DataContext = viewModel;
            HelpBrowser.Source = viewModel.HelpPageUri;
        }
    }
}
