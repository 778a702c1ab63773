/*
 * Wizard page for choosing the floor plan image file; the path is a dependency property whose
 * change callback copies each new value into the owner's ImagePath.
 */
using System.IO;
using System.Windows;

namespace BelleLix.ViewModels
{
    /// <summary>
    /// The wizard page that picks the floor plan image; the path is the wizard's ImagePath.
    /// </summary>
    public class LoadFloorplanPageViewModel : ImportWizardPageViewModelBase
    {
        public static readonly DependencyProperty FloorplanPathProperty = DependencyProperty.Register("FloorplanPath",
            typeof(string), typeof(LoadFloorplanPageViewModel),
            new UIPropertyMetadata(null, (d, e) => ((LoadFloorplanPageViewModel)d).Owner.ImagePath = (string)e.NewValue));

        public LoadFloorplanPageViewModel(FloorplanImportWizardViewModel owner)
            : base(owner)
        {
        }

        public string FloorplanPath
        {
            get { return (string)GetValue(FloorplanPathProperty); }
            set { SetValue(FloorplanPathProperty, value); }
        }

        public override string DisplayName
        {
            get { return LocResources.MainWindow.ImportFloorplanCommand; }
        }

        internal override bool IsValid
        {
            // File.Exists returns false for a null, empty or directory path, so an unset path
            // makes the page invalid.
            get { return File.Exists(FloorplanPath); }
        }
    }
}
