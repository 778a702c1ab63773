using System;
using System.Net;

namespace BelleLix.NetInterface
{
    /// <summary>
    /// Json response
    /// </summary>
    public class JsonResponse
    {
        /// <summary>
        /// Implicit convertion to bool type
        /// </summary>
        /// <param name="response">The response</param>
        public static implicit operator bool(JsonResponse response)
        {
            // The response must not be null, because the conversion reads DidSucceed directly.
            // True means the status code is 2xx.
            return response.DidSucceed;
        }

        /// <summary>
        /// Creates the result
        /// </summary>
        /// <param name="response">The response</param>
        /// <returns>The result</returns>
        public static JsonResponse Create(HttpWebResponse response)
        {
            var result = new JsonResponse();
            result.StatusCode = response.StatusCode;
            // The status and raw body are stored before parsing, so they are kept even when the
            // body is not a JSON object.
            result.RawContent = HttpWrapper.GetResponseString(response);

            try
            {
                // JObject.Parse accepts only a top-level object. A plain-text body, an empty body
                // or a top-level array throws here, which leaves JsonObject null.
                result.JsonObject = Newtonsoft.Json.Linq.JObject.Parse(result.RawContent);
            }
            catch
            {
                result.JsonObject = null;
                return result;
            }
            return result;
        }

        /// <summary>
        /// Gets if the status code is in success state
        /// </summary>
        public bool DidSucceed
        {
            get
            {
                return ResponseTranslator.DidSucceed(this.StatusCode);
            }
        }

        /// <summary>
        /// The response sata code;
        /// </summary>
        public HttpStatusCode StatusCode { get; private set; }

        /// <summary>
        /// The raw content
        /// </summary>
        public string RawContent { get; private set; }

        /// <summary>
        /// The json object
        /// </summary>
        [CLSCompliant(false)]
        public Newtonsoft.Json.Linq.JObject JsonObject { get; private set; }
    }
}
