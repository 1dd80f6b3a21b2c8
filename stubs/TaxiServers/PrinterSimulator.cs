// Stands in for the Bluetooth receipt printer: keeps and prints the UTF-16LE text it is sent, answers ESC M D with its status.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace TaxiServers
{
    public class PrinterSimulator : LoopbackServer
    {
        public const string Status = "PRINTER READY";
        private static readonly Encoding Cp437;

        static PrinterSimulator()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Cp437 = Encoding.GetEncoding(437);
        }

        protected override void Serve(NetworkStream stream)
        {
            MemoryStream text = new MemoryStream();
            byte[] buffer = new byte[4096];
            int n;
            while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                // ESC M D asks for the status
                if (n >= 3 && buffer[0] == 27 && buffer[1] == 77 && buffer[2] == 68)
                {
                    Received("ESC M D");
                    byte[] answer = Encoding.ASCII.GetBytes(Status + "\x03");
                    stream.Write(answer, 0, answer.Length);
                    continue;
                }
                text.Write(buffer, 0, n);
            }
            if (text.Length > 0)
            {
                StringBuilder printed = new StringBuilder();
                foreach (char c in Encoding.Unicode.GetString(text.ToArray()))
                {
                    // a WOOSIM printer gets the letters åäöéü as code page 437 bytes
                    printed.Append(c >= 0x80 && c < 0xA0 ? Cp437.GetString(new byte[] { (byte)c }) : c.ToString());
                }
                Received(printed.ToString());
            }
        }
    }
}
