using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BelleLix.WebInterface;
using System.Web;
using BelleLix.Utilities;

namespace BelleLix.NetInterface.NetOperators
{
    public class ProductOperator : NetOperator
    {
        public static ProductOperator Create(int productId)
        {
            // Only Id is set here. FilePath and Description stay null until assigned, and Upload
            // needs FilePath.
            var result = new ProductOperator();
            result.Id = productId;
            return result;
        }

        /// <summary>
        /// Downloads the model from catalog to target folder. The previous file will be 
        /// overwritten if existed.
        /// </summary>
        /// <param name="downloadUrl">The relative url of the model on the server</param>
        /// <param name="savePath">The local disk save path</param>
        /// <returns>if success</returns>
        public static bool DownloadModel(string downloadUrl, string savePath)
        {
            // Only the last path segment of downloadUrl is used, and a trailing slash is ignored
            // first.
            var trimedPath = downloadUrl.TrimEnd('/');
            var parts = trimedPath.Split('/');
            var modelFileName = parts[parts.Length - 1];
            // For example, "/a/b/chair.obj/" gives "/static/product/model/chair.obj". The file
            // name is not URL-encoded.
            var url = string.Format("/static/product/model/{0}", modelFileName);
            return HttpWrapper.DownloadByGet(url, savePath);
        }

        /// <summary>
        /// Downloads the specified model from server to the specified path. The old 
        /// file will be overwritten if existed.
        /// </summary>
        /// <param name="id">The model id</param>
        /// <param name="savePath">The local disk save path</param>
        /// <returns>if success</returns>
        public static bool DownloadModel(int id, string savePath)
        {
            // For example, id 7 gives "/client/product/model/7/".
            var url = GetRestfulUrl("/client/product/model/", id);
            return HttpWrapper.DownloadByGet(url, savePath);
        }

        /// <summary>
        /// Gets the urls of the models' identifiers
        /// </summary>
        /// <param name="productIds">The identifiers</param>
        /// <returns>The urls, key is identifier, value is url</returns>
        public static Dictionary<int, string> GetModelUrls(IEnumerable<int> productIds)
        {
            var idStrs = productIds.Select(id => id.ToString()).ToArray();
            // Ids are joined with a comma and a space, e.g. [3, 8] gives "3, 8". An empty sequence
            // sends an empty "ids" value.
            var idParameter = string.Join(", ", idStrs);
            var parameters = new NameValueCollection();
            parameters.Add("ids", idParameter);
            var result = HttpWrapper.GetStringByPost("/client/product/model/urls/", parameters);
            // The answer must be a JSON object whose keys parse as integers.
            return JsonConvert.DeserializeObject<Dictionary<int, string>>(result);
        }

        /// <summary>
        /// Uploadss the models
        /// </summary>
        /// <param name="filePath">The model path</param>
        /// <param name="id">The id</param>
        /// <param name="description">The description</param>
        /// <returns>The upload result</returns>
        protected static UploadResult Upload(string filePath, int id, string description)
        {
            var parameters = new NameValueCollection();
            // A null description is sent as an empty string.
            parameters.Add("d", description ?? string.Empty);
            HttpWebResponse rsp = null;
            using (var file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                // The id is placed in the path, e.g. id 5 gives "client/product/savemodel/5/".
                string uri = string.Format("client/product/savemodel/{0}/", id);
                rsp = HttpWrapper.UploadFileByPost(uri, file, filePath, parameters);
            }

            return new UploadResult(JsonResponse.Create(rsp));
        }

        public int Id { get; private set; }

        public string FilePath { get; set; }

        /// <summary>
        /// Gets the product information
        /// </summary>
        /// <returns>The information</returns>
        public RetrieveProductResponse GetInfo()
        {
            string product = HttpWrapper.GetStringByGet(GetRestfulUrl("/client/product/info/", Id), null);
            // A null string means no product answer was received, and that is passed on as null
            // rather than thrown.
            if (product == null)
            {
                return null;
            }

            var js = new JsonSerializer();
            // The body must be a JSON object. It is read through a JTokenReader into the response
            // type.
            var reader = new JTokenReader(JObject.Parse(product));
            return (RetrieveProductResponse)js.Deserialize(reader, typeof(RetrieveProductResponse));
        }

        public string Description { get; set; }

        public UploadResult Upload()
        {
            // FilePath must be set first, because the upload opens the file at that path.
            return Upload(FilePath, Id, Description);
        }
    }
}
