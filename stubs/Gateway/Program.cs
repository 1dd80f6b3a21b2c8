// Stands in for the cargo driver gateway server: runs GatewayServer on 127.0.0.1 until Enter or end of input.
using System;

namespace DriverApp.Gateway
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            var server = new GatewayServer { Log = Console.Out };
            server.Start(port);
            Console.WriteLine("Cargo driver gateway stand-in on http://127.0.0.1:{0}/ (Enter to stop)", port);
            if (Console.ReadLine() == null)
            {
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            server.Stop();
        }
    }
}
