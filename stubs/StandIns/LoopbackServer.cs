// Stand-in for the listening side of the network servers the engine streams through (its RTSP server
// sink, the Windows Media network sink): listens on 127.0.0.1 only, at the port it is given, keeps the
// clients that connect (up to a maximum, turning away an address it is told to refuse) and sends each
// client the bytes it is given.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace StandIns
{
    public class LoopbackServer
    {
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener listener;

        /// <summary>The most clients served at once.</summary>
        public int MaximumClients { get; set; } = int.MaxValue;

        /// <summary>Whether a client from the address is turned away; null turns none away.</summary>
        public Func<IPAddress, bool> Refuses { get; set; }

        /// <summary>The addresses and ports of the clients connected now.</summary>
        public List<IPEndPoint> Clients
        {
            get { lock (clients) return clients.ConvertAll(c => (IPEndPoint)c.Client.RemoteEndPoint); }
        }

        public void Start(int port)
        {
            if (listener != null)
                return;

            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Accept(listener);
        }

        /// <summary>Stops listening and drops the clients.</summary>
        public void Stop()
        {
            listener?.Stop();
            listener = null;
            Disconnect();
        }

        public void Disconnect()
        {
            lock (clients)
            {
                clients.ForEach(c => c.Close());
                clients.Clear();
            }
        }

        private void Accept(TcpListener server)
        {
            server.BeginAcceptTcpClient(result =>
            {
                try
                {
                    TcpClient client = server.EndAcceptTcpClient(result);
                    lock (clients)
                    {
                        if (clients.Count < MaximumClients && Refuses?.Invoke(((IPEndPoint)client.Client.RemoteEndPoint).Address) != true)
                            clients.Add(client);
                        else
                            client.Close();
                    }
                    Accept(server);
                }
                catch (Exception)
                {
                    // the listener was stopped
                }
            }, null);
        }

        /// <summary>Sends the data to every connected client; a client that went away is dropped.</summary>
        public void Send(byte[] data, int length)
        {
            TcpClient[] now;
            lock (clients)
                now = clients.ToArray();
            foreach (TcpClient client in now)
            {
                try
                {
                    client.GetStream().Write(data, 0, length);
                }
                catch (Exception)
                {
                    lock (clients)
                        clients.Remove(client);
                    client.Close();
                }
            }
        }
    }
}
