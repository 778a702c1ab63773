using System.IO;

namespace BelleLix.ViewModels
{
    /// <summary>
    /// The wizard page that picks the floor plan image; the path is the wizard's ImagePath.
    /// </summary>
    public class LoadFloorplanPageViewModel : ImportWizardPageViewModelBase
    {
        private string _floorplanPath;

        public LoadFloorplanPageViewModel(FloorplanImportWizardViewModel owner)
            : base(owner)
        {
        }

        public string FloorplanPath
        {
            get { return _floorplanPath; }
            set
            {
                _floorplanPath = value;
                Owner.ImagePath = value;
            }
        }

        public override string DisplayName
        {
            get { return LocResources.MainWindow.ImportFloorplanCommand; }
        }

        internal override bool IsValid
        {
            get { return File.Exists(FloorplanPath); }
        }
    }
}
