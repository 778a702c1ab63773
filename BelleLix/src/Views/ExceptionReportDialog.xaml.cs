/*
 * Window bound to a new exception report view model created at construction. It closes when its
 * close button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelleLix.Views
{
    /// <summary>
    /// Interaction logic for ExceptionReportDialog.xaml
    /// </summary>
    public partial class ExceptionReportDialog : Window
    {
        ViewModels.ExceptionReportViewModel _viewModel;

         public ExceptionReportDialog()
        {
            InitializeComponent();

            ViewModel = new ViewModels.ExceptionReportViewModel();
        }

        /// <summary>
        /// Replacing the view model also resets DataContext, so bindings follow the new instance.
        /// </summary>
        public ViewModels.ExceptionReportViewModel ViewModel
        {
            get { return _viewModel; }
            set
            {
                _viewModel = value;
                this.DataContext = _viewModel;
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
