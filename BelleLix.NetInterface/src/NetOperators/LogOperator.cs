using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using BelleLix.Utilities;

namespace BelleLix.NetInterface.NetOperators
{
    public class LogOperator : NetOperator
    {
        /// <summary>
        /// Closes log and sends; when the server does not take it, throws and keeps the log
        /// </summary>
        public static void CloseAndSendReport()
        {
            var log = BelleLix.Utilities.Log.Current;
            // The log is closed before it is read, so the file is complete when its content is
            // posted.
            log.Close(false);
            // If there is no log file, nothing is sent and nothing is cleaned.
            if (!log.Exists) return;

            var parameters = new NameValueCollection();
            // the program's version (this assembly's when there is no program, as under tests)
            parameters.Add("version", (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString());
            parameters.Add("uuid", AppGuid.GetOrCreateAppGuid());
            string content = File.ReadAllText(log.FullName);
            parameters.Add("content", content);
            var rsp = HttpWrapper.Post("/client/report/commit/", parameters);
            // The throw comes before the clean-up, so a rejected or failed report leaves the log
            // in place for another attempt.
            if (!ResponseTranslator.DidSucceed(rsp)) throw new WebException("The report was not accepted");

            // delete all reported logs
            BelleLix.Utilities.Log.CloseAndClean();
        }
    }
}
