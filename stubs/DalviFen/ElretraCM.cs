// Stands in for the native COM sync engine (DalviFen): the connection manager, discovery and the
// links. Other devices are folders named in devices.xml; incoming connections come on loopback.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace DalviFen
{
    /// <summary>
    /// The connection manager. ProgressReport is raised on the thread that created it (through its
    /// SynchronizationContext), or on a worker thread when it had none.
    /// </summary>
    public class ElretraCM : DElretraConnectionEvents_Event
    {
        private readonly UltrasyncLib lib;
        private readonly SynchronizationContext context = SynchronizationContext.Current;
        private readonly Dictionary<int, ElretraConnection> links = new Dictionary<int, ElretraConnection>();
        private int lastId, lastIncomingId;

        internal ElretraCM(UltrasyncLib lib)
        {
            this.lib = lib;
        }

        public event DElretraConnectionEvents_ProgressReportEventHandler ProgressReport;

        internal void Report(int id, ConnectProgress progress)
        {
            if (context != null)
            {
                context.Post(_ => ProgressReport?.Invoke(id, progress), null);
            }
            else
            {
                ThreadPool.QueueUserWorkItem(_ => ProgressReport?.Invoke(id, progress));
            }
        }

        /// <summary>Intel STC is not on these machines, so enabling it throws.</summary>
        public void EnableConnectionType(ConnectionType type)
        {
            if (type == ConnectionType.IntelSTCConnectionType)
            {
                throw new NotSupportedException("Intel STC is not available on this machine");
            }
        }

        /// <summary>
        /// Accepts connections on the loopback address. A peer that sends one line
        /// "name user password" becomes an incoming connection with a negative id.
        /// </summary>
        public void Listen(ConnectionType type, string port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(port));
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Accept(client, type)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Accept(TcpClient client, ConnectionType type)
        {
            StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
            string[] words = (reader.ReadLine() ?? "").Split(' ');
            if (words.Length < 3)
            {
                client.Close();
                return;
            }
            int id = Interlocked.Decrement(ref lastIncomingId);
            Add(new ElretraConnection(id, type)
            {
                Client = client, Reader = reader, PeerName = string.Join(" ", words, 0, words.Length - 2),
                User = words[words.Length - 2], Password = words[words.Length - 1]
            });
            Report(id, ConnectProgress.ConnectComplete);
        }

        /// <summary>
        /// This machine is not announced: the devices this engine finds are those in devices.xml.
        /// </summary>
        public void EnableDiscovery(ushort port, Capabilities caps, ref byte userData, int length)
        {
        }

        public uint GetNumberOfDiscoveredDevices()
        {
            return (uint)Devices().Count;
        }

        public DiscoveredDevice getDiscoveredDevice(uint i)
        {
            return Devices()[(int)i];
        }

        /// <summary>Reads devices.xml, on each call; a missing or unreadable file gives none.</summary>
        private List<DiscoveredDevice> Devices()
        {
            try
            {
                return XElement.Load(lib.Dir + "/devices.xml").Elements("Device").Select(d => new DiscoveredDevice(ConnectionType.UDPConnectionType,
                    (string)d.Attribute("name"), (string)d.Attribute("root"), (string)d.Attribute("user"), (string)d.Attribute("password"),
                    (uint?)d.Attribute("sslPort") ?? 0, d.Element("UserData")?.ToString(SaveOptions.DisableFormatting) ?? "")).ToList();
            }
            catch (Exception)
            {
                return new List<DiscoveredDevice>();
            }
        }

        /// <summary>An STC device; it has no folder, so connecting to it fails.</summary>
        public DiscoveredDevice CreateDiscoveredDevice(ConnectionType type, string name, string guid)
        {
            return new DiscoveredDevice(type, name, null, null, null, 0, "");
        }

        public int GetNextConnectionID()
        {
            return Interlocked.Increment(ref lastId);
        }

        /// <summary>
        /// Returns at once; ProgressReport then says ConnectComplete when the device's folder
        /// exists, else ConnectFailed.
        /// </summary>
        public void ConnectAsync(DiscoveredDevice device, int id, ConnectionType type)
        {
            if (device.Root != null && Directory.Exists(device.Root))
            {
                Add(new ElretraConnection(id, type) { Device = device });
                Report(id, ConnectProgress.ConnectComplete);
            }
            else
            {
                Report(id, ConnectProgress.ConnectFailed);
            }
        }

        public ElretraConnection GetConnection(int id)
        {
            lock (links)
            {
                return links.TryGetValue(id, out ElretraConnection link) ? link : null;
            }
        }

        private void Add(ElretraConnection link)
        {
            lock (links)
            {
                links[link.Id] = link;
            }
        }

        internal void Drop(int id)
        {
            lock (links)
            {
                if (links.Remove(id, out ElretraConnection link))
                {
                    link.Client?.Close();
                }
            }
        }
    }

    /// <summary>
    /// A device from devices.xml: a folder standing in for its file system, the user and password
    /// it takes (none: any), and the discovery user data.
    /// </summary>
    public class DiscoveredDevice
    {
        internal readonly string Root, User, Password;
        private readonly byte[] userData;

        internal DiscoveredDevice(ConnectionType type, string name, string root, string user, string password, uint sslPort, string userData)
        {
            this.type = type;
            this.name = name;
            Root = root;
            User = user;
            Password = password;
            SSLPort = sslPort;
            this.userData = Encoding.UTF8.GetBytes(userData);
        }

        public Capabilities Capabilities
        {
            get { return Capabilities.NoCapabilities; }
        }

        public ConnectionType type { get; }

        public uint SSLPort { get; }

        public string name { get; }

        public uint userDataLength
        {
            get { return (uint)userData.Length; }
        }

        /// <summary>Copies up to length bytes of user data into the buffer that starts at data.</summary>
        public void GetUserData(ref uint length, ref byte data)
        {
            int n = Math.Min((int)length, userData.Length);
            userData.AsSpan(0, n).CopyTo(MemoryMarshal.CreateSpan(ref data, n));
            length = (uint)n;
        }

        public string GetAvatarFile()
        {
            return null;
        }
    }

    /// <summary>A link made by the CM: to a device (outgoing) or from a loopback peer (incoming).</summary>
    public class ElretraConnection
    {
        internal readonly int Id;
        internal DiscoveredDevice Device;
        internal TcpClient Client;
        internal StreamReader Reader;
        internal string PeerName, User, Password;

        internal ElretraConnection(int id, ConnectionType type)
        {
            Id = id;
            ConnectionType = type;
        }

        public ConnectionType ConnectionType { get; }
    }

    /// <summary>An Intel STC link; none are made on these machines.</summary>
    public class STCConnection : ElretraConnection
    {
        internal STCConnection(int id) : base(id, ConnectionType.IntelSTCConnectionType)
        {
        }

        public bool isSelf { get; }
    }
}
