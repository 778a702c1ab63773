namespace BelleLix.ViewModels
{
    /// <summary>
    /// Whether the crash report is sent when the crash dialog closes.
    /// </summary>
    public class UnhandledExceptionViewModel
    {
        public bool SendReport { get; set; }
    }
}
