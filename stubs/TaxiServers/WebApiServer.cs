// Stands in for the taxi web API (login config, zones, tariffs), the app store page of the update check and the update download.
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace TaxiServers
{
    public class WebApiServer : LoopbackServer
    {
        private readonly string _folder;

        // folder: config.txt, zones.json, tariffs.json, version.txt, update.apk
        public WebApiServer(string folder)
        {
            _folder = folder;
        }

        protected override void Serve(NetworkStream stream)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string request = reader.ReadLine();
            // The headers are read up to the blank line and any request body is left unread,
            // unlike an HTTP server, which reads a body of the length the request gives.
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            if (request == null)
            {
                return;
            }
            string target = request.Split(' ')[1];
            Received("GET " + target);
            string path = target.Split('?')[0];
            bool md5 = target.Contains("md5=True");

            string type = "text/plain; charset=utf-8";
            byte[] body = null;
            if (path.EndsWith("/webapi/driverapp.php"))
            {
                body = Encoding.UTF8.GetBytes(string.Join("\r\n", File.ReadAllLines(FilePath("config.txt"))));
            }
            else if (path.EndsWith("/webapi/getzones.php"))
            {
                body = JsonOrMd5("zones.json", md5, ref type);
            }
            else if (path.EndsWith("/restapi/gettariffs.php"))
            {
                body = JsonOrMd5("tariffs.json", md5, ref type);
            }
            else if (path.EndsWith("/store/apps/details"))
            {
                type = "text/html; charset=utf-8";
                string version = File.ReadAllText(FilePath("version.txt")).Trim();
                body = Encoding.UTF8.GetBytes("<html><body><h1>driverApp</h1>\r\n<div itemprop=\"softwareVersion\"> " + version
                    + " </div>\r\n<p>Current version</p></body></html>\r\n");
            }
            else if (path.StartsWith("/dl/"))
            {
                type = "application/vnd.android.package-archive";
                body = File.ReadAllBytes(FilePath("update.apk"));
            }

            string status = body == null ? "404 Not Found" : "200 OK";
            body = body ?? Encoding.ASCII.GetBytes("not found");
            byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type + "\r\nContent-Length: " + body.Length
                + "\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Write(body, 0, body.Length);
            Console.WriteLine("-> " + status + ", " + body.Length + " bytes");
        }

        private string FilePath(string name)
        {
            return Path.Combine(_folder, name);
        }

        private byte[] JsonOrMd5(string name, bool md5, ref string type)
        {
            byte[] data = File.ReadAllBytes(FilePath(name));
            if (md5)
            {
                return Encoding.ASCII.GetBytes(Convert.ToHexString(MD5.HashData(data)).ToLowerInvariant());
            }
            type = "application/json; charset=utf-8";
            return data;
        }
    }
}
