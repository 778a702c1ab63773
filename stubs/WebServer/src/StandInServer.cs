// Stand-in for the program's web server (not the real one), written from the calls of
// BelleLix.NetInterface and the program's browsers: sessions, designs with snapshots, product
// models and info, model uploads, crash reports and the pages the program shows. It keeps what it
// receives under its data folder. Plain .NET (HttpListener), so it runs under Mono too.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelleLix.WebServer
{
    /// <summary>
    /// A design as kept on disk: designs/&lt;uuid&gt;.json beside &lt;uuid&gt;.mh3d and &lt;uuid&gt;.jpg
    /// </summary>
    public class Design
    {
        public string Uuid { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime Date { get; set; }
        public string Owner { get; set; }
        public List<string> Recipients { get; set; }
        public bool Public { get; set; }
    }

    public class StandInServer : IDisposable
    {
        private const string SessionIdName = "sessionid";
        private static readonly Regex ModelName = new Regex(@"^(\d+)-(\d+)\.fpmf$");
        private static readonly Regex UuidPattern = new Regex("^[0-9a-f]{32}$");

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _data;
        private readonly string _seed;

        /// <summary>
        /// Session id to user name; empty while not logged in
        /// </summary>
        private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();
        private readonly object _lock = new object();

        /// <param name="port">The loopback port</param>
        /// <param name="dataFolder">Where received designs, models, reports and users are kept</param>
        public StandInServer(int port, string dataFolder)
        {
            _data = Path.GetFullPath(dataFolder);
            _seed = Path.Combine(Path.GetDirectoryName(new Uri(typeof(StandInServer).Assembly.CodeBase).LocalPath), "seed");
            foreach (var folder in new[] { "designs", "models", "reports" })
            {
                Directory.CreateDirectory(Path.Combine(_data, folder));
            }

            _listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    ThreadPool.QueueUserWorkItem(_ => Handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        #region Dispatch

        private void Handle(HttpListenerContext context)
        {
            var rq = context.Request;
            var rs = context.Response;
            try
            {
                var path = rq.Url.AbsolutePath.TrimEnd('/') + "/";
                var post = rq.HttpMethod == "POST";
                var session = GetSession(rq, rs);
                string user;
                lock (_lock)
                {
                    user = session == null ? null : _sessions[session];
                }

                var seg = path.Trim('/').Split('/');
                var last = Uri.UnescapeDataString(seg[seg.Length - 1]);

                if (path == "/client/page/login/")
                {
                    if (post)
                    {
                        user = Login(session, ReadForm(rq)["user"]);
                    }

                    SendPage(rs, "Catalogue", string.IsNullOrEmpty(user) ? LoginForm() : Catalogue(user));
                }
                else if (path == "/client/whoami/")
                {
                    Send(rs, string.IsNullOrEmpty(user) ? 403 : 200, "text/plain", user ?? string.Empty);
                }
                else if (path.StartsWith("/client/product/info/"))
                {
                    var info = GetInfo(ParseId(last));
                    Send(rs, info == null ? 404 : 200, "application/json", info == null ? "{}" : info.ToString());
                }
                else if (path == "/client/product/model/urls/" && post)
                {
                    var urls = new JObject();
                    foreach (var id in ReadForm(rq)["ids"].Split(',').Select(s => ParseId(s.Trim())).Where(i => GetInfo(i) != null))
                    {
                        urls[id.ToString()] = ModelUrl(id);
                    }

                    Send(rs, 200, "application/json", urls.ToString());
                }
                else if (path.StartsWith("/client/product/model/"))
                {
                    var id = ParseId(last);
                    SendModel(rs, GetInfo(id) == null ? null : Path.GetFileName(ModelUrl(id)));
                }
                else if (path.StartsWith("/static/product/model/"))
                {
                    SendModel(rs, last);
                }
                else if (path == "/client/report/commit/" && post)
                {
                    var form = ReadForm(rq);
                    var file = Path.Combine(_data, "reports", string.Format("{0:yyyyMMdd-HHmmss-fff}-{1}.log", DateTime.Now, Guid.NewGuid().ToString("N")));
                    File.WriteAllText(file, string.Format("version: {0}\nuuid: {1}\n\n{2}", form["version"], form["uuid"], form["content"]));
                    Send(rs, 200, "application/json", "{}");
                }
                else if (path.StartsWith("/client/design/list/"))
                {
                    SendPage(rs, "Designs", string.IsNullOrEmpty(user) ? "<p>Please log in in the catalogue first.</p>" : DesignList(user));
                }
                else if (string.IsNullOrEmpty(user) && path.StartsWith("/client/") && !path.StartsWith("/client/page/"))
                {
                    Send(rs, 403, "text/plain", "not logged in");
                }
                else if (path == "/client/design/save/" && post)
                {
                    SaveDesign(rs, user, ReadMultipart(rq));
                }
                else if (path.StartsWith("/client/design/snapshot/"))
                {
                    Snapshot(rs, user, post ? ReadMultipart(rq) : null, last);
                }
                else if (path.StartsWith("/client/design/share/") && post)
                {
                    var design = LoadDesign(last);
                    if (design == null || design.Owner != user)
                    {
                        Send(rs, 404, "text/plain", "no such design");
                        return;
                    }

                    var notFound = AddRecipients(design, ReadForm(rq)["s"]);
                    SaveDesignMeta(design);
                    Send(rs, 200, "application/json", new JObject(new JProperty("uuid", design.Uuid), new JProperty("usersNotFound", notFound)).ToString());
                }
                else if (path.StartsWith("/client/design/download/"))
                {
                    var design = LoadDesign(last);
                    var file = design == null ? null : Path.Combine(_data, "designs", design.Uuid + ".mh3d");
                    if (design == null || !(design.Owner == user || design.Public || design.Recipients.Contains(user)) || !File.Exists(file))
                    {
                        Send(rs, 404, "text/plain", "no such design");
                        return;
                    }

                    Send(rs, 200, "application/octet-stream", File.ReadAllBytes(file));
                }
                else if (path.StartsWith("/client/product/savemodel/") && post)
                {
                    UploadModel(rs, ParseId(last), ReadMultipart(rq));
                }
                else
                {
                    SendStaticPage(rs, path);
                }
            }
            catch (Exception exc)
            {
                Console.Error.WriteLine("{0} {1}: {2}", rq.HttpMethod, rq.Url, exc);
                try
                {
                    Send(rs, 500, "text/plain", exc.Message);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        #region Sessions and users

        /// <summary>
        /// The request's session id; a new session (cookie readable by page script) when it has none
        /// </summary>
        private string GetSession(HttpListenerRequest rq, HttpListenerResponse rs)
        {
            var cookie = rq.Cookies[SessionIdName];
            lock (_lock)
            {
                if (cookie != null && _sessions.ContainsKey(cookie.Value))
                {
                    return cookie.Value;
                }

                if (!rq.Url.AbsolutePath.StartsWith("/client/page/"))
                {
                    return null;
                }

                var id = Guid.NewGuid().ToString("N");
                _sessions[id] = string.Empty;
                rs.AppendHeader("Set-Cookie", SessionIdName + "=" + id + "; Path=/");
                return id;
            }
        }

        private string Login(string session, string user)
        {
            user = (user ?? string.Empty).Trim();
            if (user.Length == 0 || user.IndexOfAny(new[] { ';', ',', '\n' }) >= 0)
            {
                return string.Empty;
            }

            lock (_lock)
            {
                if (!KnownUsers().Contains(user))
                {
                    File.AppendAllText(Path.Combine(_data, "users.txt"), user + "\n");
                }

                return _sessions[session] = user;
            }
        }

        private HashSet<string> KnownUsers()
        {
            var users = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var file in new[] { Path.Combine(_seed, "users.txt"), Path.Combine(_data, "users.txt") })
            {
                if (File.Exists(file))
                {
                    users.UnionWith(File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0));
                }
            }

            return users;
        }

        #endregion

        #region Designs

        private void SaveDesign(HttpListenerResponse rs, string user, Dictionary<string, object> form)
        {
            var content = Field(form, "file") as byte[];
            var title = Field(form, "t") as string ?? "Untitled";
            if (content == null)
            {
                Send(rs, 400, "text/plain", "no design file");
                return;
            }

            // one design per title and user: saving again replaces it, as the snapshot follows by title
            var design = FindByTitle(user, title) ?? new Design { Uuid = Guid.NewGuid().ToString("N"), Owner = user, Title = title };
            design.Description = Field(form, "d") as string ?? string.Empty;
            design.Public = string.Equals(Field(form, "p") as string, "true", StringComparison.OrdinalIgnoreCase);
            design.Date = DateTime.Now;
            // a plain save sends no recipients: those the design already has stay, new ones are added
            design.Recipients = design.Recipients ?? new List<string>();
            var notFound = AddRecipients(design, Field(form, "s") as string);
            File.WriteAllBytes(Path.Combine(_data, "designs", design.Uuid + ".mh3d"), content);
            SaveDesignMeta(design);
            Send(rs, 200, "application/json", new JObject(new JProperty("uuid", design.Uuid), new JProperty("usersNotFound", notFound)).ToString());
        }

        private void Snapshot(HttpListenerResponse rs, string user, Dictionary<string, object> form, string uuid)
        {
            // posted: linked to the user's design by its title; got: the list page's image
            var design = form == null ? LoadDesign(uuid) : FindByTitle(user, Field(form, "t") as string ?? "Untitled");
            var file = design == null ? null : Path.Combine(_data, "designs", design.Uuid + ".jpg");
            var content = form == null ? null : Field(form, "file") as byte[];
            if (file == null || (form == null ? !File.Exists(file) : content == null))
            {
                Send(rs, 404, "text/plain", "no such design or snapshot");
                return;
            }

            if (content != null)
            {
                File.WriteAllBytes(file, content);
            }

            Send(rs, 200, content != null ? "application/json" : "image/jpeg", content != null ? Encoding.UTF8.GetBytes("{}") : File.ReadAllBytes(file));
        }

        /// <summary>
        /// Adds the known users of a ';' list as recipients, returns the unknown ones
        /// </summary>
        private List<string> AddRecipients(Design design, string recipients)
        {
            var known = KnownUsers();
            var notFound = new List<string>();
            foreach (var r in (recipients ?? string.Empty).Split(';', ',').Select(r => r.Trim()).Where(r => r.Length > 0))
            {
                if (!known.Contains(r))
                {
                    notFound.Add(r);
                }
                else if (!design.Recipients.Contains(r))
                {
                    design.Recipients.Add(r);
                }
            }

            return notFound;
        }

        private IEnumerable<Design> Designs()
        {
            return Directory.GetFiles(Path.Combine(_data, "designs"), "*.json")
                .Select(f => JsonConvert.DeserializeObject<Design>(File.ReadAllText(f)))
                .OrderByDescending(d => d.Date).ToList();
        }

        private Design FindByTitle(string user, string title)
        {
            return Designs().FirstOrDefault(d => d.Owner == user && d.Title == title);
        }

        private Design LoadDesign(string uuid)
        {
            var file = Path.Combine(_data, "designs", uuid + ".json");
            return UuidPattern.IsMatch(uuid) && File.Exists(file) ? JsonConvert.DeserializeObject<Design>(File.ReadAllText(file)) : null;
        }

        private void SaveDesignMeta(Design design)
        {
            File.WriteAllText(Path.Combine(_data, "designs", design.Uuid + ".json"), JsonConvert.SerializeObject(design, Formatting.Indented));
        }

        #endregion

        #region Products

        private static int ParseId(string s)
        {
            int id;
            return int.TryParse(s, out id) ? id : -1;
        }

        /// <summary>
        /// The product info of the seed, with the url of its current model; null when unknown
        /// </summary>
        private JObject GetInfo(int id)
        {
            var info = JArray.Parse(File.ReadAllText(Path.Combine(_seed, "products.json")))
                .OfType<JObject>().FirstOrDefault(p => (int)p["ProductId"] == id);
            if (info != null)
            {
                info["ProductUrl"] = ModelUrl(id);
            }

            return info;
        }

        /// <summary>
        /// The model url, /static/product/model/&lt;id&gt;-&lt;revision&gt;.fpmf: revision 0 is the seed,
        /// each upload adds one, so a new model gets a new file name in the client's cache
        /// </summary>
        private string ModelUrl(int id)
        {
            return string.Format("/static/product/model/{0}-{1}.fpmf", id, Revision(id));
        }

        private int Revision(int id)
        {
            return Directory.GetFiles(Path.Combine(_data, "models"), id + "-*.fpmf")
                .Select(f => ModelName.Match(Path.GetFileName(f))).Where(m => m.Success)
                .Select(m => int.Parse(m.Groups[2].Value)).DefaultIfEmpty(0).Max();
        }

        private void SendModel(HttpListenerResponse rs, string name)
        {
            var m = ModelName.Match(name ?? string.Empty);
            var seedParts = m.Success ? Path.Combine(_seed, "products", m.Groups[1].Value) : null;
            var file = m.Success ? Path.Combine(_data, "models", name) : null;
            if (m.Success && m.Groups[2].Value == "0" && Directory.Exists(seedParts))
            {
                // the seed keeps the parts as text and zips them here
                using (var zipped = new MemoryStream())
                {
                    using (var zip = new ZipArchive(zipped, ZipArchiveMode.Create, true))
                    {
                        foreach (var part in Directory.GetFiles(seedParts))
                        {
                            using (var entry = zip.CreateEntry(Path.GetFileName(part)).Open())
                            {
                                var bytes = File.ReadAllBytes(part);
                                entry.Write(bytes, 0, bytes.Length);
                            }
                        }
                    }

                    Send(rs, 200, "application/octet-stream", zipped.ToArray());
                }
            }
            else if (file != null && File.Exists(file))
            {
                Send(rs, 200, "application/octet-stream", File.ReadAllBytes(file));
            }
            else
            {
                Send(rs, 404, "text/plain", "no such model");
            }
        }

        private void UploadModel(HttpListenerResponse rs, int id, Dictionary<string, object> form)
        {
            var content = Field(form, "file") as byte[];
            if (GetInfo(id) == null)
            {
                Send(rs, 404, "text/plain", "no such product");
                return;
            }

            try
            {
                using (var zip = new ZipArchive(new MemoryStream(content ?? new byte[0])))
                {
                    if (zip.GetEntry("metadata.json") == null || zip.GetEntry("3d_model.xaml") == null)
                    {
                        throw new InvalidDataException("metadata.json or 3d_model.xaml missing");
                    }
                }
            }
            catch (Exception exc)
            {
                Send(rs, 400, "text/plain", "not a product model: " + exc.Message);
                return;
            }

            lock (_lock)
            {
                var revision = Revision(id) + 1;
                File.WriteAllBytes(Path.Combine(_data, "models", id + "-" + revision + ".fpmf"), content);
                File.WriteAllText(Path.Combine(_data, "models", id + "-" + revision + ".txt"), Field(form, "d") as string ?? string.Empty);
            }

            Send(rs, 200, "application/json", new JObject(new JProperty("url", ModelUrl(id))).ToString());
        }

        #endregion

        #region Pages

        private static string LoginForm()
        {
            return "<form method=\"post\"><p>E-mail: <input name=\"user\"> <input type=\"submit\" value=\"Log in\"></p></form>";
        }

        /// <summary>
        /// Products to drag into the design: the page hands "Product(id)" to window.external
        /// </summary>
        private string Catalogue(string user)
        {
            var sb = new StringBuilder("<p>Logged in as " + WebUtility.HtmlEncode(user) + ". Drag a product into the design.</p>");
            foreach (var p in JArray.Parse(File.ReadAllText(Path.Combine(_seed, "products.json"))))
            {
                sb.AppendFormat("<div class=\"item\" onmousedown=\"drag('Product({0})')\">{1} <small>{2}</small></div>",
                    (int)p["ProductId"], WebUtility.HtmlEncode((string)p["Name"]), WebUtility.HtmlEncode((string)p["CategoryPath"]));
            }

            return sb.ToString();
        }

        /// <summary>
        /// The user's designs and those shared with them; a click calls Select, a double click or
        /// the client's openSelectedDesign() calls Open with the download url
        /// </summary>
        private string DesignList(string user)
        {
            var designs = Designs().Where(d => d.Owner == user || d.Recipients.Contains(user)).ToList();
            var rows = designs.Select((d, i) => string.Format(
                "<tr class=\"item\" id=\"r{0}\" onclick=\"sel({0})\" ondblclick=\"sel({0});openSelectedDesign()\"><td><img src=\"/client/design/snapshot/{1}/\" width=\"80\" alt=\"\"></td><td><b>{2}</b><br>{3}</td><td>{4:yyyy-MM-dd HH:mm}{5}</td></tr>",
                i, d.Uuid, WebUtility.HtmlEncode(d.Title), WebUtility.HtmlEncode(d.Description), d.Date, d.Owner == user ? string.Empty : "<br>from " + WebUtility.HtmlEncode(d.Owner)));
            var data = JsonConvert.SerializeObject(designs.Select(d => new { title = d.Title, description = d.Description, url = "/client/design/download/" + d.Uuid + "/" })).Replace("</", "<\\/");
            return "<script type=\"text/javascript\">var designs=" + data + ", selected=-1;\n" +
                "function sel(i){if(selected>=0)document.getElementById('r'+selected).className='item';selected=i;document.getElementById('r'+i).className='item selected';window.external.Select(designs[i].title,designs[i].description);}\n" +
                "function openSelectedDesign(){if(selected>=0)window.external.Open(designs[selected].url);}</script>" +
                (designs.Count == 0 ? "<p>No designs yet.</p>" : "<table>" + string.Concat(rows) + "</table>");
        }

        /// <summary>
        /// The plain pages: home, room shapes (drag "RoomPoly([[x,y],...])"), ads, help, FAQ, contact
        /// </summary>
        private void SendStaticPage(HttpListenerResponse rs, string path)
        {
            var name = path.Trim('/').Split('/');
            switch (name.Length < 3 ? name[0] : name[2])
            {
                case "":
                    SendPage(rs, "BelleLix", "<p>Design your home: draw walls and rooms, furnish them from the <a href=\"/client/page/login\">catalogue</a>, keep your designs online.</p>");
                    break;
                case "rooms":
                    // In metres, the plan's unit.
                    var shapes = new[] { "[[0,0],[3.88,0],[3.88,5.86],[0,5.86]]", "[[0,0],[4,0],[4,4],[0,4]]", "[[0,0],[6,0],[6,3],[3,3],[3,5],[0,5]]" };
                    SendPage(rs, "Room shapes", "<p>Drag a room shape into the plan.</p>" + string.Concat(shapes.Select(s => "<div class=\"item\" onmousedown=\"drag('RoomPoly(" + s + ")')\">" + s + "</div>")));
                    break;
                case "ads":
                    SendPage(rs, "Ads", "<p>New this week: oak tables and wool carpets in the catalogue.</p>");
                    break;
                case "help":
                    SendPage(rs, "Help", "<p>Draw walls or drag a room shape, then drag products from the catalogue onto the plan. Save your design online to share it.</p>");
                    break;
                case "faq":
                    SendPage(rs, "FAQ", "<p><b>Why is the catalogue empty?</b> Log in first.</p><p><b>Where are my designs?</b> Under online designs, once you have saved one.</p>");
                    break;
                case "contact":
                    SendPage(rs, "Contact", "<p>Write to the administrator of this server.</p>");
                    break;
                default:
                    Send(rs, 404, "text/plain", "not found");
                    break;
            }
        }

        private static void SendPage(HttpListenerResponse rs, string title, string body)
        {
            Send(rs, 200, "text/html; charset=utf-8", "<!DOCTYPE html>\n<html><head><meta http-equiv=\"X-UA-Compatible\" content=\"IE=edge\"><title>" + title +
                "</title><style>body{font-family:sans-serif;font-size:13px} .item{cursor:pointer;padding:4px;border-bottom:1px solid #ddd} .selected{background:#cde}</style>" +
                "<script type=\"text/javascript\">function drag(data){try{window.external.DragData(data);}catch(e){}}</script></head><body><h3>" +
                title + "</h3>" + body + "</body></html>");
        }

        #endregion

        #region Requests and responses

        private static void Send(HttpListenerResponse rs, int status, string contentType, string text)
        {
            Send(rs, status, contentType, Encoding.UTF8.GetBytes(text));
        }

        private static void Send(HttpListenerResponse rs, int status, string contentType, byte[] body)
        {
            rs.StatusCode = status;
            rs.ContentType = contentType;
            rs.AddHeader("Cache-Control", "no-cache");
            rs.ContentLength64 = body.Length;
            rs.OutputStream.Write(body, 0, body.Length);
            rs.Close();
        }

        private static object Field(Dictionary<string, object> form, string name)
        {
            object value;
            form.TryGetValue(name, out value);
            return value;
        }

        private static byte[] ReadBody(HttpListenerRequest rq)
        {
            using (var body = new MemoryStream())
            {
                rq.InputStream.CopyTo(body);
                return body.ToArray();
            }
        }

        private static NameValueCollection ReadForm(HttpListenerRequest rq)
        {
            var form = new NameValueCollection();
            foreach (var pair in Encoding.UTF8.GetString(ReadBody(rq)).Split('&').Where(p => p.Length > 0))
            {
                var i = pair.IndexOf('=');
                form[WebUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i))] = i < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(i + 1));
            }

            return form;
        }

        /// <summary>
        /// multipart/form-data: fields as strings, file parts as byte arrays
        /// </summary>
        private static Dictionary<string, object> ReadMultipart(HttpListenerRequest rq)
        {
            var result = new Dictionary<string, object>();
            var m = Regex.Match(rq.ContentType ?? string.Empty, "boundary=\"?([^\";]+)");
            if (!m.Success)
            {
                return result;
            }

            var body = ReadBody(rq);
            var latin = Encoding.GetEncoding(28591); // one char per byte, so indices are byte offsets
            var text = latin.GetString(body);
            var delimiter = "--" + m.Groups[1].Value;
            var start = text.IndexOf(delimiter, StringComparison.Ordinal);
            while (start >= 0)
            {
                start += delimiter.Length;
                var end = text.IndexOf("\r\n" + delimiter, start, StringComparison.Ordinal);
                if (end < 0 || text.Substring(start, 2) == "--")
                {
                    break;
                }

                var headerEnd = text.IndexOf("\r\n\r\n", start, StringComparison.Ordinal);
                var headers = text.Substring(start, headerEnd - start);
                var name = Regex.Match(headers, "name=\"([^\"]*)\"").Groups[1].Value;
                var content = new byte[end - headerEnd - 4];
                Array.Copy(body, headerEnd + 4, content, 0, content.Length);
                result[name] = headers.Contains("filename=") ? (object)content : Encoding.UTF8.GetString(content);
                start = end + 2;
            }

            return result;
        }

        #endregion
    }
}
