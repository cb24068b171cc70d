// Stand-in for the Windows Media Format interop the network streaming uses: the writer's network
// sink with its client list and address access lists. Opened on a port, the sink listens on 127.0.0.1
// only (StandIns/LoopbackServer.cs) until it is closed, and sends what reaches the WM ASF Writer it was
// added to to each client that connected, up to its maximum; it turns away an address that its exclude
// list holds and its include list does not.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using StandIns;

namespace WindowsMediaLib
{
    /// <summary>Access entry type: clients excluded (blocked) or included (allowed).</summary>
    public enum AEType
    {
        Exclude = 0x65,
        Include = 0x69
    }

    public enum NetProtocol
    {
        HTTP = 0
    }

    public interface IWMWriterNetworkSink
    {
        int SetMaximumClients(int maxClients);
        int SetNetworkProtocol(NetProtocol protocol);
        int GetHostURL(StringBuilder url, ref int urlLength);
        int Open(ref int portNum);
        int Disconnect();
        int Close();
    }

    public interface IWMClientConnections
    {
        int GetClientCount(out int clients);
    }

    public interface IWMClientConnections2 : IWMClientConnections
    {
        int GetClientInfo(int clientNum, StringBuilder networkAddress, ref int networkAddressLength, StringBuilder port, ref int portLength, StringBuilder dnsName, ref int dnsNameLength);
    }

    public interface IWMAddressAccess
    {
        int GetAccessEntryCount(AEType type, out int count);
        int RemoveAccessEntry(AEType type, int index);
    }

    public interface IWMAddressAccess2 : IWMAddressAccess
    {
        int AddAccessEntryEx(AEType type, string address, string mask);
    }

    public static class WMUtils
    {
        /// <summary>The codec enumeration setting that asks for VBR formats.</summary>
        public const string g_wszVBREnabled = "_VBRENABLED";

        /// <summary>Creates the profile manager (the stand-in in StandIns/WindowsMediaD.cs).</summary>
        public static void WMCreateProfileManager(out IWMProfileManager profileManager)
        {
            profileManager = new StandIns.WMProfileManager();
        }

        /// <summary>Creates the writer's network sink (the stand-in below).</summary>
        public static void WMCreateWriterNetworkSink(out IWMWriterNetworkSink sink)
        {
            sink = new WMWriterNetworkSink();
        }
    }

    /// <summary>The stand-in network sink: serves the writer's stream on 127.0.0.1 to the clients its access lists let in.</summary>
    public class WMWriterNetworkSink : IWMWriterNetworkSink, IWMClientConnections2, IWMAddressAccess2
    {
        private const int InvalidArgument = unchecked((int)0x80070057);
        private readonly Dictionary<AEType, List<KeyValuePair<uint, uint>>> access = new Dictionary<AEType, List<KeyValuePair<uint, uint>>>
        {
            { AEType.Exclude, new List<KeyValuePair<uint, uint>>() },
            { AEType.Include, new List<KeyValuePair<uint, uint>>() }
        };

        private readonly LoopbackServer server = new LoopbackServer { MaximumClients = 5 };
        private int port;

        public WMWriterNetworkSink()
        {
            server.Refuses = address => Listed(AEType.Exclude, address) && !Listed(AEType.Include, address);
        }

        public int SetMaximumClients(int maxClients)
        {
            server.MaximumClients = maxClients;
            return 0;
        }

        public int SetNetworkProtocol(NetProtocol protocol)
        {
            return 0;
        }

        public int GetHostURL(StringBuilder url, ref int urlLength)
        {
            string text = "http://127.0.0.1:" + port;
            if (url != null && urlLength > text.Length)
                url.Append(text);
            urlLength = text.Length + 1;
            return 0;
        }

        public int Open(ref int portNum)
        {
            port = portNum;
            server.Start(port);
            return 0;
        }

        public int Disconnect()
        {
            server.Disconnect();
            return 0;
        }

        public int Close()
        {
            server.Stop();
            return 0;
        }

        /// <summary>Sends what reached the writer to the clients.</summary>
        public void Send(byte[] data, int length)
        {
            server.Send(data, length);
        }

        public int GetClientCount(out int clients)
        {
            clients = server.Clients.Count;
            return 0;
        }

        public int GetClientInfo(int clientNum, StringBuilder networkAddress, ref int networkAddressLength, StringBuilder port, ref int portLength, StringBuilder dnsName, ref int dnsNameLength)
        {
            List<IPEndPoint> clients = server.Clients;
            if (clientNum < 0 || clientNum >= clients.Count)
                return InvalidArgument;

            string address = clients[clientNum].Address.ToString(), number = clients[clientNum].Port.ToString();
            networkAddress?.Append(address);
            port?.Append(number);
            networkAddressLength = address.Length + 1;
            portLength = number.Length + 1;
            dnsNameLength = 1; // no name is looked up
            return 0;
        }

        public int GetAccessEntryCount(AEType type, out int count)
        {
            count = access.TryGetValue(type, out var list) ? list.Count : 0;
            return list == null ? InvalidArgument : 0;
        }

        public int RemoveAccessEntry(AEType type, int index)
        {
            if (!access.TryGetValue(type, out var list) || index < 0 || index >= list.Count)
                return InvalidArgument;

            lock (access)
                list.RemoveAt(index);
            return 0;
        }

        public int AddAccessEntryEx(AEType type, string address, string mask)
        {
            if (!access.TryGetValue(type, out var list) || !IPAddress.TryParse(address, out IPAddress ip) || !IPAddress.TryParse(mask, out IPAddress bits))
                return InvalidArgument;

            lock (access)
                list.Add(new KeyValuePair<uint, uint>(Bits(ip), Bits(bits)));
            return 0;
        }

        /// <summary>Whether an entry of the list matches the address under its mask.</summary>
        private bool Listed(AEType type, IPAddress address)
        {
            lock (access)
                return access[type].Exists(e => ((Bits(address) ^ e.Key) & e.Value) == 0);
        }

        private static uint Bits(IPAddress address) => BitConverter.ToUInt32(address.GetAddressBytes(), 0);
    }
}
