using System.Windows;
using System.Windows.Input;
using BelleLix.HomeModel;
using BelleLix.Utilities;

namespace BelleLix.HomePopup.ViewModels
{
    /// <summary>
    /// Shared OK/Cancel logic for popup view models. Setting DialogResult closes the view and
    /// throws on a window not shown with ShowDialog. Each one is, from its construction on, the
    /// IRule of the popups' range rules.
    /// </summary>
    public abstract class ViewModelBase : DependencyObject, IRule
    {
        private readonly object _mainVM;
        private readonly Window _view;
        private ICommand _okCommand;
        private ICommand _cancelCommand;

        public ViewModelBase(object mainVM, Window view)
        {
            _mainVM = mainVM;
            _view = view;
            NumberRangeRule.IRule = this;
        }

        public object MainVM { get { return _mainVM; } }
        protected Window View { get { return _view; } }

        protected internal bool IsDirty { get; set; }

        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register("ErrorMessage", typeof(string), typeof(ViewModelBase), new UIPropertyMetadata(null));

        /// <summary>
        /// The message of the last failed NumberRangeRule; a value that reaches the view model
        /// clears it.
        /// </summary>
        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property != ErrorMessageProperty)
                ErrorMessage = null;
        }

        public ICommand OKCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    // OK stays disabled until IsDirty is set.
                    _okCommand = new RelayCommand
                    (
                        (obj) =>
                        {
                            // Edits are applied before recording, so the undo step includes them.
                            // Setting DialogResult then closes the popup.
                            OnOK();
                            HomeDesign.Instance.TransactionHistory.Record();
                            View.DialogResult = true;
                        },
                        (obj) => IsDirty
                    );
                }
                return _okCommand;
            }
        }

        protected virtual void OnOK()
        {

        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand
                    (
                        (obj) =>
                        {
                            // The base records no undo step on Cancel.
                            OnCancel();
                            View.DialogResult = false;
                        }
                    );
                }
                return _cancelCommand;
            }
        }

        protected virtual void OnCancel()
        {

        }
    }
}
