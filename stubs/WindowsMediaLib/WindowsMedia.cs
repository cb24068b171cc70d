// Stand-in for the Windows Media Format interop the network streaming uses: the writer's network
// sink with its client list and address access lists. There is no network here: the sink keeps the
// port, limit and access entries it is given and has no clients.
using System;
using System.Collections.Generic;
using System.Text;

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
        int GetMaximumClients(out int maxClients);
        int SetNetworkProtocol(NetProtocol protocol);
        int GetNetworkProtocol(out NetProtocol protocol);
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
        int GetAccessEntryEx(AEType type, int index, out string address, out string mask);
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

    /// <summary>The stand-in network sink: keeps its settings and access lists; no client ever connects.</summary>
    public class WMWriterNetworkSink : IWMWriterNetworkSink, IWMClientConnections2, IWMAddressAccess2
    {
        private const int InvalidArgument = unchecked((int)0x80070057);
        private readonly Dictionary<AEType, List<KeyValuePair<string, string>>> access = new Dictionary<AEType, List<KeyValuePair<string, string>>>
        {
            { AEType.Exclude, new List<KeyValuePair<string, string>>() },
            { AEType.Include, new List<KeyValuePair<string, string>>() }
        };

        private int maximumClients = 5;
        private NetProtocol protocol;
        private int port;

        public bool IsOpen { get; private set; }

        public int SetMaximumClients(int maxClients)
        {
            maximumClients = maxClients;
            return 0;
        }

        public int GetMaximumClients(out int maxClients)
        {
            maxClients = maximumClients;
            return 0;
        }

        public int SetNetworkProtocol(NetProtocol protocol)
        {
            this.protocol = protocol;
            return 0;
        }

        public int GetNetworkProtocol(out NetProtocol protocol)
        {
            protocol = this.protocol;
            return 0;
        }

        public int GetHostURL(StringBuilder url, ref int urlLength)
        {
            string text = "http://" + Environment.MachineName + ":" + port;
            if (url != null && urlLength > text.Length)
                url.Append(text);
            urlLength = text.Length + 1;
            return 0;
        }

        public int Open(ref int portNum)
        {
            port = portNum;
            IsOpen = true;
            return 0;
        }

        public int Disconnect()
        {
            return 0;
        }

        public int Close()
        {
            IsOpen = false;
            return 0;
        }

        public int GetClientCount(out int clients)
        {
            clients = 0;
            return 0;
        }

        public int GetClientInfo(int clientNum, StringBuilder networkAddress, ref int networkAddressLength, StringBuilder port, ref int portLength, StringBuilder dnsName, ref int dnsNameLength)
        {
            return InvalidArgument;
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

            list.RemoveAt(index);
            return 0;
        }

        public int GetAccessEntryEx(AEType type, int index, out string address, out string mask)
        {
            address = mask = null;
            if (!access.TryGetValue(type, out var list) || index < 0 || index >= list.Count)
                return InvalidArgument;

            address = list[index].Key;
            mask = list[index].Value;
            return 0;
        }

        public int AddAccessEntryEx(AEType type, string address, string mask)
        {
            if (!access.TryGetValue(type, out var list) || string.IsNullOrEmpty(address))
                return InvalidArgument;

            list.Add(new KeyValuePair<string, string>(address, mask));
            return 0;
        }
    }
}
