using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace BelleLix.NetInterface
{
    /// <summary>
    /// Uri help class
    /// </summary>
    public static class UriHelper
    {
        /// <summary>
        /// Gets or sets the server scheme
        /// </summary>
        public static string ServerScheme { get; set; }

        /// <summary>
        /// Gets or sets the server host
        /// </summary>
        public static string ServerHost { get; set; }

        /// <summary>
        /// Gets or sets the server port
        /// </summary>
        public static int ServerPort { get; set; }

        /// <summary>
        /// Initializes server informmation
        /// </summary>
        static UriHelper()
        {
            // The defaults are http on port 80. ServerHost has no default and must be set before
            // CurrentHostUri or BuildUri is used.
            ServerScheme = Uri.UriSchemeHttp;
            ServerPort = 80;
        }

        /// <summary>
        /// Builds the uri with specified domain on the server port
        /// </summary>
        /// <param name="domain">The domain name</param>
        /// <returns>The uri</returns>
        public static Uri Create(string domain)
        {
            return new UriBuilder(ServerScheme, domain, ServerPort).Uri;
        }

        public static Uri GetRootUri(Uri uri)
        {
            return new UriBuilder(uri.Scheme, uri.Host, uri.Port).Uri;
        }

        public static byte[] PackToUrl(NameValueCollection parameters)
        {
            // The output is the UTF-8 bytes of the form string, suitable as a form-encoded request
            // body.
            return Encoding.UTF8.GetBytes(PackToUrlStr(parameters));
        }

        public static string PackToUrlStr(NameValueCollection parameters)
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            // Keys come out in insertion order. A key added twice appears once, with its values
            // comma-joined, e.g. "a,b".
            foreach (string key in parameters)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.Append("&");
                }
                sb.Append(HttpUtility.UrlEncode(key));
                sb.Append("=");
                // Keys and values are encoded the same way, e.g. t="a b" and p="True" give
                // "t=a+b&p=True".
                sb.Append(HttpUtility.UrlEncode(parameters[key]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets a uri of current host
        /// </summary>
        public static Uri CurrentHostUri
        {
            get
            {
                return new UriBuilder(ServerScheme, ServerHost, ServerPort).Uri;
            }
        }

        public static Uri BuildUri(string path)
        {
            return new UriBuilder(ServerScheme, ServerHost, ServerPort, path).Uri;
        }

        public static Uri BuildUri(string path, string extra)
        {
            // The extra value must start with "?" or "#", or UriBuilder throws.
            return new UriBuilder(ServerScheme, ServerHost, ServerPort, path, extra).Uri;
        }
    }
}
