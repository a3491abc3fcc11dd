// Stands in for the native COM sync engine (DalviFen): a connection's login, listing, preview,
// sync and thumbnail transfers, done on this machine's files. A device's paths are its own:
// "/Pictures/a.jpg" is <device root>/Pictures/a.jpg.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace DalviFen
{
    /// <summary>The calls a connection makes to the program, on the engine's threads.</summary>
    public interface UltrasyncConnectionCallbacks
    {
        void UltrasyncConnectProgress(int id, ConnectProgress progress);
        UserValidationReturn IsThisUserAllowed(int id, string domain, string username, string password, bool bBasic);
        bool authenticationPromptCallback(int id, out string domain, out string username, out string password, ref AuthenticationType type);
        void UltrasyncConnected(int id, string remoteName, string uniqueID, string action, string actionData, ref bool ret);
        CallbackReturn ProgressCallback(int connectionID, UltrasyncProgress _event, string path, int iFileIndex, ulong bytes, int status, bool bRemote);
        void PreviewReady(int connectionID, string filepath);
        void ErrorsReady(int connectionID, string filepath);
        bool TransferStatus(int connectionID, int status);
        void SyncComplete(int connectionID);
        string RequestConflictResolutions(int connectionID);
    }

    /// <summary>
    /// A sync connection: outgoing to a device's folder (positive id) or incoming from a loopback
    /// peer (negative id). Requests are served one at a time, on the caller's thread, with their
    /// ProgressCallbacks.
    /// </summary>
    public class ultrasyncConnection
    {
        private enum Kind { Put, Get, DeleteLocal, DeleteRemote, Conflict }

        /// <summary>One planned file operation of the preview.</summary>
        private class Op
        {
            public Kind Kind;
            public SyncJobObject.Entry Entry;
            public string Rel;
            public FileState L, R;
            public uint Index;
        }

        private static readonly StringComparer Names = OperatingSystem.IsWindows() ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
        private static readonly (string Name, int Csidl)[] EntryPoints =
            { ("Pictures", 16423), ("Music", 16397), ("Videos", 16398), ("Documents", 16389), ("Desktop", 16384) };

        private readonly UltrasyncLib lib;
        private readonly ElretraConnection link;
        private readonly int id;
        private readonly object busy = new object();
        private readonly Dictionary<uint, ConflictResolution> resolutions = new Dictionary<uint, ConflictResolution>();
        private UltrasyncConnectionCallbacks callbacks;
        private SyncJobObject job;
        private List<Op> plan;
        private Dictionary<SyncJobObject.Entry, Dictionary<string, FileState>> lists;

        internal ultrasyncConnection(UltrasyncLib lib, ElretraConnection link)
        {
            this.lib = lib;
            this.link = link;
            id = link.Id;
        }

        /// <summary>The preview of the last InitializeSync (forward slashes).</summary>
        public string previewFile { get; private set; }

        /// <summary>The errors of the last failed PerformSync.</summary>
        public string errorsFile { get; private set; }

        public void SetCallbacks(UltrasyncConnectionCallbacks cb)
        {
            callbacks = cb;
        }

        /// <summary>Logs in (outgoing) or checks the peer (incoming) on a worker thread.</summary>
        public void Start()
        {
            new Thread(link.Device != null ? LogIn : Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Asks for a user and password up to three times, checked against the device's (a device
        /// with no user takes any); a refusal or cancel disconnects.
        /// </summary>
        private void LogIn()
        {
            DiscoveredDevice device = link.Device;
            try
            {
                callbacks.UltrasyncConnectProgress(id, ConnectProgress.Authenticating);
                for (int tries = 0; ; tries++)
                {
                    AuthenticationType type = AuthenticationType.BasicAuthentication;
                    if (tries == 3 || !callbacks.authenticationPromptCallback(id, out string domain, out string user, out string password, ref type))
                    {
                        Disconnect();
                        return;
                    }
                    if (string.IsNullOrEmpty(device.User) || (user == device.User && password == device.Password))
                    {
                        break;
                    }
                }
                bool ret = true;
                callbacks.UltrasyncConnected(id, device.name, device.name, "", "", ref ret);
                if (!ret)
                {
                    Disconnect();
                }
            }
            catch (Exception)
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Checks an incoming peer's user (against the user list when told UseUserList), answers
        /// it "OK" or "DENIED", and waits for it to close.
        /// </summary>
        private void Serve()
        {
            try
            {
                UserValidationReturn answer = callbacks.IsThisUserAllowed(id, "", link.User, link.Password, true);
                bool ret = answer == UserValidationReturn.AcceptUser ||
                    (answer == UserValidationReturn.UseUserList && lib.GetUserList().Check(link.User, link.Password));
                if (ret)
                {
                    callbacks.UltrasyncConnected(id, link.PeerName, link.PeerName, "", "", ref ret);
                }
                link.Client.GetStream().Write(Encoding.UTF8.GetBytes(ret ? "OK\n" : "DENIED\n"));
                while (ret && link.Reader.ReadLine() != null)
                {
                }
            }
            catch (Exception)
            {
            }
            lib.Drop(id);
            callbacks?.UltrasyncConnectProgress(id, ConnectProgress.Disconnected);
        }

        /// <summary>Drops the connection; an outgoing one reports CM Disconnected.</summary>
        public void Disconnect()
        {
            lib.Drop(id);
            if (id > 0)
            {
                lib.GetCM().Report(id, ConnectProgress.Disconnected);
            }
        }

        /// <summary>The devices are folders with no program to tell.</summary>
        public void SendStatusToRemote(string status)
        {
        }

        /// <summary>
        /// Lists a device folder ("*" is its root) into a result file: mode 4 gives the entry
        /// points, the five standard folders, made when missing; otherwise the folder is walked
        /// (recursively with DirectoriesRecursive, else one level with its Directory entries), with
        /// running totals when the flags ask for RunningTotals, into a Summary.
        /// </summary>
        public string List(string path, ListFlags flags, int mode = 0, int sendTimeout = -1, int receiveTimeout = -1)
        {
            lock (busy)
            {
                XElement ls = new XElement("LS");
                if (mode == 4)
                {
                    foreach ((string name, int csidl) in EntryPoints)
                    {
                        Directory.CreateDirectory(Remote(name));
                        ls.Add(new XElement("Directory", new XAttribute("csidl", csidl), new XCData("/" + name)));
                    }
                }
                else
                {
                    string folder = path == "*" ? "" : path;
                    FileAttributes skip = ((flags & ListFlags.ExcludeHidden) != 0 ? FileAttributes.Hidden : 0) |
                        ((flags & ListFlags.ExcludeSystem) != 0 ? FileAttributes.System : 0);
                    int dirs = 0, files = 0;
                    ulong bytes = 0;
                    Stack<DirectoryInfo> todo = new Stack<DirectoryInfo>();
                    todo.Push(new DirectoryInfo(Remote(folder)));
                    while (todo.Count > 0)
                    {
                        foreach (FileSystemInfo item in todo.Pop().EnumerateFileSystemInfos("*", new EnumerationOptions { AttributesToSkip = skip }))
                        {
                            if (item is DirectoryInfo sub)
                            {
                                dirs++;
                                if ((flags & ListFlags.DirectoriesRecursive) == 0)
                                {
                                    ls.Add(new XElement("Directory", new XCData(Row(folder, sub.Name))));
                                }
                                else if (sub.LinkTarget == null)
                                {
                                    todo.Push(sub);
                                }
                            }
                            else if ((flags & ListFlags.DirectoriesOnly) == 0)
                            {
                                files++;
                                bytes += (ulong)((FileInfo)item).Length;
                            }
                        }
                        if ((flags & ListFlags.RunningTotals) != 0 &&
                            Progress(UltrasyncProgress.LsRunningTotals, null, files, bytes, dirs) == CallbackReturn.CancelAllTransfers)
                        {
                            break;
                        }
                    }
                    ls.Add(new XElement("Summary", new XAttribute("dirs", dirs + 1), new XAttribute("files", files),
                        new XAttribute("totalBytes", bytes.ToString("X"))));
                }
                return Save("list", new XElement("Response", ls));
            }
        }

        /// <summary>
        /// Compares the local and remote folders of each enabled entry and writes the preview:
        /// both-way entries copy what is new or changed on one side since the last sync and delete
        /// what the other side deleted; a file changed on both sides, or differing with no earlier
        /// sync, is a conflict; one-way entries make the target like the source. No deletes with
        /// eSyncSkipDeletes. False when a folder is missing.
        /// </summary>
        public bool InitializeSync(SyncJobObject job)
        {
            lock (busy)
            {
                bool skipDeletes = (job.advancedAttributes & SyncAdvanced.eSyncSkipDeletes) != 0;
                uint conflicts = 0;
                XElement preview = new XElement("Preview");
                this.job = job;
                plan = new List<Op>();
                lists = new Dictionary<SyncJobObject.Entry, Dictionary<string, FileState>>();
                resolutions.Clear();
                foreach (SyncJobObject.Entry e in job.Entries.Where(e => ((int)e.Direction & 12) == 0))
                {
                    if (!Directory.Exists(Plain(e.Left)) || !Directory.Exists(Remote(e.Right)))
                    {
                        plan = null;
                        return false;
                    }
                    Dictionary<string, FileState> l = Scan(Plain(e.Left)), r = Scan(Remote(e.Right));
                    Dictionary<string, FileState> next = lists[e] = new Dictionary<string, FileState>(Names);
                    foreach (string rel in l.Keys.Union(r.Keys, Names).OrderBy(k => k, Names))
                    {
                        bool inL = l.TryGetValue(rel, out FileState ls), inR = r.TryGetValue(rel, out FileState rs);
                        bool known = e.Files.TryGetValue(rel, out FileState old);
                        if (inL && inR && Same(ls, rs))
                        {
                            next[rel] = ls;
                            continue;
                        }
                        if (known)
                        {
                            next[rel] = old;
                        }
                        bool newL = inL && !(known && Same(ls, old)), newR = inR && !(known && Same(rs, old));
                        Kind kind;
                        if (e.Direction == SyncDirection.eSyncLocalToRemote)
                        {
                            kind = inL ? Kind.Put : Kind.DeleteRemote;
                        }
                        else if (e.Direction == SyncDirection.eSyncRemoteToLocal)
                        {
                            kind = inR ? Kind.Get : Kind.DeleteLocal;
                        }
                        else if (inL && inR)
                        {
                            kind = newL && !newR ? Kind.Put : newR && !newL ? Kind.Get : Kind.Conflict;
                        }
                        else
                        {
                            kind = inL ? (newL ? Kind.Put : Kind.DeleteLocal) : (newR ? Kind.Get : Kind.DeleteRemote);
                        }
                        if (skipDeletes && (kind == Kind.DeleteLocal || kind == Kind.DeleteRemote))
                        {
                            continue;
                        }
                        Op op = new Op { Kind = kind, Entry = e, Rel = rel, L = ls, R = rs, Index = kind == Kind.Conflict ? conflicts++ : 0 };
                        plan.Add(op);
                        preview.Add(PreviewNode(op));
                    }
                }
                previewFile = Save("preview", preview);
                callbacks?.PreviewReady(id, previewFile);
                return true;
            }
        }

        /// <summary>The preview row of an operation (gaps/engine.md §2.2).</summary>
        private static XElement PreviewNode(Op op)
        {
            string local = Row(op.Entry.Left, op.Rel), remote = Row(op.Entry.Right, op.Rel);
            switch (op.Kind)
            {
                case Kind.Put:
                    return new XElement("PUT", new XAttribute("sz", op.L.Size.ToString("X")), new XAttribute("Remote", 0), new XCData(local));
                case Kind.Get:
                    return new XElement("GET", new XAttribute("sz", op.R.Size.ToString("X")), new XAttribute("Remote", 1), new XCData(remote),
                        new XElement("X", new XCData(local)));
                case Kind.DeleteLocal:
                    return new XElement("DELETE", new XAttribute("Remote", 0), new XCData(local));
                case Kind.DeleteRemote:
                    return new XElement("DELETE", new XAttribute("Remote", 1), new XCData(remote));
                default:
                    return new XElement("PUT", new XAttribute("ConflictType", 1), new XAttribute("ConflictListIndex", op.Index), new XAttribute("Direction", 0),
                        new XAttribute("lsz", op.L.Size.ToString("X")), new XAttribute("lwt", FileTime(op.L)),
                        new XAttribute("rsz", op.R.Size.ToString("X")), new XAttribute("rwt", FileTime(op.R)),
                        new XAttribute("Remote", 1), new XCData(remote), new XElement("X", new XCData(local)));
            }
        }

        /// <summary>The user's answer for a conflict of the last preview (default: newest wins).</summary>
        public void ResolveConflict(uint conflictIndex, ConflictResolution res, bool resolveCurrent, bool always)
        {
            lock (busy)
            {
                resolutions[conflictIndex] = res;
            }
        }

        /// <summary>
        /// Carries out the last preview with a ProgressCallback per file (the row's path, bytes so
        /// far), stops on CancelAllTransfers, records each entry's new file list, and on any
        /// failure writes errorsFile and returns false.
        /// </summary>
        public bool PerformSync()
        {
            lock (busy)
            {
                if (plan == null)
                {
                    return true;
                }
                XElement errors = new XElement("Errors");
                bool cancelled = false;
                for (int i = 0; i < plan.Count && !cancelled; i++)
                {
                    Op op = plan[i];
                    string lrow = Row(op.Entry.Left, op.Rel), rrow = Row(op.Entry.Right, op.Rel);
                    string local = Plain(lrow), remote = Remote(rrow);
                    Kind kind = op.Kind;
                    if (kind == Kind.Conflict)
                    {
                        // The program keys a resolved conflict's row on the long form of the copied file.
                        ConflictResolution res = resolutions.TryGetValue(op.Index, out ConflictResolution r) ? r : ConflictResolution.eConflictAlwaysCopyNewest;
                        if (res == ConflictResolution.eConflictAlwaysSkip)
                        {
                            continue;
                        }
                        kind = res == ConflictResolution.eConflictAlwaysCopyFromLocal ? Kind.Put :
                            res == ConflictResolution.eConflictAlwaysCopyFromRemote ? Kind.Get : op.L.Time > op.R.Time ? Kind.Put : Kind.Get;
                        lrow = Long(lrow);
                        rrow = kind == Kind.Get ? Long(rrow) : rrow;
                    }
                    string row = kind == Kind.DeleteRemote || (kind == Kind.Get && op.Kind == Kind.Conflict) ? rrow : lrow;
                    ulong done = 0;
                    try
                    {
                        CallbackReturn answer;
                        if (kind == Kind.Put || kind == Kind.Get)
                        {
                            answer = kind == Kind.Put ? Copy(local, remote, row, i, UltrasyncProgress.SendingFile, UltrasyncProgress.FileSent, ref done)
                                : Copy(remote, local, row, i, UltrasyncProgress.ReceivingFile, UltrasyncProgress.FileReceiveStatus, ref done);
                            lists[op.Entry][op.Rel] = State(new FileInfo(kind == Kind.Put ? remote : local));
                        }
                        else
                        {
                            File.Delete(kind == Kind.DeleteLocal ? local : remote);
                            lists[op.Entry].Remove(op.Rel);
                            answer = Progress(UltrasyncProgress.FileDeleteStatus, row, i, 0, 0);
                        }
                        cancelled = answer == CallbackReturn.CancelAllTransfers;
                    }
                    catch (Exception x)
                    {
                        int status = Status(x);
                        errors.Add(new XElement(kind == Kind.Put ? "PUT" : kind == Kind.Get ? "GET" : "DELETE", new XAttribute("Direction", kind == Kind.Get ? 2 : 1),
                            new XAttribute("remoteStatus", status), new XAttribute("localStatus", status), new XCData(row)));
                        UltrasyncProgress ev = kind == Kind.Put ? UltrasyncProgress.SendingFile : kind == Kind.Get ? UltrasyncProgress.ReceivingFile : UltrasyncProgress.DeletingFile;
                        cancelled = Progress(ev, row, i, done, status) == CallbackReturn.CancelAllTransfers;
                    }
                }
                foreach (KeyValuePair<SyncJobObject.Entry, Dictionary<string, FileState>> list in lists)
                {
                    list.Key.Files = list.Value;
                }
                job.WriteSyncJob();
                plan = null;
                bool ok = !cancelled && !errors.HasElements;
                if (!ok)
                {
                    errorsFile = Save("errors", errors);
                    callbacks?.ErrorsReady(id, errorsFile);
                }
                callbacks?.SyncComplete(id);
                return ok;
            }
        }

        /// <summary>
        /// Copies a file through a ".part" file beside the target, reporting the bytes so far;
        /// a cancel throws OperationCanceledException.
        /// </summary>
        private CallbackReturn Copy(string from, string to, string row, int index, UltrasyncProgress going, UltrasyncProgress done, ref ulong sent)
        {
            string part = to + ".part";
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            try
            {
                using (FileStream source = File.OpenRead(from), target = File.Create(part))
                {
                    byte[] buffer = new byte[1 << 20];
                    for (int n; (n = source.Read(buffer, 0, buffer.Length)) > 0;)
                    {
                        target.Write(buffer, 0, n);
                        sent += (ulong)n;
                        if (Progress(going, row, index, sent, 0) == CallbackReturn.CancelAllTransfers)
                        {
                            throw new OperationCanceledException();
                        }
                    }
                }
                File.SetLastWriteTimeUtc(part, File.GetLastWriteTimeUtc(from));
                File.Move(part, to, true);
            }
            finally
            {
                File.Delete(part);
            }
            return Progress(done, row, index, sent, 0);
        }

        public FileTransferList CreateFileTransferList(FileTransferType type)
        {
            return new FileTransferList(type);
        }

        /// <summary>
        /// Gets remote files to local paths; with eGetThumb, a PNG thumbnail (within 50×50) of the
        /// remote image instead.
        /// </summary>
        public FileTransferStatus FileTransfer(FileTransferList list)
        {
            if (list.Type != FileTransferType.Get)
            {
                return FileTransferStatus.NotImplemented;
            }
            lock (busy)
            {
                FileTransferStatus result = FileTransferStatus.Success;
                foreach (FileTransferListEntry entry in list.Entries)
                {
                    try
                    {
                        if ((entry.thumbnailFlags & (uint)FileTransferFlags.eGetThumb) == 0)
                        {
                            File.Copy(Remote(entry.RemotePath), Plain(entry.LocalPath), true);
                            continue;
                        }
                        using (Image image = Image.FromFile(Remote(entry.RemotePath)))
                        {
                            double scale = 50.0 / Math.Max(image.Width, image.Height);
                            using (Bitmap thumb = new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale))))
                            {
                                thumb.Save(Plain(entry.LocalPath), ImageFormat.Png);
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        entry.localStatus = entry.remoteStatus = result = (FileTransferStatus)Status(x);
                    }
                }
                return result;
            }
        }

        private CallbackReturn Progress(UltrasyncProgress ev, string path, int index, ulong bytes, int status)
        {
            return callbacks?.ProgressCallback(id, ev, path, index, bytes, status, true) ?? CallbackReturn.ContinueOperation;
        }

        private string Save(string kind, XElement content)
        {
            string file = lib.Dir + "/work/" + kind + "_" + id + ".xml";
            content.Save(file, SaveOptions.DisableFormatting);
            return file;
        }

        /// <summary>The file of a device path ("" or "/" is the device's root).</summary>
        private string Remote(string path)
        {
            return Path.Combine(link.Device.Root, path.TrimStart('/'));
        }

        /// <summary>A local path without its "//?/" prefix.</summary>
        private static string Plain(string path)
        {
            return path.StartsWith("//?/", StringComparison.Ordinal) ? path.Substring(4) : path;
        }

        private static string Long(string path)
        {
            return path.StartsWith("//?/", StringComparison.Ordinal) ? path : "//?/" + path;
        }

        private static string Row(string folder, string rel)
        {
            return folder.TrimEnd('/') + "/" + rel;
        }

        /// <summary>The files under a folder (hidden and system ones left out), by relative path.</summary>
        private static Dictionary<string, FileState> Scan(string dir)
        {
            return new DirectoryInfo(dir).EnumerateFiles("*", new EnumerationOptions { RecurseSubdirectories = true })
                .ToDictionary(f => Path.GetRelativePath(dir, f.FullName).Replace('\\', '/'), State, Names);
        }

        private static FileState State(FileInfo f)
        {
            return new FileState(f.Length, f.LastWriteTimeUtc.Ticks);
        }

        private static bool Same(FileState a, FileState b)
        {
            return a.Size == b.Size && Math.Abs(a.Time - b.Time) < 2 * TimeSpan.TicksPerSecond;
        }

        private static string FileTime(FileState f)
        {
            return new DateTime(f.Time, DateTimeKind.Utc).ToFileTimeUtc().ToString("X");
        }

        /// <summary>The engine's status code for a failure (Win32 codes).</summary>
        private static int Status(Exception x)
        {
            switch (x)
            {
                case OperationCanceledException _: return (int)FileTransferStatus.Cancelled;
                case FileNotFoundException _: return (int)FileTransferStatus.FileNotFound;
                case DirectoryNotFoundException _: return (int)FileTransferStatus.PathNotFound;
                case UnauthorizedAccessException _: return (int)FileTransferStatus.AccessDenied;
                default: return (x.HResult & 0xFFFF0000) == 0x80070000 ? x.HResult & 0xFFFF : (int)FileTransferStatus.GenericError;
            }
        }
    }

    /// <summary>A list of files to transfer on a connection (FileTransfer).</summary>
    public class FileTransferList
    {
        internal readonly FileTransferType Type;
        internal readonly List<FileTransferListEntry> Entries = new List<FileTransferListEntry>();

        internal FileTransferList(FileTransferType type)
        {
            Type = type;
        }

        public FileTransferListEntry AddEntry(string localPath, string remotePath)
        {
            FileTransferListEntry entry = new FileTransferListEntry(localPath, remotePath);
            Entries.Add(entry);
            return entry;
        }
    }

    /// <summary>One file of a FileTransferList, with its outcome on each side.</summary>
    public class FileTransferListEntry
    {
        internal readonly string LocalPath, RemotePath;

        internal FileTransferListEntry(string localPath, string remotePath)
        {
            LocalPath = localPath;
            RemotePath = remotePath;
        }

        /// <summary>FileTransferFlags bits.</summary>
        public uint thumbnailFlags { get; set; }

        public FileTransferStatus localStatus { get; internal set; }

        public FileTransferStatus remoteStatus { get; internal set; }
    }
}
