// Stands in for the TTDS dispatch server: CRLF lines in cp1252, fields split by ";;"; answers D1 logins from a drivers file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace TaxiServers
{
    public class TtdsServer : LoopbackServer
    {
        private static readonly Encoding Cp1252;
        // "car;;driver;;password" -> driver name
        private readonly Dictionary<string, string> _drivers = new Dictionary<string, string>();

        static TtdsServer()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Cp1252 = Encoding.GetEncoding(1252);
        }

        // driversFile: lines "car;;driver;;password;;name"
        public TtdsServer(string driversFile)
        {
            foreach (string line in File.ReadAllLines(driversFile))
            {
                string[] f = line.Split(";;");
                if (f.Length >= 4)
                {
                    _drivers[f[0] + ";;" + f[1] + ";;" + f[2]] = f[3];
                }
            }
        }

        // sends one line to every connected car
        public void Send(string line)
        {
            Console.WriteLine("-> " + line);
            SendAll(Cp1252.GetBytes(line + "\r\n"));
        }

        protected override void Serve(NetworkStream stream)
        {
            StreamReader reader = new StreamReader(stream, Cp1252);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line == "")
                {
                    continue;
                }
                Received(line);
                string[] f = line.Split(";;");
                if (f[0] == "D1" && f.Length >= 4)
                {
                    string name;
                    string answer = _drivers.TryGetValue(f[1] + ";;" + f[2] + ";;" + f[3], out name) ? "D1;;1;;" + name : "D1;;0";
                    byte[] bytes = Cp1252.GetBytes(answer + "\r\n");
                    stream.Write(bytes, 0, bytes.Length);
                    Console.WriteLine("-> " + answer);
                }
            }
            Received("(closed)");
        }
    }
}
