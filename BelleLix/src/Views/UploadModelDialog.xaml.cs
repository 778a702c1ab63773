/*
 * Dialog for choosing a model file to upload. The browse button opens a file picker filtered to
 * .fpmf files and stores the chosen path in the view model, and OK closes the dialog with a true
 * result.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;


namespace BelleLix.Views
{
    public partial class UploadModelDialog : Window
    {
        readonly ViewModels.UploadModelViewModel _vm = new BelleLix.ViewModels.UploadModelViewModel();

        public UploadModelDialog()
        {
            InitializeComponent();

            this.DataContext = _vm;
        }

        public ViewModels.UploadModelViewModel VM
        {
            get { return _vm; }
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.DefaultExt = "fpmf";
            dlg.Filter = "(*.fpmf)|*.fpmf";
            dlg.Title = "上传模型";
            dlg.ValidateNames = true;

            // Pre-fills the picker with the current path. Cancelling leaves the view model's
            // FileName unchanged.
            dlg.FileName = _vm.FileName;

            bool result = dlg.ShowDialog().GetValueOrDefault();

            if (!result)
            {
                return;
            }

            _vm.FileName = dlg.FileName;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
