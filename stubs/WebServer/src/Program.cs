// Stand-in for the program's web server (not the real one): starts it on a loopback port.
using System;
using System.Threading;

namespace BelleLix.WebServer
{
    public static class Program
    {
        /// <summary>
        /// BelleLix.WebServer.exe [--port 8765] [--data folder (default: data beside the exe)]
        /// </summary>
        public static int Main(string[] args)
        {
            int port = 8765;
            string data = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port" && int.TryParse(args[i + 1], out port))
                {
                    continue;
                }

                if (args[i] != "--data")
                {
                    Console.Error.WriteLine("usage: BelleLix.WebServer.exe [--port 8765] [--data folder]");
                    return 1;
                }

                data = args[i + 1];
            }

            var server = new StandInServer(port, data);
            server.Start();
            Console.WriteLine("Serving http://localhost:{0}/ , data in {1}", port, System.IO.Path.GetFullPath(data));
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
