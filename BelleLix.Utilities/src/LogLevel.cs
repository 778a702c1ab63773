namespace BelleLix.Utilities
{
    /// <summary>
    /// Severity of a log line; the order matters, since levels are compared with >=.
    /// </summary>
    public enum LogLevel
    {
        Notice,
        Warning,
        Error
    }
}
