/*
 * Dialog window that shows a set of models keyed by integer id and passes them to a view model,
 * which becomes its data context. Closing the window flags the view model as canceled.
 */
using System.Collections.Generic;
using System.Windows;

namespace BelleLix.Views
{
    /// <summary>
    /// Interaction logic for CheckUpdateModelDialog.xaml
    /// </summary>


    public partial class CheckUpdateModelDialog : Window
    {
        ViewModels.CheckUpdateModelViewModel _model;
        Dictionary<int, string> _updateModels;
        /// <summary>
        /// Not set by the constructor, so it stays null until a caller assigns it.
        /// </summary>
        Dictionary<int, string> _originalModels;
        public Dictionary<int, string> UpdateModels
        {
            get { return _updateModels; }
            set { _updateModels = value; }
        }

        public Dictionary<int, string> OriginalModels
        {
            get { return _originalModels; }
            set { _originalModels = value; }
        }

        public ViewModels.CheckUpdateModelViewModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                this.DataContext = _model;
            }
        }

        public CheckUpdateModelDialog(Dictionary<int, string> updateModels)
        {
            InitializeComponent();

            _updateModels = updateModels;

            Model = new ViewModels.CheckUpdateModelViewModel(this, _updateModels);
        }

        private void Window_Closed(object sender, System.EventArgs e)
        {
            // Closed fires however the window is closed, so Canceled is set on every close.
            Model.Canceled = true;
        }
    }
}
