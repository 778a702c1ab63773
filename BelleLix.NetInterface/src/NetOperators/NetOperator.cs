using System;
using System.Net;
using System.Web;

namespace BelleLix.NetInterface.NetOperators
{
    /// <summary>
    /// All derived operators share the one static wrapper, so a session set here applies to every
    /// operator.
    /// </summary>
    public class NetOperator
    {
        /// <summary>
        /// The http wrapper
        /// </summary>
        private static HttpWrapper _httpWrapper;

        /// <summary>
        /// Gets from SessionCookie; before a page has set it, the configured server's (product
        /// info and models are public, and the crash report may come first)
        /// </summary>
        protected static HttpWrapper HttpWrapper { get { return _httpWrapper ?? NetInterface.HttpWrapper.GetInstance(UriHelper.CurrentHostUri); } }

        /// <summary>
        /// Sets the cookie of session id
        /// </summary>
        public static Cookie SessionCookie
        {
            set
            {
                // The wrapper is picked by the cookie's domain, using the configured scheme and
                // port. The value must not be null.
                HttpWrapper httpWrapper = NetInterface.HttpWrapper.GetInstance(UriHelper.Create(value.Domain));
                // A cookie for another domain switches the shared wrapper for all operators.
                if (!ReferenceEquals(_httpWrapper, httpWrapper))
                {
                    _httpWrapper = httpWrapper;
                }

                // A cookie the container rejects is only logged. The wrapper switch above has
                // already taken effect.
                try
                {
                    _httpWrapper.Cookies.Add(value);
                }
                catch (Exception exc)
                {
                    Utilities.Log.Notice("Exception is " + exc.Message);
                }
            }
        }

        /// <summary>
        /// Checks login status
        /// </summary>
        /// <returns>if login</returns>
        public static bool CheckLoginStatus()
        {
            var httpWrapper = HttpWrapper ?? NetInterface.HttpWrapper.GetInstance(UriHelper.CurrentHostUri);
            // Any 2xx answer from "whoami" counts as logged in. A null response counts as not
            // logged in.
            var httpResponse = httpWrapper.Get("/client/whoami");
            return ResponseTranslator.DidSucceed(httpResponse);
        }

        /// <summary>
        /// Appends paramters to the path according to the REST rule and returns the new path
        /// </summary>
        /// <param name="prefix">The path</param>
        /// <param name="paramters">The paramters</param>
        /// <returns>The new path</returns>
        protected static string GetRestfulUrl(string prefix, params object[] paramters)
        {
            // With no parameters the prefix is returned unchanged, and no trailing slash is added.
            if (paramters == null || paramters.Length == 0)
            {
                return prefix;
            }

            var result = new System.Text.StringBuilder(prefix);
            // Each parameter is encoded and followed by a slash, e.g. ("/client/product/info", 42)
            // gives "/client/product/info/42/".
            if (!prefix.EndsWith("/"))
            {
                result.Append('/');
            }

            foreach (var paramter in paramters)
            {
                // A null parameter throws on ToString. Spaces become "+", e.g. "a b" gives "a+b/".
                result.Append(HttpUtility.UrlEncode(paramter.ToString(), System.Text.Encoding.UTF8)).Append('/');
            }

            return result.ToString();
        }

        /// <summary>
        /// Re-invoke the specified fucntion until it is true or reach the specified retry 
        /// times.
        /// </summary>
        /// <param name="retryTimes">The retry times</param>
        /// <param name="func">The function</param>
        /// <returns>True means success</returns>
        protected static bool ExecuteRepeatly(int retryTimes, Func<bool> func)
        {
            // retryTimes counts extra attempts: 0 or less means one call, 2 means up to three. The
            // loop stops at the first true result.
            bool result;
            do
            {
                result = func.Invoke();
                if (result)
                {
                    break;
                }
            } while (retryTimes-- > 0);

            return result;
        }
    }
}
