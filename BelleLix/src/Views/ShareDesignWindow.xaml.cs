using DevComponents.WpfRibbon;

namespace BelleLix.Views
{
    /// <summary>
    /// Uploads the design and shares it with the recipients.
    /// </summary>
    public partial class ShareDesignWindow : AdvWindow
    {
        internal ShareDesignWindow(ViewModels.OnlineDesignsViewModel onlineDesignsViewModel)
        {
            InitializeComponent();
            DataContext = onlineDesignsViewModel;
        }
    }
}
