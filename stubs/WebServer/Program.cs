// Stand-in for the vendor's web site, which cannot be had here: the update check, and the help,
// user guide, buy and download pages. /version answers the update check's POST with the
// "Version=<version>" line of a version file; any other path gets a plain page naming it.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace WebServer
{
    public static class Program
    {
        /// <summary>
        /// Serves http://localhost:&lt;port&gt;/ until stopped.
        /// Arguments: [port (8290)] [version file (version.txt beside the program)].
        /// </summary>
        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "8290";
            string versionFile = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "version.txt");

            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("Serving http://localhost:{0}/ (version file {1}); Ctrl+C stops.", port, versionFile);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                string body;
                if (request.Url.AbsolutePath == "/version")
                {
                    // The file is read on each request, so a new version is offered without a restart.
                    body = File.ReadAllText(versionFile).Trim() + "\n";
                    context.Response.ContentType = "text/plain";
                }
                else
                {
                    string path = WebUtility.HtmlEncode(request.Url.PathAndQuery);
                    body = "<html><head><title>" + path + "</title></head><body><h1>" + path + "</h1></body></html>\n";
                    context.Response.ContentType = "text/html";
                }
                Console.WriteLine("{0} {1}", request.HttpMethod, request.Url.PathAndQuery);

                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
