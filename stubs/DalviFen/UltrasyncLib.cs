// Stands in for the native COM sync engine (DalviFen): the engine root, the user list and the
// sync jobs. Its files live in <ApplicationData>/DalviFen: config.xml, hub/, devices.xml (the
// other devices, each a folder), users.xml, jobs/ and work/ (list, preview and errors files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace DalviFen
{
    /// <summary>
    /// The engine root: config file, connection manager, connections, users and sync jobs.
    /// </summary>
    public class UltrasyncLib
    {
        private readonly Dictionary<int, ultrasyncConnection> connections = new Dictionary<int, ultrasyncConnection>();
        private readonly Dictionary<string, SyncJobObject2> jobs = new Dictionary<string, SyncJobObject2>();
        private readonly userlist users;
        private ElretraCM cm;

        /// <summary>
        /// Creates the engine folder, with hub/, jobs/, work/ and a default config.xml when missing.
        /// </summary>
        public UltrasyncLib()
        {
            Dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "DalviFen").Replace('\\', '/');
            foreach (string sub in new[] { "hub", "jobs", "work" })
            {
                Directory.CreateDirectory(Dir + "/" + sub);
            }
            if (!File.Exists(GetConfigFilePath()))
            {
                new XElement("Config", new XElement("Net", new XAttribute("SpokePort", 8216))).Save(GetConfigFilePath());
            }
            users = new userlist(Dir + "/users.xml");
        }

        /// <summary>The engine folder, with forward slashes.</summary>
        internal string Dir { get; }

        public string GetConfigFilePath()
        {
            return Dir + "/config.xml";
        }

        /// <summary>Creates the connection manager on the calling (UI) thread.</summary>
        public void Init(Capabilities capabilities)
        {
            cm = new ElretraCM(this);
        }

        public ElretraCM GetCM()
        {
            return cm;
        }

        public userlist GetUserList()
        {
            return users;
        }

        /// <summary>The connection with this id, or null when there is none or it is gone.</summary>
        public ultrasyncConnection GetConnection(int id)
        {
            lock (connections)
            {
                return connections.TryGetValue(id, out ultrasyncConnection c) ? c : null;
            }
        }

        /// <summary>Makes the sync connection for a link the CM reported as ConnectComplete.</summary>
        public ultrasyncConnection CreateConnection(int id)
        {
            ultrasyncConnection c = new ultrasyncConnection(this, cm.GetConnection(id));
            lock (connections)
            {
                connections[id] = c;
            }
            return c;
        }

        internal void Drop(int id)
        {
            lock (connections)
            {
                connections.Remove(id);
            }
            cm.Drop(id);
        }

        /// <summary>The job of this name, read from jobs/ the first time, or null.</summary>
        public SyncJobObject GetSyncJob(string name)
        {
            lock (jobs)
            {
                if (!jobs.TryGetValue(name, out SyncJobObject2 job) && File.Exists(JobFile(name)))
                {
                    jobs[name] = job = new SyncJobObject2(JobFile(name), XElement.Load(JobFile(name)));
                }
                return job;
            }
        }

        public SyncJobObject CreateSyncJob(string name)
        {
            lock (jobs)
            {
                return jobs[name] = new SyncJobObject2(JobFile(name), null);
            }
        }

        private string JobFile(string name)
        {
            return Dir + "/jobs/" + string.Join("_", name.Split(Path.GetInvalidFileNameChars())) + ".xml";
        }
    }

    /// <summary>
    /// The users that incoming connections may log in as, kept in users.xml with salted password
    /// hashes.
    /// </summary>
    public class userlist
    {
        private readonly string file;
        private readonly List<XElement> users;

        internal userlist(string file)
        {
            this.file = file;
            users = File.Exists(file) ? XElement.Load(file).Elements("User").ToList() : new List<XElement>();
        }

        public uint numberOfUsers
        {
            get { lock (users) return (uint)users.Count; }
        }

        public string GetUsername(int index)
        {
            lock (users) return (string)users[index].Attribute("name");
        }

        public void RemoveUser(string username)
        {
            lock (users)
            {
                users.RemoveAll(u => (string)u.Attribute("name") == username);
                Save();
            }
        }

        public void AddUser(string username, string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(16);
            lock (users)
            {
                users.Add(new XElement("User", new XAttribute("name", username),
                    new XAttribute("salt", Convert.ToBase64String(salt)), new XAttribute("hash", Hash(password, salt))));
                Save();
            }
        }

        /// <summary>True when a user of this name has this password.</summary>
        internal bool Check(string username, string password)
        {
            lock (users)
            {
                return users.Any(u => (string)u.Attribute("name") == username &&
                    (string)u.Attribute("hash") == Hash(password ?? "", Convert.FromBase64String((string)u.Attribute("salt"))));
            }
        }

        private static string Hash(string password, byte[] salt)
        {
            return Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, salt, 100000, HashAlgorithmName.SHA256, 32));
        }

        private void Save()
        {
            new XElement("Users", users).Save(file);
        }
    }

    /// <summary>Size and last write time (UTC ticks) of a file at the last finished sync.</summary>
    internal record struct FileState(long Size, long Time);

    /// <summary>
    /// A sync job: fileset entries keyed by their left (local) path, each with a right (remote)
    /// path, a direction, display names, a GUID and the file list of its last finished sync.
    /// </summary>
    public class SyncJobObject
    {
        internal class Entry
        {
            public string Guid, Left, Right, LeftDisplay = "", RightDisplay = "";
            public SyncDirection Direction;
            public Dictionary<string, FileState> Files = new Dictionary<string, FileState>();
        }

        internal readonly List<Entry> Entries = new List<Entry>();
        private readonly string file;

        internal SyncJobObject(string file, XElement saved)
        {
            this.file = file;
            if (saved == null)
            {
                return;
            }
            advancedAttributes = (SyncAdvanced)(int)saved.Attribute("advanced");
            foreach (XElement e in saved.Elements("Entry"))
            {
                Entries.Add(new Entry
                {
                    Guid = (string)e.Attribute("guid"), Left = (string)e.Attribute("left"), Right = (string)e.Attribute("right"),
                    LeftDisplay = (string)e.Attribute("leftDisplay"), RightDisplay = (string)e.Attribute("rightDisplay"),
                    Direction = (SyncDirection)(int)e.Attribute("direction"),
                    Files = e.Elements("File").ToDictionary(f => (string)f.Attribute("path"), f => new FileState((long)f.Attribute("size"), (long)f.Attribute("time")))
                });
            }
        }

        public SyncAdvanced advancedAttributes { get; set; }

        public uint fileSetLength
        {
            get { return (uint)Entries.Count; }
        }

        public void GetFilesetEntry(uint i, out string left, out string right, out SyncDirection dir)
        {
            left = Entries[(int)i].Left;
            right = Entries[(int)i].Right;
            dir = Entries[(int)i].Direction;
        }

        public void GetFilesetEntryDisplayNames(string left, out string leftDisplay, out string rightDisplay)
        {
            leftDisplay = Find(left).LeftDisplay;
            rightDisplay = Find(left).RightDisplay;
        }

        public void SetFilesetEntryDisplayNames(string left, string leftDisplay, string rightDisplay)
        {
            Find(left).LeftDisplay = leftDisplay;
            Find(left).RightDisplay = rightDisplay;
        }

        public void SetFilesetEntryDirection(string left, SyncDirection dir)
        {
            Find(left).Direction = dir;
        }

        /// <summary>Adds an entry with a new GUID, replacing one with the same left path.</summary>
        public void AddFilesetEntry(string left, string right, SyncDirection dir)
        {
            RemoveFilesetEntry(left);
            Entries.Add(new Entry { Guid = System.Guid.NewGuid().ToString(), Left = left, Right = right, Direction = dir });
        }

        public void RemoveFilesetEntry(string left)
        {
            Entries.RemoveAll(e => e.Left == left);
        }

        /// <summary>Saves the job in jobs/; false when it cannot be written.</summary>
        public bool WriteSyncJob()
        {
            try
            {
                new XElement("SyncJob", new XAttribute("advanced", (int)advancedAttributes),
                    Entries.Select(e => new XElement("Entry", new XAttribute("guid", e.Guid), new XAttribute("left", e.Left),
                        new XAttribute("right", e.Right), new XAttribute("direction", (int)e.Direction),
                        new XAttribute("leftDisplay", e.LeftDisplay), new XAttribute("rightDisplay", e.RightDisplay),
                        e.Files.Select(f => new XElement("File", new XAttribute("path", f.Key),
                            new XAttribute("size", f.Value.Size), new XAttribute("time", f.Value.Time))))))
                    .Save(file);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal Entry Find(string left)
        {
            return Entries.Find(e => e.Left == left);
        }
    }

    /// <summary>The job with its entries' GUIDs; every job the engine hands out is one.</summary>
    public class SyncJobObject2 : SyncJobObject
    {
        internal SyncJobObject2(string file, XElement saved) : base(file, saved)
        {
        }

        public string getGuid(string left)
        {
            return Find(left)?.Guid;
        }
    }
}
