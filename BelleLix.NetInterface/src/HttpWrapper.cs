using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;

namespace BelleLix.NetInterface
{
    /// <summary>
    /// HTTP client of one server: one cached instance per base uri, sharing its cookies
    /// (the session cookie) over every request. Paths are relative to the base uri,
    /// with or without the leading '/', or absolute.
    /// </summary>
    public class HttpWrapper
    {
        /// <summary>
        /// The instances by base uri
        /// </summary>
        private static readonly Dictionary<Uri, HttpWrapper> _instances = new Dictionary<Uri, HttpWrapper>();

        /// <summary>
        /// The bodies read off the responses handed out, so that their connections are freed
        /// </summary>
        private static readonly ConditionalWeakTable<HttpWebResponse, byte[]> _bodies = new ConditionalWeakTable<HttpWebResponse, byte[]>();

        private readonly Uri _baseUri;

        /// <summary>
        /// Gets the wrapper of the given base uri, creating it on first use
        /// </summary>
        /// <param name="baseUri">The base uri</param>
        /// <returns>The wrapper</returns>
        public static HttpWrapper GetInstance(Uri baseUri)
        {
            lock (_instances)
            {
                HttpWrapper result;
                if (!_instances.TryGetValue(baseUri, out result))
                {
                    result = new HttpWrapper(baseUri);
                    _instances.Add(baseUri, result);
                }

                return result;
            }
        }

        private HttpWrapper(Uri baseUri)
        {
            _baseUri = baseUri;
            Cookies = new CookieContainer();
        }

        /// <summary>
        /// The cookies sent with every request
        /// </summary>
        public CookieContainer Cookies { get; private set; }

        /// <summary>
        /// Sends a GET request
        /// </summary>
        /// <param name="path">The path</param>
        /// <returns>The response, or null when the server cannot be reached</returns>
        public HttpWebResponse Get(string path)
        {
            return Drain(Send(CreateRequest(path, "GET"), null));
        }

        /// <summary>
        /// Posts a url-encoded form
        /// </summary>
        /// <param name="path">The path</param>
        /// <param name="parameters">The form fields</param>
        /// <returns>The response, or null when the server cannot be reached</returns>
        public HttpWebResponse Post(string path, NameValueCollection parameters)
        {
            return Drain(SendForm(path, parameters));
        }

        /// <summary>
        /// Gets the response text of a GET request
        /// </summary>
        /// <param name="path">The path</param>
        /// <param name="parameters">The query fields, may be null</param>
        /// <returns>The text, or null on failure</returns>
        public string GetStringByGet(string path, NameValueCollection parameters)
        {
            if (parameters != null && parameters.Count > 0)
            {
                path += (path.Contains("?") ? "&" : "?") + UriHelper.PackToUrlStr(parameters);
            }

            return GetSucceededString(Send(CreateRequest(path, "GET"), null));
        }

        /// <summary>
        /// Gets the response text of a form POST
        /// </summary>
        /// <param name="path">The path</param>
        /// <param name="parameters">The form fields</param>
        /// <returns>The text, or null on failure</returns>
        public string GetStringByPost(string path, NameValueCollection parameters)
        {
            return GetSucceededString(SendForm(path, parameters));
        }

        /// <summary>
        /// Uploads a file with form fields as multipart/form-data (file field "file")
        /// </summary>
        /// <param name="path">The path</param>
        /// <param name="file">The file content</param>
        /// <param name="fileName">The file name</param>
        /// <param name="parameters">The form fields</param>
        /// <returns>The response, error statuses included; throws when the server cannot be reached</returns>
        public HttpWebResponse UploadFileByPost(string path, Stream file, string fileName, NameValueCollection parameters)
        {
            var boundary = "----BelleLix" + Guid.NewGuid().ToString("N");
            var body = new MemoryStream();
            var encoding = Encoding.UTF8;
            Action<string> write = s => { var b = encoding.GetBytes(s); body.Write(b, 0, b.Length); };
            if (parameters != null)
            {
                foreach (string key in parameters)
                {
                    write(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, key, parameters[key]));
                }
            }

            write(string.Format("--{0}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n",
                boundary, Path.GetFileName(fileName)));
            file.CopyTo(body);
            write(string.Format("\r\n--{0}--\r\n", boundary));

            var request = CreateRequest(path, "POST");
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            var response = Send(request, body.ToArray());
            if (response == null)
            {
                throw new WebException("Cannot reach " + request.RequestUri);
            }

            return Drain(response);
        }

        /// <summary>
        /// Downloads to a file, overwriting it
        /// </summary>
        /// <param name="path">The path or absolute url</param>
        /// <param name="savePath">The local file</param>
        /// <returns>if success</returns>
        public bool DownloadByGet(string path, string savePath)
        {
            var response = Send(CreateRequest(path, "GET"), null);
            if (response == null)
            {
                return false;
            }

            using (response)
            {
                if (!ResponseTranslator.DidSucceed(response))
                {
                    return false;
                }

                using (var stream = response.GetResponseStream())
                using (var file = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                {
                    stream.CopyTo(file);
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the whole response text and closes the response
        /// </summary>
        /// <param name="response">The response</param>
        /// <returns>The text</returns>
        public static string GetResponseString(HttpWebResponse response)
        {
            byte[] body;
            if (_bodies.TryGetValue(response, out body))
            {
                return Encoding.UTF8.GetString(body);
            }

            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private HttpWebRequest CreateRequest(string path, string method)
        {
            var request = (HttpWebRequest)WebRequest.Create(new Uri(_baseUri, path));
            request.Method = method;
            request.CookieContainer = Cookies;
            return request;
        }

        private HttpWebResponse SendForm(string path, NameValueCollection parameters)
        {
            var request = CreateRequest(path, "POST");
            request.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
            return Send(request, UriHelper.PackToUrl(parameters ?? new NameValueCollection()));
        }

        /// <summary>
        /// Sends the request; an error status gives its response, an unreachable server null
        /// </summary>
        private static HttpWebResponse Send(HttpWebRequest request, byte[] body)
        {
            try
            {
                if (body != null)
                {
                    request.ContentLength = body.Length;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }

                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException exc)
            {
                Utilities.Log.Notice("Request " + request.RequestUri + " failed: " + exc.Message);
                return exc.Response as HttpWebResponse;
            }
        }

        /// <summary>
        /// Reads and closes the body, so that the connection is freed while the response (its
        /// status) stays open; GetResponseString gives the body read
        /// </summary>
        private static HttpWebResponse Drain(HttpWebResponse response)
        {
            if (response != null)
            {
                var body = new MemoryStream();
                using (var stream = response.GetResponseStream())
                {
                    stream.CopyTo(body);
                }

                _bodies.Add(response, body.ToArray());
            }

            return response;
        }

        private static string GetSucceededString(HttpWebResponse response)
        {
            if (response == null)
            {
                return null;
            }

            if (!ResponseTranslator.DidSucceed(response))
            {
                response.Close();
                return null;
            }

            return GetResponseString(response);
        }
    }
}
