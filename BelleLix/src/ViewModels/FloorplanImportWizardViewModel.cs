using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using BelleLix.Utilities;
using System.Windows.Controls;
using BelleLix.Views;

namespace BelleLix.ViewModels
{
    /// <summary>
    /// Two-page wizard: the first page loads the floorplan and the second sets its scale.
    /// ScalingRatio is only filled when the user finishes on the last page.
    /// </summary>
    public class FloorplanImportWizardViewModel : INotifyPropertyChanged
    {
        #region Properties

        public double ScalingRatio { get; set; }
        public string ImagePath { get; set; }
        public double ImageOpacity { get; set; }

        private RelayCommand _movePreviousCommand;
        private RelayCommand _moveNextCommand;
        private RelayCommand _cancelCommand;
        private ImportWizardPageViewModelBase _currentPage;
        private ReadOnlyCollection<ImportWizardPageViewModelBase> _pages;
        private readonly Window _host;
        #endregion // Properties

        #region Constructor

        public FloorplanImportWizardViewModel(Window host)
        {
            _host = host;
            // Reading Pages creates both pages, so the wizard always starts on the load page.
            CurrentPage = Pages[0];
        }

        #endregion // Constructor

        #region Public Interface

        #region CurrentPage

        /// <summary>
        /// Returns the ViewModel for the current page in the workflow.
        /// </summary>
        public ImportWizardPageViewModelBase CurrentPage
        {
            get { return _currentPage; }
            set
            {
                // Re-assigning the same page is ignored, so IsCurrentPage is not toggled off and
                // back on.
                if (value == _currentPage)
                    return;

                if (_currentPage != null)
                {
                    // note that current page is no longer being viewed
                    _currentPage.IsCurrentPage = false;
                }

                _currentPage = value;

                if (_currentPage != null)
                {
                    // inform the current page that it is being viewed
                    _currentPage.IsCurrentPage = true;
                }

                // when the current page changes, we need to update navigation commands
                this.OnPropertyChanged("CurrentPage");
                // IsOnLastPage is derived from CurrentPage, so it has to be raised together with
                // it.
                this.OnPropertyChanged("IsOnLastPage");
            }
        }

        #endregion // CurrentPage

        /// <summary>
        /// Returns a read-only collection of ViewModels for the pages in the workflow.
        /// </summary>
        public ReadOnlyCollection<ImportWizardPageViewModelBase> Pages
        {
            get
            {
                if (_pages == null)
                    this.CreatePages();

                return _pages;
            }
        }

        #region Create Workflow Pages

        /// <summary>
        /// Creates all the pages used in the workflow as ViewModel instances.
        /// </summary>
        private void CreatePages()
        {
            LoadFloorplanPageViewModel loadPage = new LoadFloorplanPageViewModel(this);
            FloorplanScalingSettingPageViewModel scalingPage = new FloorplanScalingSettingPageViewModel(this);

            // The order matters: other code takes Pages[0] as the load page and Pages[1] as the
            // scaling page.
            _pages = new ReadOnlyCollection<ImportWizardPageViewModelBase>(
                new ImportWizardPageViewModelBase[] 
                {
                    loadPage,
                    scalingPage
                });
        }

        #endregion // Create Workflow Pages

        /// <summary>
        /// Returns the index of the current page within the workflow,
        /// or -1 if no current page is set.
        /// </summary>
        private int CurrentPageIndex
        {
            get
            {
                if (this.CurrentPage == null)
                    return -1;

                // IndexOf gives -1 for a page that is not in Pages.
                return this.Pages.IndexOf(this.CurrentPage);
            }
        }

        #region CancelCommand

        /// <summary>
        /// Returns the command that when invoked causes the CancelWizard method to be called.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(parameter => this.CancelWizard())); }
        }

        internal void CancelWizard()
        {
            _host.Close();
        }

        #endregion // CancelCommand

        #region MovePreviousCommand

        /// <summary>
        /// Returns the command that when invoked attempts to move the workflow to the previous page.
        /// </summary>
        public ICommand MovePreviousCommand
        {
            get
            {
                return _movePreviousCommand ?? (_movePreviousCommand = new RelayCommand(
                    parameter => this.MoveToPreviousPage(),
                    parameter => this.CanMoveToPreviousPage
                    ));
            }
        }

        /// <summary>
        /// Returns true if the user can move to the previous page.
        /// </summary>
        private bool CanMoveToPreviousPage
        {
            // False both on the first page (index 0) and when no page is set (index -1).
            get { return 0 < this.CurrentPageIndex; }
        }

        private void MoveToPreviousPage()
        {
            if (this.CanMoveToPreviousPage)
                this.CurrentPage = this.Pages[this.CurrentPageIndex - 1];
        }

        #endregion // MovePreviousCommand

        #region MoveNextCommand

        /// <summary>
        /// Returns the command that when invoked attempts to move the workflow to the next page.
        /// </summary>
        public ICommand MoveNextCommand
        {
            get
            {
                return _moveNextCommand ?? (_moveNextCommand = new RelayCommand(
                    parameter => this.MoveToNextPage(),
                    parameter => this.CanMoveToNextPage
                    ));
            }
        }

        /// <summary>
        /// Returns true if the user can move to the next page.
        /// </summary>
        private bool CanMoveToNextPage
        {
            get
            {
                // Pages is never null here because the getter creates it. Next stays disabled on
                // every page until the load page has a floorplan path.
                if (Pages != null)
                {
                    var loadFloorplanPage = this.Pages[0] as LoadFloorplanPageViewModel;
                    if (loadFloorplanPage == null || String.IsNullOrEmpty(loadFloorplanPage.FloorplanPath))
                        return false;
                }
                return this.CurrentPage != null && this.CurrentPage.IsValid;
            }
        }

        /// <summary>
        /// Moves to the next page in the workflow.
        /// </summary>
        internal void MoveToNextPage()
        {
            if (this.CanMoveToNextPage)
            {
                // With 2 pages, index 0 moves to the scaling page and index 1 finishes the wizard.
                if (this.CurrentPageIndex < this.Pages.Count - 1)
                {
                    this.CurrentPage = this.Pages[this.CurrentPageIndex + 1];
                }
                else
                {
                    // The host must be shown with ShowDialog, because setting DialogResult
                    // otherwise throws. The ratio is copied before control returns to the
                    // ShowDialog caller.
                    _host.DialogResult = true;
                    var scalingPage = this.Pages[1] as FloorplanScalingSettingPageViewModel;
                    ScalingRatio = scalingPage.ScalingRatio;
                    _host.Close();
                }
            }
        }

        /// <summary>
        /// Returns true if the current page is the last page.
        /// </summary>
        public bool IsOnLastPage
        {
            // With no current page the index is -1, which never equals Count - 1, so this is
            // false.
            get { return this.CurrentPageIndex == this.Pages.Count - 1; }
        }

        #endregion

        #endregion // Public Interface

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised when a public property of this object is set.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has been changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first so that an unsubscribe between the null check and the
            // call cannot cause a null call.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // INotifyPropertyChanged Members
    }
}
