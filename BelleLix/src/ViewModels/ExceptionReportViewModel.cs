using System.ComponentModel;

namespace BelleLix.ViewModels
{
    /// <summary>
    /// The log text the exception report dialog shows; set once the dialog is built.
    /// </summary>
    public class ExceptionReportViewModel : INotifyPropertyChanged
    {
        private string _reportText;

        public string ReportText
        {
            get { return _reportText; }
            set
            {
                _reportText = value;
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("ReportText"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
