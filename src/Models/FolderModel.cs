/*
 * Holds one folder's display state as Catel properties that a UI can bind to: its location, file
 * and subfolder counts, total size and progress flags. UpdateFolder chooses between two paths. One
 * walks the local file system through FullDirList. The other lists the folder remotely through a
 * connection from App.Singleton.Ultrasynclib and parses the returned XML summary file into the
 * same counts. While a remote listing runs, messages tagged RemoteFiles, RemoteFolders and
 * RemoteSize overwrite the counts with running totals. Setting a count or the size rebuilds the
 * FilesInfo or SizeInfo text, the latter through the nested FileSizeFormatProvider.
 */
using System;
using System.Collections.Generic;
using Catel.Data;
using System.IO;
using System.Globalization;
using System.Windows;
using System.Windows.Threading;

using RalleVan.Localization;
using RalleVan.Common;
using TraceTool;
using DalviFen;
using System.Xml;
using Catel.Messaging;
using Catel.IoC;

namespace RalleVan.Models
{
    /// <summary>
    /// Every value lives in a registered PropertyData field, so reads and writes go through
    /// GetValue and SetValue of ModelBase rather than backing fields.
    /// </summary>
    [Serializable]
    public class FolderModel : ModelBase
    {
        #region Constructors
        public FolderModel()
            : base()
        {
        }

        /// <summary>
        /// Copies ten properties, while FolderType, IsLocal and bIsRoot keep their defaults. The
        /// count and size setters rebuild FilesInfo and SizeInfo, so those texts are recomputed for
        /// the copy rather than copied.
        /// </summary>
        public FolderModel(FolderModel folderModel)
            : base()
        {
            this.FolderRoot = folderModel.FolderRoot;
            this.FolderRemainder = folderModel.FolderRemainder;
            this.FolderName = folderModel.FolderName;
            this.ConnectionID = folderModel.ConnectionID;
            this.NumberOfFiles = folderModel.NumberOfFiles;
            this.NumberOfSubfolders = folderModel.NumberOfSubfolders;
            this.FolderSize = folderModel.FolderSize;
            this.ImageUri = folderModel.ImageUri;
            this.bDoProgress = folderModel.bDoProgress;
            this.ShowGraphic = folderModel.ShowGraphic;
        }

        /// <summary>
        /// FolderRemainder is not set here, so it stays null and the update paths treat FolderRoot
        /// alone as the full path.
        /// </summary>
        public FolderModel(string folderRoot, string folderName, int numberOfFiles, int numberOfSubfolders, ulong folderSize, Uri imageUri, bool bdoProgress, Visibility showGraphic, int connectionID)
            : base()
        {
            this.FolderRoot = folderRoot;
            this.FolderName = folderName;
            this.NumberOfFiles = numberOfFiles;
            this.NumberOfSubfolders = numberOfSubfolders;
            this.FolderSize = folderSize;
            this.ImageUri = imageUri;
            this.bDoProgress = bdoProgress;
            this.ShowGraphic = showGraphic;
            this.ConnectionID = connectionID;
        }

        /// <summary>
        /// Counts and size keep their registered defaults until UpdateFolder runs.
        /// </summary>
        public FolderModel(string folderRoot, string folderName, Uri defaultBitmapUri, int connectionID)
            : base()
        {
            this.FolderRoot = folderRoot;
            this.FolderName = folderName;
            this.ImageUri = defaultBitmapUri;
            this.ConnectionID = connectionID;
        }

        /// <summary>
        /// Unregister comes before Register so repeated remote updates leave exactly one handler
        /// per tag instead of adding another each time. The tags carry no folder identity, so the
        /// handlers are removed again once the listing ends, leaving other folders' progress alone.
        /// </summary>
        private void SetupMessages()
        {
            // The mediator is resolved from the default locator on each call, and
            // PerformRemoteUpdateFolder resolves it the same way to unregister the same three
            // tags.
            IServiceLocator serviceLocator = ServiceLocator.Default;
            IMessageMediator messageMediator = serviceLocator.ResolveType<IMessageMediator>();

            messageMediator.Unregister<int>(this, OnFileProgress, "RemoteFiles");
            messageMediator.Register<int>(this, OnFileProgress, "RemoteFiles");

            messageMediator.Unregister<int>(this, OnFolderProgress, "RemoteFolders");
            messageMediator.Register<int>(this, OnFolderProgress, "RemoteFolders");

            messageMediator.Unregister<ulong>(this, OnSizeProgress, "RemoteSize");
            messageMediator.Register<ulong>(this, OnSizeProgress, "RemoteSize");
        }     
        #endregion
        
        #region Serialization Constructor

        /// <summary>
        /// Used when the model is deserialized: ModelBase restores the registered property values
        /// from info, so nothing else runs here.
        /// </summary>
        protected FolderModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the Folder Root of the folder.
        /// </summary>
        public string FolderRoot
        {
            get { return GetValue<string>(FolderRootProperty); }
            set { SetValue(FolderRootProperty, value); }
        }
        /// <summary>
        /// Register FolderRoot as null property
        /// </summary>
        public static readonly PropertyData FolderRootProperty = RegisterProperty("FolderRoot", typeof(string), null, null);

        /// <summary>
        /// Gets or sets the Folder Remainder of the folder.
        /// </summary>
        public string FolderRemainder
        {
            get { return GetValue<string>(FolderRemainderProperty); }
            set { SetValue(FolderRemainderProperty, value); }
        }
        /// <summary>
        /// Register FolderRemainder as null property
        /// </summary>
        public static readonly PropertyData FolderRemainderProperty = RegisterProperty("FolderRemainder", typeof(string), null, null);


        /// <summary>
        /// Gets or sets the Folder Name of the folder.
        /// </summary>
        public string FolderName
        {
            get { return GetValue<string>(FolderNameProperty); }
            set { SetValue(FolderNameProperty, value); }
        }
        /// <summary>
        /// Register FolderName as null property
        /// </summary>
        public static readonly PropertyData FolderNameProperty = RegisterProperty("FolderName", typeof(string), null, null);
        

        /// <summary>
        /// Gets or sets the number of files the folder contains.
        /// </summary>
        public int NumberOfFiles
        {
            get { return GetValue<int>(NumberOfFilesProperty); }
            // Assigning "" to FilesInfo is only a trigger: its setter ignores the value and
            // rebuilds the text from the new count.
            set { SetValue(NumberOfFilesProperty, value); FilesInfo = ""; }
        }
        /// <summary>
        /// Register NumberOfFiles as 0
        /// </summary>
        public static readonly PropertyData NumberOfFilesProperty = RegisterProperty("NumberOfFiles", typeof(int), null, null);

        /// <summary>
        /// Gets or sets the number of subfolders the folder contains.
        /// </summary>
        public int NumberOfSubfolders
        {
            get { return GetValue<int>(NumberOfSubfoldersProperty); }
            set { SetValue(NumberOfSubfoldersProperty, value); FilesInfo = ""; }
        }
        /// <summary>
        /// Register NumberOfSubfolders as 0
        /// </summary>
        public static readonly PropertyData NumberOfSubfoldersProperty = RegisterProperty("NumberOfSubfolders", typeof(int), null, null);

        /// <summary>
        /// Gets or sets the info regarding the folder content.
        /// </summary>
        public string FilesInfo
        {
            get { return GetValue<string>(FilesInfoProperty); }
            // The assigned value is discarded and the text is built from NumberOfFiles and
            // NumberOfSubfolders with translated words. For 3 files and 2 subfolders it is 3 and
            // the translated files word, a comma, then 2 and the translated subfolders word.
            set { SetValue(FilesInfoProperty, NumberOfFiles + " " + LanguageDictionary.Current.Translate<string>(Const.filesString) + ", " + NumberOfSubfolders + " " + LanguageDictionary.Current.Translate<string>(Const.subFolders)); }                
        }
        /// <summary>
        /// Register FilesInfo as string.Empty.
        /// </summary>
        public static readonly PropertyData FilesInfoProperty = RegisterProperty<string>("FilesInfo", typeof(string), string.Empty);

        /// <summary>
        /// Gets or sets the size of the folder.
        /// </summary>
        public ulong FolderSize
        {
            get { return GetValue<ulong>(FolderSizeProperty); }
            // Same trigger pattern as the counts: SizeInfo rebuilds itself from the new size.
            set { SetValue(FolderSizeProperty, value); SizeInfo = ""; }        
        }
        /// <summary>
        /// Register FolderSize as 0
        /// </summary>
        public static readonly PropertyData FolderSizeProperty = RegisterProperty("FolderSize", typeof(ulong), null, null);

        /// <summary>
        /// Gets or sets the info regadring folder size
        /// </summary>
        public string SizeInfo
        {
            get { return GetValue<string>(SizeInfoProperty); }
            // Ignores the assigned value and formats FolderSize with the fs format, which defaults
            // to two decimals. With a dot as the decimal separator, 1536 bytes becomes 1.50kB.
            set { SetValue(SizeInfoProperty, String.Format(new FileSizeFormatProvider(), "{0:fs}", FolderSize)); }
        }
         
        /// <summary>
        /// Register SizeInfo as null
        /// </summary>
        public static readonly PropertyData SizeInfoProperty = RegisterProperty("SizeInfo", typeof(string), null, null);

        /// <summary>
        /// Gets or sets the image that represents the folder.
        /// If not set, it will look for default icons.
        /// </summary>
        public Uri ImageUri
        {
            get { return GetValue<Uri>(ImageUriProperty); }
            set 
            {
                SetValue(ImageUriProperty, value);  
            }
        }
        /// <summary>
        /// Register ImageUri as null
        /// </summary>
        public static readonly PropertyData ImageUriProperty = RegisterProperty("ImageUri", typeof(Uri), null, null);
        

        /// <summary>
        /// Gets or sets the indicator if progress bar is visible.
        /// </summary>
        public bool bDoProgress
        {
            get { return GetValue<bool>(bDoProgressProperty); }
            set { SetValue(bDoProgressProperty, value); }
        }
        /// <summary>
        /// Register bDoProgress as null
        /// </summary>
        public static readonly PropertyData bDoProgressProperty = RegisterProperty("bDoProgress", typeof(bool), null, null);

        /// <summary>
        /// Gets or sets the indicator if the image graphic is visible.
        /// </summary>
        public Visibility ShowGraphic
        {
            get { return GetValue<Visibility>(ShowGraphicProperty); }
            set { SetValue(ShowGraphicProperty, value); }
        }
        /// <summary>
        /// Register ShowGraphic as Visibility.Collapsed
        /// </summary>
        public static readonly PropertyData ShowGraphicProperty = RegisterProperty("ShowGraphic", typeof(Visibility), Visibility.Collapsed);

        /// <summary>
        /// Gets or sets the type of the folder.
        /// </summary>
        public FolderTypes FolderType
        {
            get { return GetValue<FolderTypes>(FolderTypeProperty); }
            set { SetValue(FolderTypeProperty, value); }
        }
        /// <summary>
        /// Register FolderType as null
        /// </summary>
        public static readonly PropertyData FolderTypeProperty = RegisterProperty("FolderType", typeof(FolderTypes), null, null);

        /// <summary>
        /// Gets or sets the IsLocal indicator.
        /// </summary>
        public bool IsLocal
        {
            get { return GetValue<bool>(IsLocalProperty); }
            set { SetValue(IsLocalProperty, value); }
        }
        /// <summary>
        /// Register IsLocal as bool
        /// </summary>
        public static readonly PropertyData IsLocalProperty = RegisterProperty("IsLocal", typeof(bool), null, null);

        /// <summary>
        /// Gets or sets the connection ID.
        /// </summary>
        public int ConnectionID
        {
            get { return GetValue<int>(ConnectionIDProperty); }
            set { SetValue(ConnectionIDProperty, value); }
        }
        /// <summary>
        /// Register ConnectionID as int
        /// </summary>
        public static readonly PropertyData ConnectionIDProperty = RegisterProperty("ConnectionID", typeof(int), null, null);

        /// <summary>
        /// Gets or sets the indicator if the folder is a root.
        /// </summary>
        public bool bIsRoot
        {
            get { return GetValue<bool>(bIsRootProperty); }
            set { SetValue(bIsRootProperty, value); }
        }
        /// <summary>
        /// Register bIsRoot as bool
        /// </summary>
        public static readonly PropertyData bIsRootProperty = RegisterProperty("bIsRoot", typeof(bool), null, null);

        #endregion

        #region public methods

        /// <summary>
        /// Both branches run to completion on the calling thread before returning, and which one
        /// runs depends only on IsLocal.
        /// </summary>
        public void UpdateFolder()
        {
            if (IsLocal)
            {
                PerformLocalUpdateFolder();
            }
            else
            {
                PerformRemoteUpdateFolder();
            }
        }

        public void PerformRemoteUpdateFolder()
        {
            try
            {
                // A missing name becomes "?" so the error trace below always has a name to print.
                if (FolderName == null)
                {
                    FolderName = "?";
                }

                // Handlers must be in place before the counts are reset and the listing starts, so
                // running totals sent during the listing reach this folder.
                SetupMessages();
                    
                // Zeroing through the setters also refreshes FilesInfo and SizeInfo. The graphic
                // stays hidden and progress stays shown until the end of the method.
                NumberOfFiles = 0;
                NumberOfSubfolders = 0;
                FolderSize = 0;
                ShowGraphic = Visibility.Collapsed;
                bDoProgress = true;                
            
                // String concatenation treats null as empty, so with a null FolderRemainder the
                // path equals FolderRoot and the root branch below is taken.
                string path = FolderRoot + FolderRemainder;
            
                // With no connection for ConnectionID nothing is listed and the counts stay at
                // zero. The method still unregisters its handlers and restores the display.
                ultrasyncConnection conn = App.Singleton.Ultrasynclib.GetConnection(ConnectionID);
                if (conn != null)
                {
                    String xmlfile = null;
                    ListFlags listFlags = 0;

                    // The listing filters follow the same hidden and system settings that
                    // FullDirList applies to local files.
                    if (PathHelper.AreHiddenFilesHidden())
                    {
                        listFlags |= ListFlags.ExcludeHidden;
                    }

                    if (PathHelper.AreSystemFilesHidden())
                    {
                        listFlags |= ListFlags.ExcludeSystem;
                    }

                    //If it's the root we need to do two list commands to differentiate 
                    //between devices "/" and other directories
                    if (path == FolderRoot)
                    {
                        // Only an empty path, "/Volumes/" or "/storage/emulated/0" switches to a
                        // directories-only listing of "*". Any other root is listed recursively,
                        // like a subfolder.
                        if (FolderRoot + FolderRemainder != "" && FolderRoot + FolderRemainder != "/Volumes/" && FolderRoot + FolderRemainder != "/storage/emulated/0")
                        {
                            listFlags |= ListFlags.FilesOnly | ListFlags.DirectoriesRecursive | ListFlags.DirectoriesDepthFirst;
                            xmlfile = conn.List(path, listFlags);
                        }
                        else
                        {
                            listFlags |= ListFlags.DirectoriesOnly;
                            //Go the root of iPad
                            xmlfile = conn.List(@"*", listFlags, 1);
                        }
                    } 
                    else 
                    {
                        listFlags |= ListFlags.FilesOnly | ListFlags.DirectoriesRecursive | ListFlags.DirectoriesDepthFirst;
                        xmlfile = conn.List(path, listFlags);
                    }

                    // A null result from List skips parsing entirely.
                    if (xmlfile != null)
                    {
                        TTrace.Debug.Send(String.Format("List file: {0}", xmlfile));

                        XmlDocument xmlDoc = new XmlDocument();
                        // Clearing the resolver stops the parser from fetching external DTDs or
                        // entities while loading the file.
                        xmlDoc.XmlResolver = null;
                        // Load takes the returned string as the location of the XML file, not as
                        // XML text.
                        xmlDoc.Load(xmlfile);
                        // The absolute path needs a Response root holding LS and then Summary. If
                        // any of these is missing, the counts stay as the progress messages left
                        // them.
                        XmlElement ss = (XmlElement)xmlDoc.DocumentElement.SelectSingleNode("/Response/LS/Summary");
                        if (ss != null)
                        {
                            string dirs = ss.GetAttribute("dirs");
                            string files = ss.GetAttribute("files");
                            string bytes = ss.GetAttribute("totalBytes");

                            try
                            {
                                // The summary's dirs value is reduced by one, so dirs="5" gives 4
                                // subfolders.
                                NumberOfSubfolders = Convert.ToInt32(dirs) - 1;
                                NumberOfFiles = Convert.ToInt32(files);
                                // totalBytes is read as hexadecimal, so "1A" gives 26 bytes. A
                                // value that is not hex throws FormatException after the subfolder
                                // and file counts were already stored.
                                UInt64 ulbytes = UInt64.Parse(bytes, System.Globalization.NumberStyles.AllowHexSpecifier);
                                FolderSize = ulbytes;
                            }
                            catch (FormatException) {
                                TTrace.Debug.Send("Input string is not a sequence of digits.");
                            }

                            TTrace.Debug.Send(String.Format("Dirs: {0} - Files: {1} - totalBytes: {2}", dirs, files, bytes));
                        }
                    }
                }
            } catch (Exception ex) {
                // Any failure is traced with the folder name, and execution continues to the
                // cleanup below.
                TTrace.Error.Send(String.Format("Unexpected exception listing: {0}, {1}", FolderName, ex.Message));
            }

            // Runs whether or not the listing succeeded, so these handlers are removed before the
            // next update.
            IMessageMediator mediator = ServiceLocator.Default.ResolveType<IMessageMediator>();
            mediator.Unregister<int>(this, OnFileProgress, "RemoteFiles");
            mediator.Unregister<int>(this, OnFolderProgress, "RemoteFolders");
            mediator.Unregister<ulong>(this, OnSizeProgress, "RemoteSize");

            // Clearing progress and showing the graphic reverses the reset made at the start.
            bDoProgress = false;
            ShowGraphic = Visibility.Visible;
        } //PerformRemoteUpdateFolder

        /// <summary>
        /// Walks dir recursively. Each counted file adds its length to FolderSize and increments
        /// NumberOfFiles, and each subfolder increments NumberOfSubfolders before the walk descends
        /// into it. With details false only folders are walked, and no file is counted or sized.
        /// </summary>
        public void FullDirList(DirectoryInfo dir, string searchPattern, bool details)
        {
            bool bExcludeHidden = PathHelper.AreHiddenFilesHidden();
            bool bExcludeSystem = PathHelper.AreSystemFilesHidden();
            try
            {
                if (details == true)
                {
                 foreach (System.IO.FileInfo f in dir.GetFiles(searchPattern))
                 {
                    // A file is counted unless it is hidden while hidden files are excluded, and
                    // the next test does the same for system files.
                    if (((f.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden) || !bExcludeHidden)
                    {
                        if (((f.Attributes & FileAttributes.System) != FileAttributes.System) || !bExcludeSystem)
                        {
                            // Each step goes through the setters, so FilesInfo and SizeInfo are
                            // rebuilt once per file.
                            FolderSize += (ulong)f.Length;
                            NumberOfFiles++;
                        }
                    }
                }
                }
            }
            catch
            {
                TTrace.Error.Send(String.Format("Directory {0}  \n could not be accessed!!!!", dir.FullName));
                // The caller incremented NumberOfSubfolders before descending here, so an
                // unreadable folder takes that increment back.
                NumberOfSubfolders--;
                return;  // We already got an error trying to access dir so don't try to access it again
            }

            // This sits outside the try above, so an error here propagates to the caller's catch,
            // which traces it.
            DirectoryInfo[] subDirs = dir.GetDirectories();

            foreach (System.IO.DirectoryInfo d in subDirs)
            {
                // Counted before recursing so that the catch in the recursive call can undo the
                // count if the folder cannot be read.
                NumberOfSubfolders++;
                try
                {
                    FullDirList(d, searchPattern, details);
                }
                catch
                {
                    TTrace.Error.Send(String.Format("Directory {0}  \n could not be accessed!!!!", d.FullName));
                }
            }
        }


        /// <summary>
        /// Recounts a local folder tree synchronously. For "" or "\" no folder is walked and the
        /// counts stay at zero. A folder that can't be read leaves the counts at zero.
        /// </summary>
        public void PerformLocalUpdateFolder()
        {
            if (FolderName == null)
            {
                FolderName = "?";
            }

            // Zeroing through the setters refreshes both info texts before the walk starts adding
            // to them.
            NumberOfFiles = 0;
            NumberOfSubfolders = 0;
            FolderSize = 0;
            ShowGraphic = Visibility.Collapsed;
            bDoProgress = true;

            string path = FolderRoot + FolderRemainder;

            if (path != "" && path != "\\")
            {
                NumberOfSubfolders = 0;

                DirectoryInfo di = new DirectoryInfo(path);

                try
                {
                    bool details = true;
                    // A one-character path such as "/" is walked for folders only, so files and
                    // size stay at zero.
                    if (path.Length <= 1) details = false;

                    FullDirList(di, "*", details);
                    // No parent counted the top folder, so its failure takes back nothing.
                    if (NumberOfSubfolders < 0) NumberOfSubfolders = 0;
                }
                catch (Exception e)
                {
                    // Exceptions that escape FullDirList, such as from reading the top folder's
                    // subfolders, are written to the console. The counts keep what was gathered so
                    // far.
                    Console.WriteLine(e.Message);
                }
            }
            else
            {
                DriveInfo[] allDrives = System.IO.DriveInfo.GetDrives();
                foreach (DriveInfo d in allDrives)
                {
                    if(d.IsReady)
                    {

                    }
                }
            }
            // Always reached, since every exception in the walk is caught above.
            bDoProgress = false;
            ShowGraphic = Visibility.Visible;            
        } //PerformLocalUpdateFolder

        /// <summary>
        /// Pushes a nested dispatcher frame and queues ExitFrame at Background priority. Work
        /// already queued at higher priority, such as rendering and input, therefore runs before
        /// the frame ends and DoEvents returns.
        /// </summary>
        public void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background,
                                      new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }
        /// <summary>
        /// Clearing Continue makes PushFrame in DoEvents return. The method returns null only
        /// because the callback delegate must return an object.
        /// </summary>
        public object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }

        #endregion

        #region private methods

        /// <summary>
        /// These callbacks are registered only during a remote listing, and each assigns the
        /// running total it receives rather than adding to it.
        /// </summary>
        private void OnFileProgress(Int32 files)
        {
            NumberOfFiles = files;
        }

        private void OnFolderProgress(Int32 folders)
        {
            NumberOfSubfolders = folders;
        }

        private void OnSizeProgress(UInt64 bytes)
        {
            FolderSize = bytes;
        }
        #endregion

        #region private classes

        /// <summary>
        /// Formats numbers with the fs format. String.Format calls GetFormat, gets this instance
        /// back as the ICustomFormatter, then calls Format for each item.
        /// </summary>
        public class FileSizeFormatProvider : IFormatProvider, ICustomFormatter
        {
            private const string fileSizeFormat = "fs";
            /// <summary>
            /// Units are binary: a kilobyte is 1024 bytes, and each larger unit multiplies by 1024.
            /// </summary>
            private static readonly decimal OneKiloByte = 1024M;
            private static readonly decimal OneMegaByte = OneKiloByte * 1024M;
            private static readonly decimal OneGigaByte = OneMegaByte * 1024M;

            #region IFormatProvider Members

            public object GetFormat(Type formatType)
            {
                // Returning null for any other request leaves that kind of formatting to the
                // framework's default.
                if (formatType == typeof(ICustomFormatter))
                {
                    return this;
                }

                return null;
            }

            #endregion

            #region ICustomFormatter Members

            public string Format(string format, Object arg, IFormatProvider formatProvider)
            {
                // Any format not starting with fs, including no format at all, falls back to the
                // value's own formatting.
                if (format == null || !format.StartsWith(fileSizeFormat))
                {
                    return DefaultFormat(format, arg, formatProvider);
                }

                // Strings are passed through unchanged, even though Convert.ToDecimal could parse
                // numeric text.
                if (arg is string)
                {
                    return DefaultFormat(format, arg, formatProvider);
                }

                decimal size;

                try
                {
                    // Values with no decimal conversion throw InvalidCastException and fall back.
                    // Other conversion errors are not caught here.
                    size = Convert.ToDecimal(arg);
                }
                catch (InvalidCastException)
                {
                    return DefaultFormat(format, arg, formatProvider);
                }

                string suffix;
                // The comparisons are strict, so exactly 1024 bytes stays in bytes and 1025 bytes
                // becomes 1.00kB. 3221225472 bytes becomes 3.00GB.
                if (size > (OneGigaByte))
                {
                    size /= OneGigaByte;
                    suffix = "GB";
                }
                else if (size > (OneMegaByte))
                {
                    size /= OneMegaByte;
                    suffix = "MB";
                }
                else if (size > OneKiloByte)
                {
                    size /= OneKiloByte;
                    suffix = "kB";
                }
                else
                {
                    // Only the byte suffix carries a leading space, so 512 gives "512.00 B" with
                    // the default precision.
                    suffix = " B";
                }

                // Digits after fs set the number of decimals: fs1 gives N1, and 1536 becomes
                // 1.5kB. Plain fs falls back to two.
                string precision = format.Substring(2);
                if (String.IsNullOrEmpty(precision)) precision = "2";

                // The N format also inserts the current culture's group separators into the
                // number.
                return String.Format("{0:N" + precision + "}{1}", size, suffix);
            }

            private static string DefaultFormat(string format, object arg, IFormatProvider formatProvider)
            {
                // Values that support format strings get the format and the provider, and anything
                // else uses its plain ToString.
                IFormattable formattableArg = arg as IFormattable;
                if (formattableArg != null)
                {
                    return formattableArg.ToString(format, formatProvider);
                }

                return arg.ToString();
            }

            #endregion
        }

        /// <summary>
        /// Stored in the FolderType property, and the explicit numbers fix each member's value.
        /// </summary>
        public enum FolderTypes
        {
            Regular = 0,
            Drive = 1,
            Pictures = 2,
            Music = 3,
            Video = 4,
            Documents = 5,
            Desktop = 6,
            Other = 7
        }

        #endregion
    }
}
