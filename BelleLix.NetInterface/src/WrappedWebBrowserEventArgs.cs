using System;
using System.Net;

namespace BelleLix.NetInterface
{
    /// <summary>
    /// The arguments of the wrapped web browser load completed event
    /// </summary>
    public class WrappedWebBrowserEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the loaded uri
        /// </summary>
        public Uri Uri { get; set; }

        /// <summary>
        /// Gets or sets the session cookie
        /// </summary>
        public Cookie SessionCookie { get; set; }
    }
}
