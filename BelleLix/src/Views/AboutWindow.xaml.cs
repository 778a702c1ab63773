/*
 * An About dialog whose bindings read an AboutViewModel. The VM setter also sets DataContext, so
 * replacing the view model rebinds the window. The button closes the dialog, and the hyperlink's
 * address is opened outside the app.
 */
using System.Diagnostics;
using System.Windows ;
using System.Windows.Navigation;
using DevComponents.WpfRibbon;
using BelleLix.ViewModels;

namespace BelleLix.Views
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : AdvWindow
    {
        private AboutViewModel _vm;

        #region Constructors (1)
        public AboutWindow()
        {
            InitializeComponent();
            VM = new AboutViewModel();
        }
        #endregion

        #region Public Properties (1)
        public AboutViewModel VM
        {
            get { return this._vm; }
            set
            {
                this._vm = value;
                this.DataContext = this._vm;
            }
        }
        #endregion

        #region Private Methods (2)
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        private void ProductHomepageHyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            string hyperlink = this.ProductHomepageHyperlink.NavigateUri.ToString();
            // The target is read from the hyperlink's own NavigateUri and passed to Process.Start.
            // Setting e.Handled afterwards stops the Hyperlink from also trying to navigate inside
            // the window.
            Process.Start(new ProcessStartInfo(hyperlink));
            e.Handled = true;
        }
        #endregion
    }
}
