// Starts one of the stand-ins for the taxi app's servers and devices (TTDS, web API, printer, Digitax F1) on 127.0.0.1.
using System;
using System.Threading;

namespace TaxiServers
{
    public static class Program
    {
        private const string Help = @"usage: TaxiServers <server> <port> [...]
  ttds <port> <drivers-file>   TTDS dispatch server; drivers-file lines car;;driver;;password;;name;
                               each line typed on the input is sent to the connected car(s)
  web <port> <folder>          taxi web API, update check page and update file, from the files in folder
  printer <port>               Bluetooth receipt printer
  digitax <port>               Digitax F1 taximeter";

        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[1], out port))
            {
                Console.WriteLine(Help);
                return 1;
            }
            LoopbackServer server;
            switch (args[0])
            {
                case "ttds":
                    server = args.Length > 2 ? new TtdsServer(args[2]) : null;
                    break;
                case "web":
                    server = args.Length > 2 ? new WebApiServer(args[2]) : null;
                    break;
                case "printer":
                    server = new PrinterSimulator();
                    break;
                case "digitax":
                    server = new DigitaxSimulator();
                    break;
                default:
                    server = null;
                    break;
            }
            if (server == null)
            {
                Console.WriteLine(Help);
                return 1;
            }
            server.Start(port);
            Console.WriteLine(args[0] + " listening on 127.0.0.1:" + server.Port);

            TtdsServer ttds = server as TtdsServer;
            string line;
            while (ttds != null && (line = Console.ReadLine()) != null)
            {
                if (line != "")
                {
                    ttds.Send(line);
                }
            }
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
