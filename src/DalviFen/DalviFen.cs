using System;
using System.Runtime.InteropServices;
using DalviFen;

namespace DalviFen
{
    /// <summary>
    /// Values are numeric result codes passed across COM, so each must equal the engine's code
    /// exactly; renaming is harmless but changing a number breaks the mapping.
    /// </summary>
    [Guid("09B3A6F8-7734-4C30-B77C-AF89C990EDC7")]
    public enum FileTransferStatus
    {
        /// <summary>
        ///The transfer was successful for the given file
        ///</summary>
        Success = 0x00000000,
        /// <summary>
        ///The file was not found
        ///</summary>
        FileNotFound = 0x00000002,
        /// <summary>
        ///The path was not found
        ///</summary>
        PathNotFound = 0x00000003,
        /// <summary>
        ///Access denied
        ///</summary>
        AccessDenied = 0x00000005,
        /// <summary>
        ///Not enough memory available
        ///</summary>
        InsufficientMemory = 0x00000008,
        /// <summary>
        ///No more files to be found
        ///</summary>
        NoMoreFiles = 0x00000012,
        /// <summary>
        ///A physical device is not ready
        ///</summary>
        NotReady = 0x00000015,
        /// <summary>
        ///General error
        ///</summary>
        GenericError = 0x0000001F,
        /// <summary>
        ///A file is currently in use
        ///</summary>
        FileInUse = 0x00000020,
        /// <summary>
        ///A file already exists
        ///</summary>
        FileExists = 0x00000050,
        /// <summary>
        ///Incorrect parameter
        ///</summary>
        InvalidParameter = 0x00000057,
        /// <summary>
        ///Directory or disk is full
        ///</summary>
        DiskFull = 0x00000070,
        /// <summary>
        ///The timeout has expired
        ///</summary>
        Timeout = 0x00000079,
        /// <summary>
        ///The requested resource is in use
        ///</summary>
        Busy = 0x000000AA,
        /// <summary>
        ///Cannot create a file when that file already exists
        ///</summary>
        AlreadyExists = 0x000000B7,
        /// <summary>
        ///The endpoint can't respond - try again later
        ///</summary>
        Pending = 0x000003E5,
        /// <summary>
        ///The operation was cancelled by the user
        ///</summary>
        Cancelled = 0x000004C7,
        /// <summary>
        ///The user is not authenticated
        ///</summary>
        ErrorNotAuthenticated = 0x000004DC,
        /// <summary>
        ///File transfer communication error
        ///</summary>
        CommunicationError = 0x00002749,
        /// <summary>
        ///Impersonation of client failed
        ///</summary>
        ImpersonationFailed = -2146893045, //0x8009030B,
        /// <summary>
        ///Invalid pointer passed to function
        ///</summary>
        InvalidPointer = -2147467261, //0x80004003,
        /// <summary>
        ///Did not recognize the request command
        ///</summary>
        NotImplemented = -2147467263, //0x80004001,
        /// <summary>
        /// Can not create a folder mapping due to conflicts
        /// between the path and the name
        ///</summary>
        DuplicateFolderMapping = -5,
        /// <summary>
        /// Specified Snapshot is invalid
        ///</summary>
        InvalidSnapshot = -4,
        /// <summary>
        ///None
        ///</summary>
        None = -3,
        /// <summary>
        ///The operation was successfully cancelled
        ///</summary>
        CancelAllStatus = -2,
        /// <summary>
        ///A transfer error has occurred.
        ///</summary>
        ProtocolError = -1
    }

    /// <summary>
    /// Dispatch-only event sink, so the engine calls ProgressReport by DispId 1; the id and
    /// parameter order must stay as declared for callbacks to arrive.
    /// </summary>
    [Guid("2553684A-866C-4270-90F6-13A6C6D20B42")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DElretraConnectionEvents
    {
        #region Methods (1)

        // Public Methods (1) 

        [DispId(1)]
        void ProgressReport([In]int connectionID, [In]ConnectProgress progress);

        #endregion Methods
    }

    /// <summary>
    /// Numbering starts at 1, so a zero value is not a named member and should be treated as unset.
    /// </summary>
    [Guid("895D9A7E-C096-422E-BE4B-5A1AFF2959D2")]
    public enum AuthenticationType
    {
        BasicAuthentication = 1,
        SSPIAuthentication = 2
    }

    /// <summary>
    /// The engine reads the callback's return as one of these integers, so the three values must
    /// keep their numbers.
    /// </summary>
    [Guid("108D2D1C-B0F7-4331-BB9E-9EDBBFA94CD2")]
    public enum CallbackReturn
    {
        /// <summary>
        /// Cancel any pending list of operations. This should cancel or end any operation which is because
        /// of the previous callback. The current or last operation should terminate with its
        /// appropriate error and in the case of the transfer engine the syncing process should stop.
        ///</summary>
        CancelAllTransfers = 0,
        /// <summary>
        /// Lets the engine carry on with the current operation.
        /// </summary>
        ContinueOperation = 1,
        /// <summary>
        /// Abandons only the file in progress, unlike CancelAllTransfers, which stops the whole
        /// list.
        /// </summary>
        CancelCurrentFile = 2
    }

    /// <summary>
    /// Each member is a single bit, so values can be combined with bitwise OR; IsHub | SSLOnly, for
    /// example, is 2 + 32 = 34.
    /// </summary>
    [Guid("9F9A98D1-1897-43E5-8AB0-1D1C39F0C550")]
    public enum Capabilities
    {
        /// <summary>
        /// Zero means no bits set, so it cannot be tested with a bitwise AND check.
        /// </summary>
        NoCapabilities = 0, // 0x00000000
        DisableCompression = 1, // 0x00000001
        /// <summary>
        ///Client is an Ultrasync Hub
        ///</summary>
        IsHub = 2, // 0x00000002
        /// <summary>
        ///Client can poll spoke
        ///</summary>
        PollSpoke = 4, // 0x00000004
        /// <summary>
        ///Open system
        ///</summary>
        OpenSystem = 8, // 0x00000008
        /// <summary>
        ///No recursive delete
        ///</summary>
        NoRecursiveDelete = 16, // 0x00000010
        /// <summary>
        ///Client can connect only over SSL
        ///</summary>
        SSLOnly = 32, // 0x00000020
        /// <summary>
        ///Client is SSL enabled
        ///</summary>
        SSLClient = 64, // 0x00000040
        /// <summary>
        /// Bit positions continue without gaps; a new member needs the next unused power of two so
        /// it does not overlap an existing flag.
        /// </summary>
        NewBriefcaseNegotiation = 128, // 0x00000080
        IsSTCUser = 256, // 0x00000100
        IsSTCSelf = 512, // 0x00000200

        RequestImmediateReply = 1024, // 0x00000400
        NoAttributeSupport = 2048, // 0x00000800
        /// <summary>
        /// Value is 4096, bit 12, the next power of two after NoAttributeSupport.
        /// </summary>
        iOS = 4096
    }

    /// <summary>
    /// Conflict resolution flags
    ///</summary>
    [Guid("0CD795C3-7043-49B8-81DB-34F2C1D95C33")]
    public enum ConflictResolution
    {
        /// <summary>
        /// When a conflict is encountered, ask.
        ///</summary>
        eConflictAlwaysAsk = 1,
        /// <summary>
        /// When a conflict is encountered, skip the file.
        ///</summary>
        eConflictAlwaysSkip = 2,
        /// <summary>
        /// When a conflict is encountered, copy the newest file.
        ///</summary>
        eConflictAlwaysCopyNewest = 4,
        /// <summary>
        /// When a conflict is encountered, always copy from the local file system.
        ///</summary>
        eConflictAlwaysCopyFromLocal = 8,
        /// <summary>
        /// When a conflict is encountered, always copy from the remote file system.
        ///</summary>
        eConflictAlwaysCopyFromRemote = 16,
        /// <summary>
        /// When a conflict is encountered, always overwrite without checking.
        ///</summary>
        eConflictAlwaysOverwrite = 32,
        /// <summary>
        /// When a conflict is encountered, make a copy.
        ///</summary>
        eConflictMakeCopy = 64
    }

    /// <summary>
    ///Synchronization direction
    ///</summary>
    [Guid("3A4BD543-4B6A-4C86-8EF9-CB2B44E4AF02")]
    public enum SyncDirection
    {
        /// <summary>
        ///Bi-directional
        ///</summary>
        eSyncBiDirectional = 0,
        /// <summary>
        ///Local system is considered the 'master'
        ///</summary>
        eSyncLocalToRemote = 1,
        /// <summary>
        ///Remote system is considered the 'master'
        ///</summary>
        eSyncRemoteToLocal = 2,
        /// <summary>
        ///Disabled
        ///</summary>
        eSyncDisabled = 0x04,
        /// <summary>
        /// Don't sync the folder.
        ///</summary>
        eSyncDontSync = 0x08,
        /// <summary>
        /// Sits outside the 0, 1, 2 direction values and the 4 and 8 bits, so it cannot collide
        /// with a real setting.
        /// </summary>
        eSyncUndefined = -1
    }
    //     Flags used to control synchronization behavior (bitwise OR if needed)
    [Guid("17A33D1B-676B-40AC-B19F-740F6AEFA453")]
    public enum SyncAdvanced
    {
        /// <summary>
        /// Each nonzero member is a distinct power of two, so settings combine; eSyncHidden |
        /// eSyncSystem is 4 + 8 = 12.
        /// </summary>
        eSyncNoAdvanced = 0,
        eSyncSame = 1,
        eSyncPreviousSkipped = 2,
        eSyncHidden = 4,
        eSyncSystem = 8,
        eSyncReadOnly = 16,
        /// <summary>
        /// Skip files where errors occur. 
        ///</summary>
        eSyncSkipOnError = 32,
        /// <summary>
        /// Don't include sub-folders 
        ///</summary>
        eSyncSkipSubFolders = 64,
        /// <summary>
        /// Skip deletes
        ///</summary>
        eSyncSkipDeletes =  128,
        /// <summary>
        /// Reevaluate conflicts
        ///</summary>
        eSyncReEvaluateConflicts =  256,
        /// <summary>
        /// Defer saving the job's attributes
        ///</summary>
        eSyncDeferSaveAttributes = 512,
    }

    [Guid("E6FA65B4-FBB4-4A11-BEA1-5670B371CBFB")]
    public enum UserValidationReturn
    {
        /// <summary>
        /// Values 0 to 3 are sequential codes rather than flags, so only one applies at a time.
        /// </summary>
        DisallowUser = 0,
        AcceptUser = 1,
        UseUserList = 2,
        ValidationCancelled = 3
    }

    /// <summary>
    /// Sequential codes from 0 to 20; the numbers are what the engine reports, so members must not
    /// be renumbered or reordered.
    /// </summary>
    [Guid("687B111E-AB9B-4CD0-BE4F-34C15A64E1FB")]
    public enum UltrasyncProgress
    {
        SendingRequest = 0,
        RequestSent = 1,
        ReceivingRequest = 2,
        RequestReceived = 3,
        SendingResponse = 4,
        ResponseSent = 5,
        ReceivingResponse = 6,
        ResponseReceived = 7,
        SendingFile = 8,
        FileSendStatus = 9,
        ReceivingFile = 10,
        FileReceiveStatus = 11,
        SyncingFile = 12,
        FileSyncStatus = 13,
        MovingFile = 14,
        FileMoveStatus = 15,
        DeletingFile = 16,
        FileDeleteStatus = 17,
        CancellingOperation = 18,
        FileSent = 19,
        LsRunningTotals = 20
    }

    [Guid("22693AB2-9827-41EE-8BEF-171E0E4166C0")]
    public enum ConnectProgress
    {
        /// <summary>
        /// Progress stages for a connection, delivered through ProgressReport; the numbers are the
        /// engine's codes.
        /// </summary>
        ResolvingAddress = 0,
        AddressResolved = 1,
        Connecting = 2,
        ConnectCancelled = 3,
        ConnectComplete = 4,
        ConnectFailed = 5,
        Authenticating = 6,
        Authenticated = 7,
        AuthenticationFailed = 8,
        Disconnected = 9,
        /// <summary>
        /// Shares the value 9 with Disconnected, so converting 9 to text or a switch on the value
        /// cannot tell the two names apart; it marks the highest valid stage.
        /// </summary>
        ConnectProgressLast = 9,
        /// <summary>
        /// Ready to connect (Intel STC session). Outside 0 to 9.
        /// </summary>
        Ready = 10,
        /// <summary>
        /// No progress reported yet. Outside 0 to 9.
        /// </summary>
        cpNone = -1
    }

    /// <summary>
    /// Sequential codes from 0 to 5 naming one operation each; they are not flags and must not be
    /// combined.
    /// </summary>
    [Guid("6301ED84-64D7-4CC7-A913-A4EEEDFF4E32")]
    public enum FileTransferType
    {
        /// <summary>
        ///Get a file from the remote system.
        ///</summary>
        Get = 0,
        ///<summary>
        ///Put a file on the remote system.
        ///</summary>
        Put = 1,
        ///<summary>
        ///Delete a file or folder on the remote system
        ///</summary>
        Delete = 2,
        ///<summary>
        ///Copy or move a file to a different location on the remote system.
        ///</summary>
        CopyMove = 3,
        ///<summary>
        ///Skip this entry
        ///</summary>
        Skip = 4,
        ///<summary>
        ///List a folder of files.
        ///</summary>
        List = 5
    }

    /// <summary>
    /// Single-bit values meant to be ORed; DirectoriesOnly | ExcludeHidden is 0x01 + 0x40 = 0x41.
    /// </summary>
    [Guid("A00508D2-8865-4FE6-B528-F1191E230455")]
    public enum ListFlags
    {
        DirectoriesOnly = 0x00000001,
        SummariesOnly = 0x00000002,
        RunningTotals = 0x00000004,
        DontListLinkTarget = 0x00000008,
        SaveResultsOnCancel = 0x00000010,
        ExcludeReadOnly = 0x00000020,
        ExcludeHidden = 0x00000040,
        ExcludeSystem = 0x00000080,
        FilesOnly = 0x00000100,
        DirectoriesRecursive = 0x00000200,
        DirectoriesDepthFirst = 0x00000400
    }

    /// <summary>
    /// Flags of a FileTransferListEntry (thumbnailFlags).
    /// </summary>
    public enum FileTransferFlags
    {
        /// <summary>
        /// Get a PNG thumbnail of the remote image instead of the file itself.
        /// </summary>
        eGetThumb = 0x00000001
    }

    /// <summary>
    /// Managed event view of the dispatch sink: subscribing to ProgressReport here hooks the
    /// handler to the engine's DElretraConnectionEvents callbacks.
    /// </summary>
    [ComEventInterface(typeof(DElretraConnectionEvents), typeof(DElretraConnectionEvents))]
    public interface DElretraConnectionEvents_Event
    {
        #region Events (1)

        // Public Events (1) 

        event DElretraConnectionEvents_ProgressReportEventHandler ProgressReport;

        #endregion Events
    }

    /// <summary>
    /// Signature must match DElretraConnectionEvents.ProgressReport exactly, same types in the same
    /// order, for the event glue to bind.
    /// </summary>
    public delegate void DElretraConnectionEvents_ProgressReportEventHandler([In]int connectionID, [In]ConnectProgress progress);

    /// <summary>
    /// AllConnectionTypes is -1, all bits set in a 32-bit integer, and sits apart from the
    /// sequential 0 to 6 codes.
    /// </summary>
    [Guid("D3768499-3907-420E-BEF6-43A934142BC7")]
    public enum ConnectionType
    {
        /// <summary>
        ///Unknown 
        ///</summary>
        UnknownConnectionType = 0,
        /// <summary>
        ///UDP
        ///</summary>
        UDPConnectionType = 1,
        /// <summary>
        ///TCP
        ///</summary>
        TCPConnectionType = 2,
        /// <summary>
        ///Untrusted SSL
        ///</summary>
        SSLConnectionType = 3,
        /// <summary>
        ///Trusted SSL
        ///</summary>
        TrustedSSLConnection = 4,
        /// <summary>
        ///USB
        ///</summary>
        USBConnectionType = 5,
        /// <summary>
        ///Intel Single-Touch-Connect
        ///</summary>
        IntelSTCConnectionType = 6,
        /// <summary>
        ///All
        ///</summary>
        AllConnectionTypes = -1
    }
}
