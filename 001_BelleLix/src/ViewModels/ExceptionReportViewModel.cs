namespace BelleLix.ViewModels
{
    /// <summary>
    /// The log text the exception report dialog shows.
    /// </summary>
    public class ExceptionReportViewModel
    {
        public string ReportText { get; set; }
    }
}
