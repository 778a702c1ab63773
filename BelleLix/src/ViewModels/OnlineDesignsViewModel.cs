/*
 * Backs the online design dialogs: it checks login status, opens a modal management, share or
 * publish window bound to itself, and uploads the current plan with the title, description,
 * recipients and public flag held in its dependency properties. Each Show method clears
 * _lastUploadingIsSuccessful, blocks in ShowDialog, and then returns the flag, which only
 * CloseCommand sets from its CloseWhen argument while the dialog is open. UploadDesign saves the
 * plan and a snapshot to a temporary file, uploads the design, then uploads the snapshot. The
 * COM-visible UserDesignDownloader lets the page select a design or open one by url.
 */
using System;
using System.Windows.Input;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using BelleLix.Utilities;
using BelleLix.Views;
using System.Windows.Forms;
using System.IO;
using BelleLix.NetInterface.NetOperators;
using BelleLix;
using BelleLix.NetInterface;
using LocResources = BelleLix.LocResources;

namespace BelleLix.ViewModels
{
    public class OnlineDesignsViewModel : DependencyObject
    {
        /// <summary>
        /// Registered as dependency properties so the dialogs can bind to them; DesignList defaults
        /// to null, the strings to empty and Public to false.
        /// </summary>
        private static readonly DependencyProperty DesignListProperty = DependencyProperty.Register("DesignList", typeof(List<DesignOperator>), typeof(OnlineDesignsViewModel), new UIPropertyMetadata(null));
        private static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(OnlineDesignsViewModel), new UIPropertyMetadata(String.Empty));
        private static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(OnlineDesignsViewModel), new UIPropertyMetadata(String.Empty));
        private static readonly DependencyProperty PublicProperty = DependencyProperty.Register("Public", typeof(bool), typeof(OnlineDesignsViewModel), new UIPropertyMetadata(false));
        private static readonly DependencyProperty RecipientsProperty = DependencyProperty.Register("Recipients", typeof(string), typeof(OnlineDesignsViewModel), new UIPropertyMetadata(String.Empty));
        /// <summary>
        /// Cleared as each dialog opens and set by CloseCommand, so a dialog closed any other way
        /// reports no upload.
        /// </summary>
        private bool _lastUploadingIsSuccessful;

        /// <summary>
        /// Supplies the dialog owner (View), file loading and saving, and receives the title and
        /// description on every close.
        /// </summary>
        private MainViewModel _mainViewModel;
        /// <summary>
        /// Set only while a Show method's ShowDialog is running and null otherwise; OpenCommand and
        /// CloseCommand act on it.
        /// </summary>
        private Window _currentWindow;
        private ICommand _uploadDesignCommand;
        private ICommand _openCommand;
        private ICommand _closeCommand;

        public OnlineDesignsViewModel(MainViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
        }

        public MainViewModel MainViewModel
        {
            get { return _mainViewModel; }
            set { _mainViewModel = value; }
        }

        public List<DesignOperator> DesignList
        {
            get { return (List<DesignOperator>)GetValue(DesignListProperty); }
            set { SetValue(DesignListProperty, value); }
        }
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }
        public bool Public
        {
            get { return (bool)GetValue(PublicProperty); }
            set { SetValue(PublicProperty, value); }
        }
        public string Recipients
        {
            get { return (string)GetValue(RecipientsProperty); }
            set { SetValue(RecipientsProperty, value); }
        }

        /// <summary>
        /// A design with no local FilePath is downloaded first; a failed download is logged and
        /// nothing is loaded. Any exception while loading shows the load-failure message instead of
        /// propagating, so Open still goes on to close the dialog.
        /// </summary>
        private void OpenOnlineDesign(DesignOperator dop)
        {
            if (dop == null || _mainViewModel == null || _mainViewModel.View == null)
                return;
            if (String.IsNullOrEmpty(dop.FilePath) && !dop.Download())
            {
                Log.Warning("Failed to download file {0}.", dop.Url);
                return;
            }
            try
            {
                _mainViewModel.FileLoad(dop.FilePath);
                _mainViewModel.DesignTitle = dop.Title;
                _mainViewModel.UpdateTitle();
            }
            catch
            {
                MessageBoxes.OnLoadFileFailed();
            }
        }

        public bool UploadDesign()
        {
            if (!this.CheckNetwork())
            {
                return false;
            }
            // With no title the user must pick one in the management dialog, so the result is that
            // dialog's upload outcome.
            if (String.IsNullOrEmpty(Title))
            {
                this.ShowManagementWindow();
                return _lastUploadingIsSuccessful;
            }

            string tempPlanFileName = FileHelper.GetRandomFileNameIn(AppFolders.Temp);
            Stream snapshotStream = _mainViewModel.FileSaveWithSnapshot(tempPlanFileName);
            try
            {
                // The main view model takes the title and description before the upload, so they
                // stay even if the upload fails.
                _mainViewModel.DesignTitle = Title;
                _mainViewModel.Description = Description;
                var designOperator = DesignOperator.Create(Title, Description, tempPlanFileName);

                var result = designOperator.Upload(Recipients, Public);
                // Unknown recipients are reported only when the first name is non-empty, joined by
                // a comma and a line break.
                if (result.DidSucceed && result.UsersNotFound != null && result.UsersNotFound.Length > 0 && !String.IsNullOrEmpty(result.UsersNotFound[0]))
                {
                    System.Windows.Forms.MessageBox.Show(LocResources.MainWindow.NotResister + String.Join(", \n", result.UsersNotFound));
                }
                // Success needs both a successful design upload and a snapshot stream; a design
                // upload with a null snapshot still returns false and keeps Recipients.
                if (result.DidSucceed && snapshotStream != null)
                {
                    designOperator.UploadSnapshot(snapshotStream);
                    Recipients = String.Empty; // Clean the recipient list if design uploaded
                    return true; // true only if uploading is successful
                }

                return false;
            }
            finally
            {
                // Runs on every path, including exceptions from the upload calls.
                if (snapshotStream != null)
                {
                    snapshotStream.Dispose();
                }
            }
        }

        private bool CheckNetwork()
        {
            // Login status stands in for network availability: when not logged in, an information
            // box is shown and every caller stops.
            if (!NetOperator.CheckLoginStatus())
            {
                string caption = LocResources.MainWindow.NetworkUnavailableTitle;
                string message = LocResources.MainWindow.NetworkUnavailableMessage;
                System.Windows.MessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return false;
            }
            return true;
        }

        public bool ShowManagementWindow()
        {
            if (!this.CheckNetwork())
            {
                return false;
            }
            _lastUploadingIsSuccessful = false;
            _currentWindow = new OnlineDesignsWindow(this);
            _currentWindow.Owner = (Window)this.MainViewModel.View;
            // Blocks until the window closes; commands run inside it set
            // _lastUploadingIsSuccessful, which is read just after.
            _currentWindow.ShowDialog();
            _currentWindow = null;
            return _lastUploadingIsSuccessful;
        }

        public bool ShowShareWindow()
        {
            if (!this.CheckNetwork())
            {
                return false;
            }
            _lastUploadingIsSuccessful = false;
            _currentWindow = new ShareDesignWindow(this);
            _currentWindow.Owner = (Window)this.MainViewModel.View;
            _currentWindow.ShowDialog();
            _currentWindow = null;
            return _lastUploadingIsSuccessful;
        }

        public bool ShowPublishWindow()
        {
            if (!this.CheckNetwork())
            {
                return false;
            }
            _lastUploadingIsSuccessful = false;
            // Unlike the other two dialogs, no Owner is assigned to this window.
            _currentWindow = new PublishDesignWindow(this);
            _currentWindow.ShowDialog();
            _currentWindow = null;
            return _lastUploadingIsSuccessful;
        }

        public ICommand UploadDesignCommand
        {
            get
            {
                // Closes the dialog with the upload outcome, which is how
                // _lastUploadingIsSuccessful is set for the Show method's return value.
                // Only with a title: without one, UploadDesign would open a second management
                // dialog over this one.
                return _uploadDesignCommand = _uploadDesignCommand ?? new RelayCommand(param => CloseCommand.Execute(UploadDesign() ? CloseWhen.DesignUploaded : CloseWhen.DesignFailedToUpload),
                    param => !String.IsNullOrEmpty(Title));
            }
        }

        public ICommand OpenCommand
        {
            // Does something only in the management dialog; in the share or publish dialog the
            // cast gives null and the command returns.
            get
            {
                return _openCommand = _openCommand ?? new RelayCommand(param => {
                    var window = _currentWindow as OnlineDesignsWindow;
                    if (window == null)
                        return;
                    window.OpenSelectedDesign();
                });
            }
        }

        public ICommand CloseCommand
        {
            get
            {
                // A CloseWhen other than DesignOpening sets the flag, e.g. DesignUploaded gives
                // true and DesignFailedToUpload false; DesignOpening or any other parameter leaves
                // it as it was.
                return _closeCommand = _closeCommand ?? new RelayCommand(param =>
                {
                    if (param is CloseWhen && (CloseWhen)param != CloseWhen.DesignOpening)
                    {
                        _lastUploadingIsSuccessful = (CloseWhen)param == CloseWhen.DesignUploaded;
                    }
                    _mainViewModel.DesignTitle = Title;
                    _mainViewModel.Description = Description;
                    _currentWindow.Close();
                });
            }
        }

        private enum CloseWhen
        {
            DesignOpening, DesignUploaded, DesignFailedToUpload
        }

        /// <summary>
        /// Keeps one DesignOperator between calls: Select replaces it with one built from a title
        /// and description, and Open gives it a url and opens it, so the selected title reaches the
        /// main view model.
        /// </summary>
        [System.Runtime.InteropServices.ComVisible(true)]
        public class UserDesignDownloader
        {
            private OnlineDesignsViewModel _vm;
            /// <summary>
            /// Created up front so Open works even before any Select.
            /// </summary>
            private DesignOperator _operator = new DesignOperator();
            internal UserDesignDownloader(OnlineDesignsViewModel onlineDesignsViewModel)
            {
                _vm = onlineDesignsViewModel;
            }
            // The page may call from the browser's own thread: both run on the view model's.
            public void Open(string url)
            {
                _vm.Dispatcher.Invoke(new Action(() => {
                _operator.Url = url;
                _vm.OpenOnlineDesign(_operator);
                // The dialog closes after the open attempt whether or not it loaded, leaving the
                // upload flag untouched.
                _vm.CloseCommand.Execute(CloseWhen.DesignOpening);
                }));
            }
            public void Select(string title, string description)
            {
                _vm.Dispatcher.Invoke(new Action(() => {
                _operator = DesignOperator.Create(title, description);
                // Setting Title also lets UploadDesignCommand run.
                _vm.Title = title;
                _vm.Description = description;
                }));
            }
        }
    }
}
