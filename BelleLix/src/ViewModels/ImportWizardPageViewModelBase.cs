/*
 * Base of each import wizard page: the owning wizard is fixed at construction, and subclasses
 * supply the page's display name and an internal check of whether its input is valid.
 */
using System.Windows;

namespace BelleLix.ViewModels
{
    /// <summary>
    /// A page of the floor plan import wizard.
    /// </summary>
    public abstract class ImportWizardPageViewModelBase : DependencyObject
    {
        protected ImportWizardPageViewModelBase(FloorplanImportWizardViewModel owner)
        {
            Owner = owner;
        }

        public FloorplanImportWizardViewModel Owner { get; private set; }

        public bool IsCurrentPage { get; set; }

        public abstract string DisplayName { get; }

        internal abstract bool IsValid { get; }
    }
}
