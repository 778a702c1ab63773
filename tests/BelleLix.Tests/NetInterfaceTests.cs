/*
 * Runs the NetInterface operators against a StandInServer that an xUnit class fixture starts on a
 * free loopback port with its own temporary data folder. Each test first sets up a session as the
 * browser would, by loading and optionally posting the login page. It then hands the session
 * cookie to NetOperator, whose static state every operator call uses. Uploads, listings, model
 * downloads and crash reports are then checked against both the operators' results and the files
 * the server writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using BelleLix.NetInterface;
using BelleLix.NetInterface.NetOperators;
using BelleLix.Utilities;
using BelleLix.WebServer;
using Xunit;

// The operators keep their server and session in static state, and the crash report sends the
// process-wide log: no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelleLix.Tests
{
    /// <summary>
    /// NetInterface's operators against the stand-in server, started here on a free loopback port.
    /// </summary>
    public class NetInterfaceTests : IClassFixture<NetInterfaceTests.Server>
    {
        /// <summary>
        /// As an IClassFixture, one instance is built before the first test of the class and
        /// disposed after the last, so all tests share one server and its data.
        /// </summary>
        public class Server : IDisposable
        {
            /// <summary>
            /// A GUID folder name keeps this run's designs and reports apart from any other run.
            /// </summary>
            public readonly string Data = Path.Combine(Path.GetTempPath(), "BelleLixServer" + Guid.NewGuid().ToString("N"));
            /// <summary>
            /// The port comes from a throwaway listener that is closed again, so it is free when
            /// the server binds it.
            /// </summary>
            public readonly int Port = FreePort();
            private readonly StandInServer _server;

            public Server()
            {
                _server = new StandInServer(Port, Data);
                _server.Start();
            }

            public void Dispose()
            {
                _server.Dispose();
                // Deleting recursively also removes the designs and reports subfolders the tests
                // inspect.
                Directory.Delete(Data, true);
            }
        }

        private readonly Server _server;

        public NetInterfaceTests(Server server)
        {
            _server = server;
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // Binding port 0 lets the OS pick an unused port, which is read back from the
            // endpoint.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// As the catalogue browser does: loads the login page (which sets the session cookie),
        /// logs in on it when a user is given, and hands the cookie on as on LoadCompleted.
        /// </summary>
        private void Browse(string user)
        {
            UriHelper.ServerHost = "localhost";
            UriHelper.ServerPort = _server.Port;
            var page = UriHelper.BuildUri("client/page/login", "?version=1.0");
            var browser = new CookieContainer();
            // The first GET only obtains the session cookie; with no user, the session stays
            // logged out.
            Request(browser, page, null);
            if (user != null)
            {
                Request(browser, page, "user=" + Uri.EscapeDataString(user));
            }

            // The cookie must be a 32-digit lowercase hex id before it is passed on.
            var sessionId = browser.GetCookies(page)["sessionid"].Value;
            Assert.Matches("^[0-9a-f]{32}$", sessionId);
            // The domain is set so the operators send the cookie to the same host.
            NetOperator.SessionCookie = new Cookie("sessionid", sessionId) { Domain = page.Host };
        }

        private static void Request(CookieContainer cookies, Uri uri, string form)
        {
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.CookieContainer = cookies;
            if (form != null)
            {
                var body = Encoding.UTF8.GetBytes(form);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }

            // Closing the response frees the connection, and the cookies it set land in the
            // container.
            request.GetResponse().Close();
        }

        private static string TempFile(byte[] content)
        {
            var file = FileHelper.GetRandomFileNameIn(AppFolders.Temporary);
            File.WriteAllBytes(file, content);
            return file;
        }

        [Fact]
        public void LogsInAndChecksTheStatus()
        {
            Browse(null);
            Assert.False(NetOperator.CheckLoginStatus());
            Browse("tester@test");
            Assert.True(NetOperator.CheckLoginStatus());
        }

        [Fact]
        public void UploadsADesignWithSnapshotListsAndDownloadsIt()
        {
            Browse("owner@test");
            // Casting i*7 to byte wraps it, for example 40*7=280 becomes 24, giving varied content
            // that a byte-for-byte comparison can check.
            var content = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            var design = DesignOperator.Create("Flat 1", "two rooms", TempFile(content));
            Assert.True(design.Upload());
            Assert.True(design.UploadSnapshot(new MemoryStream(new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 })));

            // The listing is fetched with the operators' wrapper so that it carries the session
            // cookie.
            var list = HttpWrapper.GetInstance(UriHelper.CurrentHostUri).GetStringByGet("/client/design/list/", null);
            Assert.Contains("Flat 1", list);
            Assert.Contains("function openSelectedDesign()", list);
            // Value is the whole download path used for the later download, and group 1 is the
            // bare id under which the snapshot is stored as a .jpg file.
            var uuid = Regex.Match(list, "/client/design/download/([0-9a-f]{32})/");
            Assert.True(File.Exists(Path.Combine(_server.Data, "designs", uuid.Groups[1].Value + ".jpg")));

            var back = DesignOperator.Create("Flat 1", "two rooms");
            back.Url = uuid.Value;
            Assert.True(back.Download());
            Assert.Equal(content, File.ReadAllBytes(back.FilePath));
        }

        [Fact]
        public void UnknownRecipientsComeBack()
        {
            Browse("sharer@test");
            var design = DesignOperator.Create("Shared", "for a friend", TempFile(new byte[] { 1, 2, 3 }));
            // Two recipients separated by "; ": the upload still succeeds, and only the one
            // address the server reports as unknown comes back.
            var result = design.Upload("friend@localhost; nobody@test", true);
            Assert.True(result.DidSucceed);
            Assert.Equal(new[] { "nobody@test" }, result.UsersNotFound);
        }

        [Fact]
        public void GivesModelUrlsAndModels()
        {
            Browse(null);
            var urls = ProductOperator.GetModelUrls(new[] { 101, 401, 999 });
            // Id 999 has no model, so it is left out of the keys rather than mapped to an empty
            // entry.
            Assert.Equal(new[] { 101, 401 }, urls.Keys.OrderBy(k => k));
            var info = ProductOperator.Create(401).GetInfo();
            Assert.Equal("/Product/WiringFixture/Outlet/HighVoltageOutlet/LightFixture", info.ProductClass);
            Assert.Equal(urls[401], info.ProductUrl);

            var file = FileHelper.GetRandomFileNameIn(AppFolders.Temporary);
            Assert.True(ProductOperator.DownloadModel(urls[401], file));
            var text = Encoding.ASCII.GetString(File.ReadAllBytes(file));
            // The model arrives as a zip archive (signature "PK") containing the named entries.
            Assert.StartsWith("PK", text);
            Assert.Contains("metadata.json", text);
            Assert.Contains("3d_model.xaml", text);
        }

        [Fact]
        public void UploadsAProductModel()
        {
            Browse("maker@test");
            var model = FileHelper.GetRandomFileNameIn(AppFolders.Temporary);
            // This overload takes a product id rather than a URL, and it fetches the current model
            // to upload again.
            Assert.True(ProductOperator.DownloadModel(202, model));
            var before = ProductOperator.GetModelUrls(new[] { 202 })[202];

            var upload = ProductOperator.Create(202);
            upload.FilePath = model;
            upload.Description = "new carpet";
            Assert.True(upload.Upload().DidSucceed);

            var after = ProductOperator.Create(202).GetInfo().ProductUrl;
            // A successful upload gives the product a new model URL, and that URL returns the
            // uploaded bytes.
            Assert.NotEqual(before, after);
            var back = FileHelper.GetRandomFileNameIn(AppFolders.Temporary);
            Assert.True(ProductOperator.DownloadModel(after, back));
            Assert.Equal(File.ReadAllBytes(model), File.ReadAllBytes(back));
        }

        [Fact]
        public void SendsACrashReport()
        {
            Browse(null);
            // A fresh GUID ties the report file to this test, since the log is shared across the
            // process.
            var marker = Guid.NewGuid().ToString();
            Log.Error("crashed: {0}", marker);
            LogOperator.CloseAndSendReport();
            Assert.Contains(Directory.GetFiles(Path.Combine(_server.Data, "reports")), f => File.ReadAllText(f).Contains(marker));
        }

        [Fact]
        public void NotLoggedInCannotUpload()
        {
            Browse(null);
            Assert.False(NetOperator.CheckLoginStatus());
            // Without a login, Upload reports failure instead of throwing.
            Assert.False(DesignOperator.Create("Nope", null, TempFile(new byte[] { 1 })).Upload());
        }

        [Fact]
        public void TheRootKeepsThePort()
        {
            // Port 80 here shows that GetRootUri keeps the port of the URI it is given, not the
            // one configured in UriHelper.
            UriHelper.ServerPort = 80;
            var page = new Uri("http://localhost:" + _server.Port + "/client/page/login?version=1.0");
            Assert.Equal(new Uri("http://localhost:" + _server.Port + "/"), UriHelper.GetRootUri(page));
        }

        [Fact]
        public void ServerMissing()
        {
            // A just-freed port has no listener, so every call below fails to connect, and each
            // must return false or null rather than throw.
            UriHelper.ServerPort = FreePort();
            NetOperator.SessionCookie = new Cookie("sessionid", new string('a', 32)) { Domain = "localhost" };
            Assert.False(NetOperator.CheckLoginStatus());
            Assert.Null(ProductOperator.Create(101).GetInfo());
            Assert.False(ProductOperator.DownloadModel(101, FileHelper.GetRandomFileNameIn(AppFolders.Temporary)));
        }

        [Fact]
        public void AFailedUpload()
        {
            Browse("maker@test");
            var upload = ProductOperator.Create(301);
            upload.FilePath = TempFile(Encoding.UTF8.GetBytes("not a product model"));
            Assert.False(upload.Upload().DidSucceed);
            // A rejected file leaves the product's model URL unchanged, still ending in
            // 301-0.fpmf.
            Assert.EndsWith("/301-0.fpmf", ProductOperator.Create(301).GetInfo().ProductUrl);
        }
    }
}
