using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using BelleLix.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BelleLix.NetInterface.NetOperators
{
    /// <summary>
    /// Design operator
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DesignOperator : NetOperator
    {
        /// <summary>
        /// The default title name 
        /// </summary>
        private const string Untitled = "Untitled";

        /// <summary>
        /// Constructs the design operator
        /// </summary>
        public DesignOperator()
        {
            // Title starts with a value because the "title" JSON property is Required.Always.
            // Create replaces it, including with null.
            Title = Untitled;
        }

        /// <summary>
        /// Creates the design data in JSON according to given input
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="description">description</param>
        /// <returns>the JSON string</returns>
        public static DesignOperator Create(string title, string description)
        {
            // An empty path means Upload on this instance fails when it opens the file. Only
            // Download fills FilePath in that case.
            return Create(title, description, string.Empty);
        }

        /// <summary>
        /// Creates the design data in JSON according to given input
        /// </summary>
        /// <param name="title">title</param>
        /// <param name="description">description</param>
        /// <param name="filePath">the design cache file path</param>
        /// <returns>the JSON string</returns>
        public static DesignOperator Create(string title, string description, string filePath)
        {
            var op = new DesignOperator();
            op.Title = title;
            op.Description = description;
            // Title, description and path are stored as given. The "Untitled" and
            // empty-description substitutions happen only in the static Upload.
            op.FilePath = filePath;

            return op;
        }

        /// <summary>
        /// Uploads a 3D design file
        /// </summary>
        /// <param name="filePath">The path of design file</param>
        /// <param name="title">The file title</param>
        /// <param name="description">The description</param>
        /// <param name="recipients">The recipients, email address string split by ;</param>
        /// <param name="isPublic">True means should show on web</param>
        /// <returns>if success</returns>
        protected static UploadResult Upload(string filePath, 
            string title, 
            string description, 
            string recipients, 
            bool isPublic)
        {
            var parameters = new NameValueCollection();
            // A null or empty title is sent as "Untitled". A null description is sent as an empty
            // string.
            parameters.Add("t", string.IsNullOrEmpty(title) ? Untitled : title);
            parameters.Add("d", description ?? string.Empty);
            // The "s" field is left out entirely when there are no recipients, rather than being
            // sent blank.
            if (!string.IsNullOrEmpty(recipients))
            {
                parameters.Add("s", recipients);
            }

            // bool.ToString sends "True" or "False" with a capital first letter.
            parameters.Add("p", isPublic.ToString());

            HttpWebResponse rsp = null;
            // The file stream stays open only for the request. The response body is read
            // afterwards, in JsonResponse.Create.
            using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                rsp = HttpWrapper.UploadFileByPost("client/design/save/", file, filePath, parameters);
            }

            // Success comes from the status code alone. UsersNotFound is filled only when the body
            // carries that array.
            return new UploadResult(JsonResponse.Create(rsp));
        }

        /// <summary>
        /// Download the file to target file
        /// </summary>
        /// <param name="savePath">The save path</param>
        /// <param name="url">the temporary url</param>
        /// <returns>is success or not</returns>
        protected static bool Download(string savePath, string url)
        {
            // A retry count of 1 means at most two download attempts.
            return ExecuteRepeatly(1, () => HttpWrapper.DownloadByGet(url, savePath));
        }

        /// <summary>
        /// Shares a online design to others
        /// </summary>
        /// <param name="uuid">The design UUID</param>
        /// <param name="recipients">The others email addresses</param>
        /// <returns>if it succeeds</returns>
        protected static bool ShareOnlineDesign(string uuid, string recipients)
        {
            var parameters = new NameValueCollection();
            parameters.Add("s", recipients);
            // The uuid is URL-encoded as a path segment, e.g. uuid "a b" gives
            // "/client/design/share/a+b/".
            var rsp = HttpWrapper.Post(GetRestfulUrl("/client/design/share/", uuid), parameters);
            return ResponseTranslator.DidSucceed(rsp);
        }

        /// <summary>
        /// The design title
        /// </summary>
        [JsonProperty(PropertyName = "title", Required = Required.Always)]
        public string Title { get; private set; }

        /// <summary>
        /// The design description
        /// </summary>
        [JsonProperty(PropertyName = "description", Required = Required.Default)]
        public string Description { get; set; }

        /// <summary>
        /// The design modified date
        /// </summary>
        [JsonProperty(PropertyName = "date", Required = Required.Default)]
        [JsonConverter(typeof(IsoDateTimeConverter))]
        public DateTime Date { get; set; }

        /// <summary>
        /// The design uuid
        /// </summary>
        [JsonProperty(PropertyName = "uuid", Required = Required.Default)]
        public string UUID { get; set; }

        /// <summary>
        /// The design file path ( only used when Upload is called )
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// The design file url ( only used when Download is called )
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Uploads the snapshot
        /// </summary>
        /// <param name="snapshot">The snapshot</param>
        /// <returns>if it succeeds</returns>
        public bool UploadSnapshot(Stream snapshot)
        {
            var parameters = new NameValueCollection();
            parameters.Add("t", Title);
            // The current Title is sent unchanged, even when it is null or empty. The caller still
            // owns the stream; it is not closed here.
            var rsp = HttpWrapper.UploadFileByPost("/client/design/snapshot/", snapshot, "snapshot.jpg", parameters);
            return ResponseTranslator.DidSucceed(rsp);
        }

        /// <summary>
        /// Uploads the design
        /// </summary>
        /// <returns>if it succeeds</returns>
        public bool Upload()
        {
            // This uploads privately with no recipients, and only the success flag is returned.
            return Upload(recipients: null, isPublic: false).DidSucceed;
        }

        /// <summary>
        /// Uploads the design
        /// </summary>
        /// <param name="recipients">The recipients, email address string split by ;</param>
        /// <param name="isPublic">True means should show on web</param>
        /// <returns>if success</returns>
        public UploadResult Upload(string recipients, bool isPublic)
        {
            return Upload(FilePath, Title, Description, recipients, isPublic);
        }

        /// <summary>
        /// Downloads the design from server
        /// </summary>
        /// <returns>if success</returns>
        public bool Download()
        {
            // FilePath gets a fresh temporary name before anything else, even when Url is null.
            // The previous path is lost either way.
            FilePath = FileHelper.GetRandomFileNameIn(AppFolders.Temporary);

            bool ret = false;
            if (Url != null)
            {
                ret = Download(FilePath, Url);
            }

            // After any failure, including a missing Url, FilePath is empty rather than pointing
            // at a file that may be incomplete.
            if (!ret)
            {
                FilePath = string.Empty;
            }

            return ret;
        }
    }
}
