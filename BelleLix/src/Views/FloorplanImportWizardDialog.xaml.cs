/*
 * Hosts a floorplan import wizard whose view model receives this window and serves as its data
 * context. The minimize and maximize buttons are hidden once the native window handle exists.
 */
using System.Windows;

using BelleLix.Utilities;

namespace BelleLix.Views
{
    public partial class FloorplanImportWizardDialog : Window
    {
        private readonly ViewModels.FloorplanImportWizardViewModel _wizardViewModel;

        public FloorplanImportWizardDialog()
        {
            InitializeComponent();

            SourceInitialized += (x, y) => BelleLix.Utilities.WinApi.HideMinimizeAndMaximizeButtons(this);

            _wizardViewModel = new BelleLix.ViewModels.FloorplanImportWizardViewModel(this);
            this.DataContext = _wizardViewModel;
        }
    }
}
