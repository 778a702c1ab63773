using System;
using System.Configuration;

namespace BelleLix.ViewModels
{
    /// <summary>
    /// Whether the crash report is sent when the crash dialog closes (yes unless unticked), and
    /// where the user can write to us.
    /// </summary>
    public class UnhandledExceptionViewModel
    {
        public UnhandledExceptionViewModel()
        {
            SendReport = true;
        }

        public bool SendReport { get; set; }

        /// <summary>
        /// The contact page of the ContactUsUrl setting (given without scheme, as for Contact us).
        /// </summary>
        public Uri ContactUri
        {
            get { return new Uri("http://" + ConfigurationManager.AppSettings["ContactUsUrl"]); }
        }
    }
}
