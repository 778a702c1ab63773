/*
 * Keeps one process-wide log backed by a temporary file, reached through the lazily created
 * Current instance. The static Notice, Warning, Error and Assert methods all route through that
 * instance to WriteToFile. WriteToFile appends a line under a shared lock and flushes only for
 * messages at or above the static Level. ReadAll flushes the writer and rereads the whole file,
 * while Close and Dispose drop the writer. After that, writes are silently ignored until
 * CloseAndClean discards the instance so that the next access starts a new file.
 */
namespace BelleLix.Utilities
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

    public class Log : IDisposable
    {
        #region Main Function
        private FileInfo _logFile;
        private FileStream _logStream;
        private StreamWriter _logWriter;

        /// <summary>
        /// One lock guards both singleton creation and every use of the writer.
        /// </summary>
        private static readonly object _syncRoot = new object();
        /// <summary>
        /// Volatile, so the unlocked first check in Current sees an instance that another thread
        /// has fully constructed and published.
        /// </summary>
        private static volatile Log _current = null;

        static Log()
        {
            // Warning is the starting threshold for both flushing and recording assertions.
            Level = LogLevel.Warning;
        }

        private Log()
        {
            if (_logFile == null)
            {
                // GetTempFileName creates an empty file with a unique name, so opening it in
                // Append mode starts at length zero.
                string filePath = Path.GetTempFileName();
                _logFile = new FileInfo(filePath);
            }

            if (_logStream == null)
            {
                // FileShare.Read lets ReadAll open a second handle for reading while this write
                // handle stays open.
                _logStream = _logFile.Open(FileMode.Append, FileAccess.Write, FileShare.Read);
            }

            if (_logWriter == null)
            {
                // The 1024-character buffer holds lines below Level until it fills, a later
                // flushing write occurs, ReadAll runs or the writer is disposed.
                _logWriter = new StreamWriter(_logStream, Encoding.UTF8, 1024);
            }
        }
        #endregion

        public static void CloseAndClean()
        {
            // Reading Current here creates a log first if none exists, then closes it and deletes
            // its file. Clearing _current makes the next Current access create a new temp file.
            Current.Close(true);
            _current = null;
        }


        public static Log Current
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once an instance exists.
                // The inner test stops two threads that both saw null from each creating a log.
                if (_current == null)
                {
                    lock (_syncRoot)
                    {
                        if (_current == null)
                        {
                            _current = new Log();
                        }
                    }
                }

                return _current;
            }
        }

        public static LogLevel Level { get; set; }

        public static void Notice(string formatString, params object[] values)
        {
            Current.WriteLog(LogLevel.Notice, formatString, values);
        }

        public static void Warning(string formatString, params object[] values)
        {
            Current.WriteLog(LogLevel.Warning, formatString, values);
        }

        public static void Error(string formatString, params object[] values)
        {
            Current.WriteLog(LogLevel.Error, formatString, values);
        }

        public static void Assert(bool expression, string message)
        {
            Current.LogAssertion(LogLevel.Error, expression, message);
        }


        private void LogAssertion(LogLevel level, bool expression, string message)
        {
            // Only a failing assertion is recorded, and only when its level meets Level. Unlike
            // WriteLog, no timestamp is added.
            if (!expression && level >= Level)
            {
                WriteToFile(level, message);
            }
        }

        private void WriteLog(LogLevel level, string formatString, params object[] values)
        {
            // The timestamp is merged into the format string before formatting, so the caller's
            // placeholders still line up with values. For example, "Loaded {0} items" with 3
            // becomes "[current local time] Loaded 3 items".
            formatString = string.Format("[{0}] {1}", DateTime.Now, formatString);

            WriteLine(level, formatString, values);
        }

        private void WriteLine(LogLevel level, string formatString, params object[] values)
        {
            string message;
            try
            {
                // A malformed format, such as an unmatched brace or too few values, throws. In
                // that case the raw string, timestamp included, is written so the entry is not
                // lost.
                message = string.Format(formatString, values);
            }
            catch
            {
                message = formatString;
            }
            WriteToFile(level, message);
        }

        private void WriteToFile(LogLevel level, string message)
        {
            lock (_syncRoot)
            {
                // The writer is null once Dispose has run, so writes after closing are dropped
                // without an error.
                if (_logWriter == null)
                {
                    return;
                }

                _logWriter.WriteLine(message);

                // Every message is written, but only those at or above Level are flushed
                // immediately. Lower-level lines reach the file later.
                if (level >= Level)
                {
                    _logWriter.Flush();
                }
            }
        }

        public string ReadAll()
        {
            try
            {
                // Flushing under the lock makes buffered lower-level lines appear in what is read
                // back.
                lock (_syncRoot)
                {
                    if (_logWriter != null)
                    {
                        _logWriter.Flush();
                    }
                }

                if (_logFile.Exists)
                {
                    // FileShare.ReadWrite is needed because the log's own handle still holds write
                    // access to the file.
                    using (FileStream stream = new FileStream(_logFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }
            catch
            {
            }

            return string.Empty;
        }

        public bool IsClosed
        {
            get { return (_logWriter == null); }
        }

        public bool Exists
        {
            get { return _logFile != null && _logFile.Exists; }
        }

        public string FullName
        {
            get { return _logFile != null ? _logFile.FullName : null; }
        }

        public void Close(bool cleanLogFile)
        {
            // Disposing the StreamWriter also closes its FileStream, which must happen before the
            // file can be deleted.
            Dispose();

            if (!cleanLogFile || _logFile == null || !_logFile.Exists)
            {
                return;
            }

            // Clearing _logFile makes Exists false and FullName null from then on.
            _logFile.Delete();
            _logFile = null;
        }

        public void Dispose()
        {
            // Calling this again does nothing, because the writer is cleared after its first
            // disposal.
            lock (_syncRoot)
            {
                if (_logWriter != null)
                {
                    _logWriter.Dispose();
                    _logWriter = null;
                }
            }
        }

    }
}
