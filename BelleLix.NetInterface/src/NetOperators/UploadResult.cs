using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelleLix.NetInterface.NetOperators
{
    /// <summary>
    /// The upload result
    /// </summary>
    public class UploadResult
    {
        /// <summary>
        /// Constructs the result
        /// </summary>
        /// <param name="jsonResponse">The json response</param>
        public UploadResult(JsonResponse jsonResponse)
        {
            // DidSucceed follows the status code alone, whatever the body holds.
            this.DidSucceed = jsonResponse.DidSucceed;
            
            try
            {
                var jsonObject = jsonResponse.JsonObject;
                if (jsonObject != null)
                {
                    // A missing "usersNotFound" key, a value that is not an array, or an element
                    // that is not a string throws and is swallowed. UsersNotFound then stays null.
                    this.UsersNotFound = ((JArray)jsonObject["usersNotFound"])
                        .Select(u => (string)u).ToArray();
                }
            }
            catch
            {
                // don't have to analyze json object
            }
        }

        /// <summary>
        /// The users which are not found on server
        /// </summary>
        public string[] UsersNotFound { get; private set; }

        /// <summary>
        /// If it succeeds
        /// </summary>
        public bool DidSucceed { get; private set; }
    }
}
