// Base of the server and device stand-ins for the taxi app: a TCP listener on 127.0.0.1 that keeps and prints what it receives.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TaxiServers
{
    public abstract class LoopbackServer
    {
        private TcpListener _listener;
        private readonly List<NetworkStream> _streams = new List<NetworkStream>();
        private readonly BlockingCollection<string> _received = new BlockingCollection<string>();

        public int Port { get; private set; }

        // port 0 takes a free port, see Port
        public void Start(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
            lock (_streams)
            {
                foreach (NetworkStream s in _streams)
                {
                    s.Close();
                }
            }
        }

        // the next received entry that starts with prefix, or null after timeoutMs; entries before it are dropped
        public string WaitFor(string prefix, int timeoutMs = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            string item;
            while (_received.TryTake(out item, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
            {
                if (item.StartsWith(prefix))
                {
                    return item;
                }
            }
            return null;
        }

        protected abstract void Serve(NetworkStream stream);

        protected void Received(string item)
        {
            Console.WriteLine("<- " + item);
            _received.Add(item);
        }

        protected void SendAll(byte[] bytes)
        {
            lock (_streams)
            {
                foreach (NetworkStream s in _streams)
                {
                    try
                    {
                        s.Write(bytes, 0, bytes.Length);
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => Run(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // stopped
            }
        }

        private void Run(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            lock (_streams)
            {
                _streams.Add(stream);
            }
            try
            {
                Serve(stream);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            lock (_streams)
            {
                _streams.Remove(stream);
            }
            client.Close();
        }
    }
}
