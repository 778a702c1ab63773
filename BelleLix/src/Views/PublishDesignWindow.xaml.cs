/*
 * Window whose data context is the online designs view model passed in by a caller in the same
 * assembly. It adds no behavior beyond that binding.
 */
using System.Windows;
using System.Windows.Controls;

using DevComponents.WpfRibbon;
using DevComponents.WpfDock;


namespace BelleLix.Views
{
    /// <summary>
    /// Interaction logic for PublishDesignWindow.xaml
    /// </summary>
    public partial class PublishDesignWindow : AdvWindow
    {
        internal PublishDesignWindow(ViewModels.OnlineDesignsViewModel onlineDesignsViewModel)
        {
            InitializeComponent();

            base.DataContext = onlineDesignsViewModel;
        }
    }
}
