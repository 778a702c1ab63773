using System.Net;

namespace BelleLix.NetInterface
{
    /// <summary>
    /// Response translator
    /// </summary>
    public class ResponseTranslator
    {
        /// <summary>
        /// Checks if response succeeds
        /// </summary>
        /// <param name="response">The http response</param>
        /// <returns>is success or not</returns>
        public static bool DidSucceed(HttpWebResponse response)
        {
            // A missing response counts as failure instead of throwing, so callers can pass
            // request results straight in.
            if (response == null)
            {
                return false;
            }

            // The code is grouped by its hundreds digit: 200 to 299 succeed, e.g. 204 succeeds
            // while 304 and 404 fail.
            return DidSucceed(response.StatusCode);
        }

        /// <summary>
        /// Checks if response is succeeded
        /// </summary>
        /// <param name="statusCode">the http status code</param>
        /// <returns>is success or not</returns>
        public static bool DidSucceed(HttpStatusCode statusCode)
        {
            // 2** is success
            return ((int)statusCode / 100) == 2;
        }

        /// <summary>
        /// Checks if status code is client error
        /// </summary>
        /// <param name="statusCode">The status code</param>
        /// <returns>is client error</returns>
        public static bool IsClientError(HttpStatusCode statusCode)
        {
            // 4** is client error
            return ((int)statusCode / 100) == 4;
        }

        /// <summary>
        /// Checks if status code is server error
        /// </summary>
        /// <param name="statusCode">The status code</param>
        /// <returns>is server error</returns>
        public static bool IsServerError(HttpStatusCode statusCode)
        {
            // 5** is server error
            return ((int)statusCode / 100) == 5;
        }
    }
}
