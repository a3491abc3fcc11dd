using System;
using System.IO;
using System.Xml;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using System.Windows;

using RalleVan.Localization;
using Catel;
using Catel.Data;
using Catel.IoC;
using Catel.MVVM;
using Catel.MVVM.Services;
using RalleVan.Models;

using RalleVan.Common;
using DalviFen;

using System.Drawing;
using System.Windows.Threading;
using TraceTool;
using Catel.Messaging;

namespace RalleVan.ViewModels
{
    /// <summary>
    /// SyncViewModel view model.
    /// </summary>
    public class SyncViewModel : ViewModelBase
    {
        #region Constructor & destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="SyncViewModel"/> class.
        /// </summary>
        public SyncViewModel()
            : base(validateOnModelChange: true, useDataErrorInfoValidation: false, addIDataErrorInfoValidation: false)
        {
            SyncFolderPairs = new ObservableCollection<SyncFolderPairModel>();

            #region Message Mediator Registration
            // if any of these are already registered, we're just going to say so and ignore it. 
            // Registering at this point is necessary because we cannot Unregister until the view model is created because the new 
            // view model will be just that - new. So basically we are trying to register whether or not we came from a connections screen
            // or a loading screen.

            var messageMediator = ServiceLocator.ResolveType<IMessageMediator>();

           // Unregistering first means each handler is registered at most once for this instance.
           // Without this, registering twice would count every FileSent or FileDeleted message
           // twice.
           messageMediator.Unregister<ulong>(this, OnProgress, "FileProgress");
           messageMediator.Unregister<int>(this, OnSyncComplete, "SyncComplete");
           messageMediator.Unregister<int>(this, OnDeleted, "FileDeleted");
           messageMediator.Unregister<int>(this, OnRenamed, "FileRenamed");
           messageMediator.Unregister<int>(this, OnSent, "FileSent");
           messageMediator.Unregister<int>(this, OnReceived, "FileReceived");

            messageMediator.Register<ulong>(this, OnProgress, "FileProgress");
            messageMediator.Register<int>(this, OnSyncComplete, "SyncComplete");
            messageMediator.Register<int>(this, OnDeleted, "FileDeleted");
            messageMediator.Register<int>(this, OnRenamed, "FileRenamed");
            messageMediator.Register<int>(this, OnSent, "FileSent");
            messageMediator.Register<int>(this, OnReceived, "FileReceived");

            FilesDeleted = 0;
            FilesRenamed =0; 
            FilesSent=0; 
            FilesReceived=0;

            stopWatch = new Stopwatch();

            _resetEvent = new System.Threading.AutoResetEvent(false);

            ConflictFileModel conflictLeftFile = new ConflictFileModel();
            conflictLeftFile.FileName = LanguageDictionary.Current.Translate<string>("194");
            conflictLeftFile.ThumbnailImage = new Uri("pack://application:,,,/Assets/All.png");
            conflictLeftFile.FileSize = 1;
            ConflictFileModel conflictRightFile = new ConflictFileModel();
            conflictRightFile.FileName = LanguageDictionary.Current.Translate<string>("194");
            conflictRightFile.ThumbnailImage = new Uri("pack://application:,,,/Assets/All.png");
            conflictRightFile.IsLocal = true;
            conflictRightFile.FileSize = 1;
            ConflictPairModel initialConflictPair = new ConflictPairModel(conflictLeftFile, conflictRightFile, 0);

            ConflictModel initialConflictModel = new ConflictModel();
            initialConflictModel.AllPair = initialConflictPair;
            cdvm = new ConflictDialogViewModel(initialConflictModel);

            FromFiles = new ObservableCollection<FileModel>();
            ToFiles = new ObservableCollection<FileModel>();
            Device1 = new MyDeviceModel();
            Device2 = new MyDeviceModel();

            remoteThumbnailList = new List<ThumbnailListEntry>();
            localThumbnailList = new List<ThumbnailListEntry>();

            #endregion

            #region BackgroundWorkers

            bwThumbnailList = new BackgroundWorker();
            bwThumbnailList.WorkerSupportsCancellation = true;
            bwThumbnailList.WorkerReportsProgress = true;
            bwThumbnailList.DoWork += (sender, args) =>
            {
                try
                {
                    // OnStart cancels this worker and then blocks on _resetEvent. Resetting it
                    // here, and setting it in RunWorkerCompleted, keeps that wait from returning
                    // before this run ends.
                    _resetEvent.Reset();

                    BackgroundWorker worker = sender as BackgroundWorker;
                    // The loop runs to the longer of the two lists. With 3 local and 5 remote
                    // entries it runs 5 times, and the index checks below skip the list that has
                    // run out.
                    long maxCount = localThumbnailList.Count;

                    if (remoteThumbnailList.Count > maxCount)
                    {
                        maxCount = remoteThumbnailList.Count;
                    }

                    for (int entryIndex = 0; entryIndex < maxCount; entryIndex++)
                    {
                        if (worker.CancellationPending)
                        {
                            args.Cancel = true;
                            // DoEvents pushes a frame on the dispatcher of the thread that calls
                            // it. Here that is the worker thread's own dispatcher, not the UI one.
                            DoEvents();
                            return;
                        }
                        // local thumbnails are made from actual image files
                        if (entryIndex < localThumbnailList.Count)
                        {
                            string localFileThumblocation = thumbDir + "\\" + localThumbnailList[entryIndex].name + ".png";
                            CreateLocalImage(localThumbnailList[entryIndex].folderPath, localFileThumblocation);
                        }

                        if (entryIndex < remoteThumbnailList.Count)
                        {
                            // remote thumbnails are actually retrieved from remote device using FileTransfer Get.

                            FileTransferList getThumblist = ultrasyncConnection.CreateFileTransferList(FileTransferType.Get);
                            if (getThumblist != null)
                            {
                                // name the thumbnail to be just the same for a remote file
                                string localFileThumblocation = thumbDir + "\\" + remoteThumbnailList[entryIndex].name + ".png";

                                // don't save it if it already exists
                                if (!System.IO.File.Exists(localFileThumblocation))
                                {
                                    FileTransferListEntry getThumb = getThumblist.AddEntry(localFileThumblocation, remoteThumbnailList[entryIndex].folderPath);
                                    getThumb.thumbnailFlags = (uint)FileTransferFlags.eGetThumb;

                                    var getStatus = ultrasyncConnection.FileTransfer(getThumblist);
                                    if (getStatus != FileTransferStatus.Success ||
                                      getThumb.localStatus != FileTransferStatus.Success ||
                                      getThumb.remoteStatus != FileTransferStatus.Success)
                                    {// wasn't an error. didn't get thumbnail, so we'll just leave it at the default folder icon
                                        // A failed thumbnail fetch is only written to the console.
                                        // The entry keeps whatever image its Uri resolves to.
                                        System.Console.WriteLine("Get of thumbnail for {0} failed: status = {1}; {2}; {3}",
                                          remoteThumbnailList[entryIndex].folderPath, getStatus, getThumb.localStatus, getThumb.remoteStatus);
                                    }
                                }
                            }
                        }
                        DoEvents();
                    }
                }
                catch (Exception e)
                {
                    TTrace.Error.Send(String.Format("Exception getting thumbnails: {0}", e.Message ));
                }
            };
            bwThumbnailList.RunWorkerCompleted += (sender, args) =>
            {
                // This releases OnStart if it is waiting for the cancelled thumbnail pass to
                // finish.
                _resetEvent.Set();
            };

            bwFileList = new BackgroundWorker();
            bwFileList.WorkerSupportsCancellation = true;
            bwFileList.WorkerReportsProgress = true;
            bwFileList.DoWork += (sender, args) =>
            {
                // These flags are fields shared with ProcessNode and RunWorkerCompleted, so each
                // preview run must start them fresh.
                bNoFiles = true; // reset these each time we run through this
                bError = false;
                bConflicts = false;

                SyncJobObject syncJob = (SyncJobObject)args.Argument;
                // The connection is kept in a field because the thumbnail worker, processConflict,
                // DisplayNoFilesDialog and OnCancel all use it after this method returns.
                ultrasyncConnection = App.Singleton.Ultrasynclib.GetConnection(ConnectionID);
                remoteThumbnailList.Clear();

                if (ultrasyncConnection.InitializeSync(syncJob))
                {
                    string previewFilename = ultrasyncConnection.previewFile;
                    // The preview file path uses forward slashes, so the folder part ends at the
                    // last "/". Every thumbnail in this run is written to, or looked up in, this
                    // folder. No preview file leaves it null.
                    thumbDir = previewFilename?.Substring(0, previewFilename.LastIndexOf("/"));
                    if (previewFilename != null)
                    {
                        TTrace.Debug.Send(String.Format("Preview file: {0}", previewFilename));
                        XmlDocument previewDoc = new XmlDocument();
                        // Setting the resolver to null stops Load from fetching any external DTD
                        // or entity the preview file names. Only the file itself is parsed.
                        previewDoc.XmlResolver = null;
                        previewDoc.Load(previewFilename);
                        using (System.IO.StringWriter sw = new StringWriter())
                        using (XmlWriter xtw = XmlWriter.Create(sw))
                        {
                            previewDoc.WriteTo(xtw);
                            xtw.Flush();
                            TTrace.Debug.SendXml("Preview", sw.GetStringBuilder().ToString());
                        }
                        XmlNode node = previewDoc.DocumentElement.SelectSingleNode("/Preview");
                        XmlNodeList nodeList;
                        // The loop index becomes the nodeType passed to ProcessNode: 0 = PUT, 1 =
                        // GET, 2 = DELETE, 3 = COPYMOVE. ProcessNode depends on this order. 1
                        // forces the entry to count as remote, 2 makes it ignore the second child,
                        // and 3 adds the rename icon. Reordering the cases changes how each group
                        // is shown.
                        for (int i = 0; i < 4; i++)
                        {
                            switch (i)
                            {
                                case 0: default: nodeList = node.SelectNodes("PUT"); break;
                                case 1: nodeList = node.SelectNodes("GET"); break;
                                case 2: nodeList = node.SelectNodes("DELETE"); break;
                                case 3: nodeList = node.SelectNodes("COPYMOVE"); break;
                            }
                            foreach (XmlElement node2 in nodeList)
                            {
                                /*
                                 * node2 is the node from the preview, it's per file, and it's the top
                                 * attributes are the size of the file (in hex) and a flag for remote
                                 * or local, as well as a flag for sync operation (if this is getting displayed in the sync window)
                               *  chilren are 
                                 *  NY if it's a conflict that needs resolution, else it's the from and to file
                                 */
                                ProcessNode(node2, i, ref bNoFiles);
                            }
                        }
                        var pleaseWaitService = GetService<IPleaseWaitService>();
                        // The wait indicator is hidden here before any conflict dialog opens.
                        // RunWorkerCompleted hides it again, which covers the paths that return
                        // early.
                        pleaseWaitService.Hide();
                        // conflicts will be fully resolved... but need to get them to the back end.
                    }
                    // Process any conflicts

                    if (bConflicts)
                    {
                        Dispatcher currentDispatcher = Application.Current.Dispatcher;
                        // Invoke is synchronous, so this worker thread blocks until the conflict
                        // dialog closes. Only then do the bError and bNoFiles checks below run.
                        // resolveTheConflicts reports its files through bwFileList.ReportProgress,
                        // so the worker must still be running when it is called.
                        currentDispatcher.Invoke(new Action(() =>
                        {
                            try
                            {
                                var service = GetService<IUIVisualizerService>();

                                cdvm.ConflictModel.Device1 = Device1;
                                cdvm.ConflictModel.Device2 = Device2;

                                service.ShowDialog(cdvm);
                                // now we have the resolutions for the conflicts.
                                bNoFiles = resolveTheConflicts();
                            }
                            catch (Exception e)
                            {
                                TTrace.Error.Send(String.Format("Exception with Conflict Dialog: {0}", e.Message));
                            }
                        }));
                    }
                }
                else
                {

                    var pleaseWaitService = GetService<IPleaseWaitService>();
                    pleaseWaitService.Hide();

                    TTrace.Debug.Send(String.Format("SyncJob initialization Failed"));
                    DisplaySyncFailedToInitDialog();
                    return;
                }

                // Errors are reported before the no-files case, and each dialog path returns. Only
                // one of the error, init-failure or no-files dialogs is shown per run.
                if (bError)
                {
                    DisplayErrorDialog();
                    return;
                }

                if (bNoFiles)
                {
                    DisplayNoFilesDialog();
                }
            };
            bwFileList.RunWorkerCompleted += (sender, args) =>
            {
                var pleaseWaitService = GetService<IPleaseWaitService>();
                pleaseWaitService.Hide();

                // A preview that threw is shown as one with errors, whose dialog also sends the
                // completion message.
                if (args.Error != null)
                {
                    bError = true;
                    DisplayErrorDialog();
                }

                // The counters restart for every preview. This keeps the Sent, Received, Renamed
                // and Deleted totals for one sync from carrying over into the next.
                FilesDeleted = 0;
                FilesRenamed = 0;
                FilesSent = 0;
                FilesReceived = 0;

                // since we're done with the progress, start a new background worker to do the thumnail stuff
                try
                {
                    // Thumbnails are fetched only when the preview has files, no error and no
                    // conflicts. The conflict path already fetched its own thumbnails in
                    // processConflict.
                    if ((!bNoFiles) && (!bError) && (!bConflicts))
                    {
                        // RunWorkerAsync throws if the thumbnail worker is still busy. The catch
                        // below only logs that.
                        bwThumbnailList.RunWorkerAsync();
                    }
                }
                catch (Exception e)
                {
                    TTrace.Error.Send(String.Format("Exception when starting thumbnail list: {0}", e.Message));
                }

                // With --Run the sync starts by itself, once, when a preview with files is ready.
                if (App.Singleton.Run && !bNoFiles && !bError)
                {
                    App.Singleton.Run = false;
                    GetService<IMessageMediator>().SendMessage(0, "StartSync");
                }
            };

            bwFileList.ProgressChanged += (sender, args) =>
                {
                    FileModel file = (FileModel)args.UserState;
                    // ProgressChanged is raised through the context captured when RunWorkerAsync
                    // was called. The collections are therefore changed on that thread rather than
                    // on the worker thread.
                    if (args.ProgressPercentage == 0)
                    {
                        ToFiles.Add(file); // local
                    }
                    else
                    {
                        FromFiles.Add(file); // remote
                    }
                };
            #endregion
        }

        private void DisplaySyncFailedToInitDialog()
        {
            Dispatcher currentDispatcher = Application.Current.Dispatcher;
            currentDispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    MetroMessageBoxModel model = new MetroMessageBoxModel();
                    model.MessageBoxTitle = LanguageDictionary.Current.Translate<string>("205");
                    // DeviceOSInt 1 selects a different failure message than any other value.
                    if (Device2.DeviceOSInt == (int)MyDeviceModel.OSTypes.AndroidOS)
                    {
                        model.MessageBoxMessage1 = LanguageDictionary.Current.Translate<string>("208");
                    }
                    else
                    {
                        model.MessageBoxMessage1 = LanguageDictionary.Current.Translate<string>("207");
                    }

                    MetroMessageBoxDialogViewModel vm = new MetroMessageBoxDialogViewModel(model);

                    var service = GetService<IUIVisualizerService>();
                    service.ShowDialog(vm);

                    var messageMediator = GetService<IMessageMediator>();
                    // "TransferComplete" is sent after the dialog closes so that listeners leave
                    // the sync screen only once the user has dismissed it.
                    messageMediator.SendMessage<SyncViewModel>(this, "TransferComplete");
                }
                catch (Exception e)
                {
                    TTrace.Error.Send(String.Format("Exception with MetroMessageBox Dialog: {0}", e.Message));
                }
            }));
        }

        private void DisplayErrorDialog()
        {
            Dispatcher currentDispatcher = Application.Current.Dispatcher;
            currentDispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    MetroMessageBoxModel model = new MetroMessageBoxModel();
                    model.MessageBoxTitle = LanguageDictionary.Current.Translate<string>("138");
                    model.MessageBoxMessage1 = LanguageDictionary.Current.Translate<string>("171");
                    MetroMessageBoxDialogViewModel vm = new MetroMessageBoxDialogViewModel(model);

                    var service = GetService<IUIVisualizerService>();
                    service.ShowDialog(vm);

                    var messageMediator = GetService<IMessageMediator>();
                    messageMediator.SendMessage<SyncViewModel>(this, "TransferComplete");
                }
                catch (Exception e)
                {
                    TTrace.Error.Send(String.Format("Exception with MetroMessageBox Dialog: {0}", e.Message));
                }
            }));
        }

        private void DisplayNoFilesDialog()
        {
            Dispatcher currentDispatcher = Application.Current.Dispatcher;
            try
            {
                // So make sure that we are clearned all crecord of conflict resolution
                ultrasyncConnection.PerformSync();
                // The sync job is keyed by the two device names joined without a separator.
                // UpdateFromFolderPairs, OnStart and AlreadyExists build the same key, so all of
                // them must stay identical.
                string syncName = Device1.DeviceName + Device2.DeviceName;

                SyncJobObject storedSyncJob = App.Singleton.Ultrasynclib.GetSyncJob(syncName);
                if (storedSyncJob != null)
                {
                    // we did our job when the conflict occured. 
                    storedSyncJob.advancedAttributes &= ~(SyncAdvanced.eSyncReEvaluateConflicts);
                    storedSyncJob.WriteSyncJob();
                }

                ultrasyncConnection.SendStatusToRemote("Sync Complete");

                ultrasyncConnection.Disconnect();
            }
            catch (Exception)
            {
            }
            // The field is cleared after disconnecting. Later code that reaches this field needs a
            // fresh GetConnection from a new preview run.
            ultrasyncConnection = null;

            currentDispatcher.BeginInvoke(new Action(() =>
            {
                try
                {

                    MetroMessageBoxDialogViewModel vm = new MetroMessageBoxDialogViewModel(new MetroMessageBoxModel
                    {
                        MessageBoxTitle = LanguageDictionary.Current.Translate<string>("30"),
                        MessageBoxMessage1 = LanguageDictionary.Current.Translate<string>("32")
                    });

                    var service = GetService<IUIVisualizerService>();
                    if ((service != null) && (vm != null))
                    {
                        service.ShowDialog(vm);
                    }

                    var messageMediator = GetService<IMessageMediator>();
                    messageMediator.SendMessage<SyncViewModel>(this, "TransferComplete");
                }
                catch (Exception e)
                {
                    TTrace.Error.Send(String.Format("Exception with MetroMessageBox Dialog: {0}", e.Message));
                }
            }));
        }

        /// <summary>
        /// Turns one preview entry into either a file-pane item, reported through bwFileList, or a
        /// conflict pair. bNoFiles is set to false only when a file item is produced. It must run
        /// on bwFileList's worker, because it calls ReportProgress.
        /// </summary>
        private void ProcessNode(XmlElement node, int nodeType, ref bool bNoFiles)
        {

            XmlAttribute attribSZ = node.Attributes["sz"];
            XmlAttribute attribMOVE = node.Attributes["move"];
            XmlAttribute attribREMOTE = node.Attributes["Remote"]; // 1 is remote, 0 is local
            XmlAttribute attribRSZ = node.Attributes["rsz"];
            XmlAttribute attribRWT = node.Attributes["rwt"];
            XmlAttribute attribLSZ = node.Attributes["lsz"];
            XmlAttribute attribLWT = node.Attributes["lwt"];
            XmlAttribute attribCONFLICTLISTINDEX = node.Attributes["ConflictListIndex"];
            XmlAttribute attribCONFLICTTYPE = node.Attributes["ConflictType"];
            XmlAttribute attribFOLDER = node.Attributes["isFolder"];
            XmlAttribute attribDirection = node.Attributes["Direction"];


            ulong totalSize = 0;
            bool bRemote = false;
            bool bIsMove = false;
            bool bIsFolder = false;

            ulong dstSize = 0;
            ulong srcSize = 0;
            DateTime rightTime = new DateTime();
            DateTime leftTime = new DateTime();

            uint conflictListIndex = 0;
            int syncDirection = 0;

            // Each attribute is parsed as hex except ConflictListIndex, which is decimal. One try
            // covers all of them. A malformed value logs an error, and every attribute after it in
            // this order keeps its default of 0, false or DateTime.MinValue. The node is still
            // processed.
            try
            {
                if (attribSZ != null)
                {
                    string sSZ = attribSZ.Value;
                    // For example, sz="1A" gives 26 bytes. This size is what TotalFileSize and the
                    // progress percentage are built from.
                    totalSize = UInt64.Parse(sSZ, System.Globalization.NumberStyles.AllowHexSpecifier);
                }

                if (attribREMOTE != null)
                {
                    string sREMOTE = attribREMOTE.Value;
                    int iREMOTE = Int32.Parse(sREMOTE, System.Globalization.NumberStyles.AllowHexSpecifier);
                    bRemote = (iREMOTE == 1);
                }

                if (attribMOVE != null)
                {
                    string sMOVE = attribMOVE.Value;
                    int iMOVE = Int32.Parse(sMOVE, System.Globalization.NumberStyles.AllowHexSpecifier);
                    bIsMove = (iMOVE == 1);
                }

                if (attribRSZ != null)
                {
                    string sRSZ = attribRSZ.Value;
                    dstSize = UInt64.Parse(sRSZ, System.Globalization.NumberStyles.AllowHexSpecifier);
                }

                if (attribLSZ != null)
                {
                    string sLSZ = attribLSZ.Value;
                    srcSize = UInt64.Parse(sLSZ, System.Globalization.NumberStyles.AllowHexSpecifier);
                }

                if (attribCONFLICTLISTINDEX != null)
                {
                    string listIndexString = attribCONFLICTLISTINDEX.Value;
                    conflictListIndex = UInt32.Parse(listIndexString);
                }

                if (attribFOLDER != null)
                {
                    string sFOLDER = attribFOLDER.Value;
                    int iFOLDER = Int32.Parse(sFOLDER, System.Globalization.NumberStyles.AllowHexSpecifier);
                    bIsFolder = (iFOLDER == 1);
                }

                // File Dates are reversed order from 100ns ticks from 1/1/1601.  Need to use the date funcitons to convert. 
                if (attribRWT != null)
                {
                    DateTime interimTime;
                    string sRWT = attribRWT.Value;
                    // The value is a hex count of 100-nanosecond ticks since 1601-01-01 UTC, the
                    // Windows file-time scale. For example, "19DB1DED53E8000" is
                    // 116444736000000000 ticks, which is 1970-01-01 00:00 UTC before conversion to
                    // local time.
                    interimTime = new DateTime(1601, 1, 1).AddTicks(long.Parse(sRWT, System.Globalization.NumberStyles.AllowHexSpecifier));
                    interimTime = DateTime.SpecifyKind(interimTime, DateTimeKind.Utc);
                    rightTime = interimTime.ToLocalTime();
                }

                if (attribLWT != null)
                {
                    DateTime interimTime;
                    string sLWT = attribLWT.Value;
                    interimTime = new DateTime(1601, 1, 1).AddTicks(long.Parse(sLWT, System.Globalization.NumberStyles.AllowHexSpecifier));
                    interimTime = DateTime.SpecifyKind(interimTime, DateTimeKind.Utc);
                    leftTime = interimTime.ToLocalTime();
                }
                if (attribDirection != null)
                {
                    string sDirection = attribDirection.Value;
                    syncDirection = Int32.Parse(sDirection, System.Globalization.NumberStyles.AllowHexSpecifier);
                }
            }
            catch (Exception e)
            {
                TTrace.Error.Send(String.Format("Exception processing node {0}", e.Message));
            }

            // GET entries are always treated as remote, whatever their Remote attribute says.
            if (nodeType == 1)
                bRemote = true;

            // Child layout of a preview node: child 0 is a CDATA holding the first path. For
            // remote or move entries, child 1 is an element whose first child holds the second
            // path. For a move, that second path is the target name. For a remote entry, it
            // replaces the first path as the displayed one. DELETE nodes (type 2) never read child
            // 1.
            XmlNode firstChild = node.ChildNodes[0];
            XmlNode secondFileNode = firstChild;
            XmlNode second;
            if (nodeType != 2) // deleted
            {
                if (bRemote || bIsMove)
                {
                    second = node.ChildNodes[1];
                    if (second != null)
                    {
                        if (bIsMove)
                        {
                            secondFileNode = second.ChildNodes[0];
                        }
                        else
                        {
                            firstChild = second.ChildNodes[0];
                        }
                    }
                }
            }

            if (firstChild is XmlCDataSection)
            {
                string fileName, secondName;

                XmlCDataSection dstFileName = firstChild as XmlCDataSection;

                string dirName = dstFileName.Value;
                // All backslashes are removed before the name is taken, so only forward-slash
                // separators survive into dirName.
                dirName = dirName.Replace("\\", ""); // fix the new path condition

                // filename/filename{.ext}
                fileName = bIsFolder ? Path.GetFileName(dirName) : Path.GetFileNameWithoutExtension(dirName);
                // A path that yields no file name, such as one ending in a separator, is shown by
                // its whole path instead.
                if (fileName == "")
                {
                    fileName = dirName;
                }
                {
                    // Only the presence of ConflictType matters here, not its value. Such an entry
                    // goes to the conflict dialog instead of the file panes, and it sets
                    // bConflicts, which later blocks the thumbnail pass.
                    if (attribCONFLICTTYPE != null)
                    {
                        bConflicts = true;
                        processConflict(fileName, dirName, srcSize, leftTime, dstSize, rightTime, secondFileNode, conflictListIndex, syncDirection);
                    }
                    else
                    {

                        FileModel file = new FileModel();

                        if (false == bRemote)
                        {
                            file.IsLocal = true;
                        }
                        else
                        {
                            file.IsLocal = false;
                        }

                        FileViewModel fileViewModel = new FileViewModel(file);
                        fileViewModel.FileName = fileName;

                        fileViewModel.FileSize = totalSize;
                        // secondName stays null when there is no second node. For remote entries
                        // that null is what gets stored as the thumbnail's remote path.
                        secondName = null; // should get overwritten

                        if (secondFileNode != null)
                        {
                            // If the second node is not a CDATA section, the "as" cast yields
                            // null.
                            XmlCDataSection dstFullName = secondFileNode as XmlCDataSection;
                            secondName = dstFullName.Value;
                            string tmpName = bIsFolder ? Path.GetFileName(secondName) : Path.GetFileNameWithoutExtension(secondName);

                            if (bIsMove)
                            {
                                fileViewModel.SecondFileName = tmpName;
                                fileViewModel.bShowSecondFilename = true;
                                fileViewModel.bShowSize = false;
                            }
                            else
                            {
                                fileViewModel.bShowSecondFilename = false;
                                fileViewModel.bShowSize = true;
                            }
                        }

                        // TotalFileSize only grows here and in resolveTheConflicts. ResetScreen is
                        // the only place that sets it back to zero, so it must run before each new
                        // preview.
                        TotalFileSize += totalSize;

                        fileViewModel.bDoProgress = false;
                        fileViewModel.LongFilePath = dirName;
                        fileViewModel.FilePath = PathHelper.FromLongPath(dirName);


                        if (false == bRemote) // From local
                        {
                            fileViewModel.IsLocal = true;

                            // make a temp thumbnail and use it for this one.

                            string newThumbPath = thumbDir + "\\" + fileName;
                            ThumbnailListEntry entry = new ThumbnailListEntry();
                            entry.folderPath = fileViewModel.FilePath;
                            entry.name = fileName;
                            // Local thumbnails are listed by name here and rendered later by
                            // bwThumbnailList. Entries with the same base name share one thumbnail
                            // file.
                            localThumbnailList.Add(entry);

                            // The Uri points at a PNG that may not exist yet. The thumbnail worker
                            // creates it after the preview finishes.
                            fileViewModel.ThumbnailImage = new Uri(newThumbPath + ".png"); // use what is needed, change before put in

                        }
                        else // From remote
                        {
                            fileViewModel.IsLocal = false;
                            string newThumbPath = thumbDir + "\\" + fileName;
                            ThumbnailListEntry entry = new ThumbnailListEntry();
                            entry.folderPath = secondName; // We store the full patch name
                            entry.name = fileName;
                            remoteThumbnailList.Add(entry);

                            fileViewModel.ThumbnailImage = new Uri(newThumbPath + ".png"); // make it same as local        
                        }

                        if (2 == nodeType) // deleted
                        {
                            fileViewModel.bShowOperation = true;
                            fileViewModel.OperationImage = new Uri("pack://application:,,,/Assets/Remove.png");
                        }
                        if (3 == nodeType) // renamed
                        {
                            fileViewModel.bShowOperation = true;
                            fileViewModel.OperationImage = new Uri("pack://application:,,,/Assets/Rename.png");
                        }


                        bNoFiles = false;

                        // The first argument is not a percentage. It tells the ProgressChanged
                        // handler which pane the file goes to: 0 adds it to ToFiles (local), 1
                        // adds it to FromFiles (remote).
                        this.bwFileList.ReportProgress((bRemote) ? 1 : 0, file);


                        TTrace.Debug.Send(String.Format("folder: {0} - File: {1}", fileName, dirName));
                    }
                }
            }
        }

        /// <summary>
        /// Builds one conflict pair and adds it to the dialog's list. The left side is always the
        /// local path from the preview. The right side uses the second path when present, otherwise
        /// the same path. The right-side thumbnail is fetched synchronously on the calling worker
        /// thread.
        /// </summary>
        private void processConflict(string name, string folderpath, ulong lsize, DateTime lTime, ulong rsize, DateTime rTime, XmlNode secondFileNode,
          uint conflictIndex, int syncDirection)
        {
            string filePath = PathHelper.FromLongPath(folderpath); // LongFile path
            string secondPath = filePath;

            if (secondFileNode != null)
            {
                XmlCDataSection fullName = secondFileNode as XmlCDataSection;
                secondPath = fullName.Value;
            }


            ConflictFileModel conflictLeftFile = new ConflictFileModel();

            conflictLeftFile.FileName = name;
            conflictLeftFile.FilePath = PathHelper.FromLongPath(filePath);
            conflictLeftFile.IsLocal = true;
            conflictLeftFile.FileSize = lsize;
            conflictLeftFile.DateInfo = lTime;
            // The left thumbnail is the local file itself, loaded through a file Uri.
            conflictLeftFile.ThumbnailImage = new Uri(conflictLeftFile.FilePath);

            ConflictFileModel conflictRightFile = new ConflictFileModel();

            conflictRightFile.FileName = name;
            conflictRightFile.FilePath = PathHelper.FromLongPath(secondPath);
            conflictRightFile.FileSize = rsize;
            conflictRightFile.IsLocal = true;
            conflictRightFile.DateInfo = rTime;

            if (secondFileNode != null)
            {
                FileTransferList getThumblist = ultrasyncConnection.CreateFileTransferList(FileTransferType.Get);

                if (getThumblist != null)
                {
                    // name the thumbnail to be just the same for a remote file
                    string localFileThumblocation = thumbDir + "\\" + name;

                    FileTransferListEntry getThumb = getThumblist.AddEntry(localFileThumblocation + ".png", secondPath);
                    getThumb.thumbnailFlags = (uint)FileTransferFlags.eGetThumb;

                    var getStatus = ultrasyncConnection.FileTransfer(getThumblist);
                    if (getStatus != FileTransferStatus.Success ||
                      getThumb.localStatus != FileTransferStatus.Success ||
                      getThumb.remoteStatus != FileTransferStatus.Success)
                    {// wasn't an error. didn't get thumbnail, so we'll just leave it at the default folder icon
                        System.Console.WriteLine("Get of thumbnail for {0} failed: status = {1}; {2}; {3}",
                          secondPath, getStatus, getThumb.localStatus, getThumb.remoteStatus);
                    }
                    else
                    {
                        // The right thumbnail Uri is set only when all three transfer statuses are
                        // Ok. Otherwise the model keeps its default image.
                        conflictRightFile.ThumbnailImage = new Uri(localFileThumblocation + ".png");
                    }
                }
            }

            ConflictPairModel conflictPair = new ConflictPairModel(conflictLeftFile, conflictRightFile, syncDirection);
            // ConflictIndex is the ConflictListIndex from the preview. OnStart passes it back to
            // ResolveConflict, so it must match the library's own numbering.
            conflictPair.ConflictIndex = conflictIndex;

            try
            {
                cdvm.ConflictModel.ConflictPairs.Add(conflictPair);

            }
            catch (Exception e)
            {
                TTrace.Debug.Send(String.Format("ConflictPairs Add Exception: {0}", e.Message));
            }
        }

        /// <summary>
        /// Turns each direction chosen in the dialog into a library resolution and reports one file
        /// per pair to the panes. Right means the left (local) file is copied, and Left means the
        /// right file is copied. Returns true only when there are no conflict pairs at all.
        /// </summary>
        private bool resolveTheConflicts()
        {
            bool noConflicts = true;

            foreach (ConflictPairModel model in cdvm.ConflictModel.ConflictPairs)
            {

                FileModel file1 = new FileModel();
                FileModel file2 = new FileModel();

                switch (model.Direction)
                {
                    case ConflictPairModel.Directions.Skip:
                        model.ConflictResolution = ConflictResolution.eConflictAlwaysSkip; // Skip
                        break;
                    case ConflictPairModel.Directions.Newest:
                        model.ConflictResolution = ConflictResolution.eConflictAlwaysCopyNewest; // eConflictAlwaysCopyNewest 
                                                                                                 // make the directions what they would be if this resolution were set up.
                        if (model.LeftFile.DateInfo > model.RightFile.DateInfo)
                        {
                            model.Direction = ConflictPairModel.Directions.Right;
                        }
                        else
                        {
                            model.Direction = ConflictPairModel.Directions.Left;
                        }
                        break;
                    case ConflictPairModel.Directions.Right:
                        model.ConflictResolution = ConflictResolution.eConflictAlwaysCopyFromLocal;   // eConflictAlwaysCopyFromLocal; eConflictAuto
                        break;
                    case ConflictPairModel.Directions.Left:
                        model.ConflictResolution = ConflictResolution.eConflictAlwaysCopyFromRemote; // eConflictAlwaysCopyFromRemote
                        break;
                    default:
                        model.ConflictResolution = ConflictResolution.eConflictAlwaysCopyNewest;
                        break;
                }

                if (model.Direction == ConflictPairModel.Directions.Right) // Right
                {
                    TotalFileSize += model.LeftFile.FileSize;
                    file1.LongFilePath = PathHelper.ToLongFilePath(model.LeftFile.FilePath);
                }
                else if (model.Direction == ConflictPairModel.Directions.Left) // Left; a Skip pair adds nothing
                {
                    TotalFileSize += model.RightFile.FileSize;
                    file2.LongFilePath = PathHelper.ToLongFilePath(model.RightFile.FilePath); // Always the RightFilePath, even on bidirectional sync. This is the newest
                }

                file1.IsLocal = true;
                file2.IsLocal = false;
                FileViewModel fileViewModel1 = new FileViewModel(file1);
                FileViewModel fileViewModel2 = new FileViewModel(file2);
                fileViewModel1.FileName = model.LeftFile.FileName;
                fileViewModel2.FileName = model.RightFile.FileName;

                fileViewModel1.FileSize = model.LeftFile.FileSize;
                fileViewModel2.FileSize = model.RightFile.FileSize;

                fileViewModel1.bShowSecondFilename = false;
                fileViewModel1.bShowSize = true;

                fileViewModel2.bShowSecondFilename = false;
                fileViewModel2.bShowSize = true;

                fileViewModel1.bDoProgress = false;
                fileViewModel2.bDoProgress = false;

                fileViewModel1.FilePath = model.LeftFile.FilePath;
                fileViewModel2.FilePath = model.RightFile.FilePath;

                fileViewModel1.ThumbnailImage = model.LeftFile.ThumbnailImage;
                fileViewModel2.ThumbnailImage = model.RightFile.ThumbnailImage;
                // A Skip pair sends nothing to either pane, but it still counts as a conflict for
                // the return value.
                if (model.Direction == ConflictPairModel.Directions.Right) // Right
                {
                    {
                        this.bwFileList.ReportProgress(0 /* isLocal */, file1); // from right file, put on see it on the left pane
                    }
                }
                else if (model.Direction == ConflictPairModel.Directions.Left) // Left
                {
                    {
                        this.bwFileList.ReportProgress(1 /* isRemote */, file2); // from left file, put on see it on the right pane
                    }
                }
                noConflicts = false;
            }
            return noConflicts;
        }
        #endregion

        #region public API
        /// <summary>
        /// Abort callback used when creating thumbnails; never aborts.
        /// </summary>
        /// <returns>Always false.</returns>
        public bool ThumbnailCallback()
        {
            return false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the title of the view model.
        /// </summary>
        /// <value>The title.</value>
  public override string Title { get { return "SyncViewModel"; } }

        // The sync model contains items that will be saved and loaded
        /// <summary>
        /// The SyncModel property data.
        /// </summary>
  [Model]
  public SyncModel SyncModel
  {
   get { return GetValue<SyncModel>(SyncModelProperty); }
   private set { SetValue(SyncModelProperty, value); }
  }
  /// <summary>
  /// The SyncFolderPairs property data.
  /// </summary>
  [ViewModelToModel("SyncModel")]
  public ObservableCollection<SyncFolderPairModel> SyncFolderPairs
  {
   get { return GetValue<ObservableCollection<SyncFolderPairModel>>(SyncFolderPairsProperty); }
   set { SetValue(SyncFolderPairsProperty, value); }
  }

  /// <summary>
  /// The FromFiles property data.
  /// </summary>
  [ViewModelToModel("SyncModel")]
  public ObservableCollection<FileModel> FromFiles
  {
   get { return GetValue<ObservableCollection<FileModel>>(FromFilesProperty); }
   set { SetValue(FromFilesProperty, value); }
  }

  /// <summary>
  /// The ToFiles property data.
  /// </summary>
  [ViewModelToModel("SyncModel")]
  public ObservableCollection<FileModel> ToFiles
  {
   get { return GetValue<ObservableCollection<FileModel>>(ToFilesProperty); }
   set { SetValue(ToFilesProperty, value); }
  }


		[ViewModelToModel("SyncModel")]
		public MyDeviceModel Device1
		{
			get { return GetValue<MyDeviceModel>(Device1Property); }
			set { SetValue(Device1Property, value); }
		}

		[ViewModelToModel("SyncModel")]
		public MyDeviceModel Device2
		{
			get { return GetValue<MyDeviceModel>(Device2Property); }
			set { SetValue(Device2Property, value); }
		}

		/// <summary>
		/// The OverallCurrentProgress property data.
		/// </summary>
		[ViewModelToModel("SyncModel")]
		public Int32 OverallCurrentProgress
		{
			get { return GetValue<Int32>(OverallCurrentProgressProperty); }
			set { SetValue(OverallCurrentProgressProperty, value); }
		}
  /// <summary>
  /// The FilesSent property data.
  /// </summary>
  [ViewModelToModel("SyncModel")]
  public uint FilesSent
  {
   get { return GetValue<uint>(FilesSentProperty); }
   set { SetValue(FilesSentProperty, value); }
  }

  /// <summary>
  /// The FilesReceived property data.
  /// </summary>
  [ViewModelToModel("SyncModel")]
  public uint FilesReceived
  {
   get { return GetValue<uint>(FilesReceivedProperty); }
   set { SetValue(FilesReceivedProperty, value); }
  }

  /// <summary>
  /// The FilesRenamed property data.
  /// </summary>
  [ViewModelToModel("SyncModel")]
  public uint FilesRenamed
  {
   get { return GetValue<uint>(FilesRenamedProperty); }
   set { SetValue(FilesRenamedProperty, value); }
  }

  /// <summary>
  /// The FilesDeleted property data.
  /// </summary>
  [ViewModelToModel("SyncModel")]
  public uint FilesDeleted
  {
   get { return GetValue<uint>(FilesDeletedProperty); }
   set { SetValue(FilesDeletedProperty, value); }
  }


  /// <summary>
  /// The Conflicts property data.
  /// </summary>
  [ViewModelToModel("SyncModel")]
  public uint Conflicts
  {
   get { return GetValue<uint>(ConflictsProperty); }
   set { SetValue(ConflictsProperty, value); }
  }

  /// <summary>
  /// The Errors property data.
  /// </summary>
  [ViewModelToModel("SyncModel")]
  public uint Errors
  {
   get { return GetValue<uint>(ErrorsProperty); }
   set { SetValue(ErrorsProperty, value); }
  }

		public int CompleteCount
		{
			get { return GetValue<int>(CompleteCountProperty); }
			set { SetValue(CompleteCountProperty, value); }
		}

		[ViewModelToModel("SyncModel")]
		public int ConnectionID
		{
			get { return GetValue<int>(ConnectionIDProperty); }
			set { SetValue(ConnectionIDProperty, value); }
		}

		[ViewModelToModel("SyncModel")]
		public bool ClearResolutions // when this is true, use the Re-evaluate Conflicts flag to force resolution
		{
			get { return GetValue<bool>(ClearResolutionsProperty); }
			set { SetValue(ClearResolutionsProperty, value); }
		}
		#endregion
		#region methods
		/// <summary>
		/// Empties both panes, the conflict list and the folder-pair list, and zeroes the progress
		/// totals. Call this before a new preview, because ProcessNode and resolveTheConflicts only
		/// add.
		/// </summary>
		public void ResetScreen()
		{
			while (ToFiles.Count > 0)
			{
				ToFiles.RemoveAt(ToFiles.Count - 1);
			}
			ToFiles.Clear();
			while (FromFiles.Count > 0)
			{
				FromFiles.RemoveAt(FromFiles.Count - 1);
			}
			FromFiles.Clear();

			OverallCurrentProgress = 0;
			TransferredSoFar = 0;
			TotalFileSize = 0;

			// The conflict dialog view model lives as long as this view model. Without this loop,
			// pairs from the last run would be resolved again in OnStart.
			while (cdvm.ConflictModel.ConflictPairs.Count > 0)
			{
				cdvm.ConflictModel.ConflictPairs.RemoveAt(cdvm.ConflictModel.ConflictPairs.Count - 1);
			}
			cdvm.ConflictModel.ConflictPairs.Clear();
			while (SyncFolderPairs.Count > 0)
			{
				SyncFolderPairs.RemoveAt(SyncFolderPairs.Count - 1);
			}
			SyncFolderPairs.Clear();
		}
		/// <summary>
		/// Updates the Synchronized pane of the sync window business logic data collection from the UI data collection
		/// of Folder Pairs. Also takes into account any changes that might exist in data file marked as Loaded
		/// </summary>
		/// <param name="folderPairs">The data colleciont of those folders in the UI.</param>
		/// <param name="connectionID">The UltrasyncLibrary connection ID. </param>
		/// <param name="propagateDeletes">True when pane propagating deletes is checked. True by Default</param>
		/// <returns>True when Successful </returns>
		public bool UpdateFromFolderPairs(ObservableCollection<FolderPairModel> folderPairs, int connectionID, bool propagateDeletes)
		{
			var pleaseWaitService = GetService<IPleaseWaitService>();
			pleaseWaitService.Show("");
			pleaseWaitService.UpdateStatus(LanguageDictionary.Current.Translate<string>("74"));


			ConnectionID = connectionID;
			int newSyncEntryFound = 0;

			try
			{
				// Want to uncheck all existing scheduled entries.
				for (int i = 0; i < SyncFolderPairs.Count; i++)
				{
					// Each entry's Found flag starts false. Only entries matched by Guid below
					// survive the removal pass.
					SyncFolderPairs[i].Found = false;
				}

				for (int pairIndex = 0; pairIndex < folderPairs.Count; pairIndex++)
				{
					bool found = false;

					for (int entryIndex = 0; entryIndex < SyncFolderPairs.Count; entryIndex++)
					{
						// Matching is by Guid alone. A pair whose folders changed but whose Guid
						// is the same is kept in place.
						if (SyncFolderPairs[entryIndex].Guid != null && folderPairs[pairIndex].Guid != null
							&&	/* even 0's are handled here */SyncFolderPairs[entryIndex].Guid == folderPairs[pairIndex].Guid)
						{
							SyncFolderPairs[entryIndex].Found = true;
							found = true;
							// instead of deleting and re adding, just continue on;
							break;
						}
					}
					if (!found)
					{
						// already been found. The Get syncjob list complicates it more than it
						// is worth to just grab that. So check first. 
						SyncFolderPairModel newEntry = new SyncFolderPairModel(folderPairs[pairIndex].LeftFolder,
							folderPairs[pairIndex].RightFolder, folderPairs[pairIndex].Direction, folderPairs[pairIndex].Guid, true);
						if (newEntry != null)
						{
							SyncFolderPairs.Add(newEntry);
						}
						found = false;
						/* add it someplace, we'll just pop it off the end if it isn't found */
					}
					else
					{
						//Move the found item to the end of the list. which will be a way to order it to what the user wants it. 
						// only for Item in the current folder pairs with an entry found in the new folder pairs.
						if (newSyncEntryFound < SyncFolderPairs.Count) // need to check cause we are TRYING to order it correctly
						{
							SyncFolderPairs[newSyncEntryFound].LeftFolder = folderPairs[pairIndex].LeftFolder;
							SyncFolderPairs[newSyncEntryFound].RightFolder = folderPairs[pairIndex].RightFolder;
							SyncFolderPairs[newSyncEntryFound].Direction = folderPairs[pairIndex].Direction;
							SyncFolderPairs[newSyncEntryFound].Guid = folderPairs[pairIndex].Guid;
						}
						newSyncEntryFound++;
					}
				}
				// Delete folder pairs that were not found.
				for (int i = SyncFolderPairs.Count - 1; i >= 0; i--)
				{
					if (!SyncFolderPairs[i].Found)
					{
						SyncFolderPairs.RemoveAt(i);
					}
				}

				DalviFen.ultrasyncConnection connection = App.Singleton.Ultrasynclib.GetConnection(ConnectionID);
				if (connection == null)
				{// means we lost the connection
					pleaseWaitService.Hide();

					MetroMessageBoxDialogViewModel vm3 = new MetroMessageBoxDialogViewModel(new MetroMessageBoxModel
					{
						MessageBoxTitle = LanguageDictionary.Current.Translate<string>("104"),
						MessageBoxMessage1 = LanguageDictionary.Current.Translate<string>("105")
					});
					var service3 = GetService<IUIVisualizerService>();
					service3.ShowDialog(vm3);
					// A lost connection ends the update before any sync job is read or written.
					return true;
				}

				string syncName = Device1.DeviceName + Device2.DeviceName;

				// See if a sync job exists. IF so, update the folder list.
				SyncJobObject syncJob = App.Singleton.Ultrasynclib.GetSyncJob(syncName);

				bool bChanged = false;
				if (syncJob == null)
				{
					syncJob = App.Singleton.Ultrasynclib.CreateSyncJob(syncName);
					// New jobs for DeviceTypeInt 2 or 3 start with deletes skipped. The
					// propagateDeletes check below can still clear that flag in the same call.
					if ((Device2.DeviceTypeInt == 2) ||
						 (Device2.DeviceTypeInt == 3))
					{
						  syncJob.advancedAttributes |= SyncAdvanced.eSyncSkipDeletes;  // no need to send to remote until change is saved
					}
					bChanged = true;
				}
				if (syncJob != null)
				{
					SyncJobObject2 syncJob2 = null;
					// A direct cast throws if the library returns a plain SyncJobObject. The outer
					// catch then shows the error dialog.
					syncJob2 = (SyncJobObject2)syncJob;

					// advattrib is a snapshot taken before the changes below. The propagateDeletes
					// checks compare against the state as loaded, not against flags set earlier in
					// this call.
					SyncAdvanced advattrib = syncJob.advancedAttributes;
					// Don't defer save as it is possible that user will do a sync after creation
					// since there is no getsyncentry when we do getsyncjobs
					if ((advattrib & SyncAdvanced.eSyncDeferSaveAttributes) > 0)
					{
						syncJob.advancedAttributes &= ~SyncAdvanced.eSyncDeferSaveAttributes;
						bChanged = true;
					}

					// ClearResolutions is a one-shot request. It sets the re-evaluate flag once
					// and then resets itself. OnStart and DisplayNoFilesDialog clear the flag from
					// the stored job after a sync.
					if (ClearResolutions)
					{
						syncJob.advancedAttributes |= SyncAdvanced.eSyncReEvaluateConflicts;
						bChanged = true;
						ClearResolutions = false;
					}

					// Deal with the advanced attributes
					if ((propagateDeletes == true) && (((advattrib & SyncAdvanced.eSyncSkipDeletes) == SyncAdvanced.eSyncSkipDeletes)))
					{
						syncJob.advancedAttributes &= ~(SyncAdvanced.eSyncSkipDeletes);
						bChanged = true;
					}

					if ((propagateDeletes == false) && ((advattrib & SyncAdvanced.eSyncSkipDeletes) != SyncAdvanced.eSyncSkipDeletes))
					{
						syncJob.advancedAttributes |= SyncAdvanced.eSyncSkipDeletes;
						bChanged = true;
					}

					if (folderPairs.Count > 0)
					{
						// First Set all the Guids in the collection that came from the Folder Pair Screen (UI)  to Not Found.
						foreach (FolderPairModel entry in folderPairs)
						{
							entry.IsFound = false;
						}

						foreach (FolderPairModel entry in folderPairs)
						{
							if ((entry.LeftFolder != null) && (entry.LeftFolder.FolderName != null) && (entry.RightFolder != null) && (entry.RightFolder.FolderName != null))
							{
								String leftFolder = entry.LeftFolder.FolderRoot + entry.LeftFolder.FolderRemainder;
								leftFolder = PathHelper.GetProperPath(leftFolder, false, false);
								// Stored paths always end in "/". For example, "C:/Users/x"
								// becomes "C:/Users/x/", so the equality checks against stored
								// entries work.
								if (!leftFolder.EndsWith("/")) { leftFolder += '/'; }

								String rightFolder = entry.RightFolder.FolderRoot + entry.RightFolder.FolderRemainder;
								rightFolder = PathHelper.GetProperPath(rightFolder, false, false);
								if (!rightFolder.EndsWith("/")) { rightFolder += '/'; }

								int newDirection = 0;

								// On Start we created a working copy of the folder pairs,  this is the direction the user sees and works with
								// with the UI. When uesr starts to sync, the UI must be updated. And the Syncjob must be updated.
								switch (entry.Direction)
								{
									case FolderPairModel.Directions.Bidirectional: newDirection = (int)SyncDirection.eSyncBiDirectional; break;
									case FolderPairModel.Directions.Right: newDirection = (int)SyncDirection.eSyncLocalToRemote; break;
									case FolderPairModel.Directions.Left: newDirection = (int)SyncDirection.eSyncRemoteToLocal; break;
									default:
										newDirection = (int)SyncDirection.eSyncBiDirectional;
										break;
								}

								bool entryFound = false;
								if (entry.SyncEnabled == false)
								{
									// A disabled pair keeps its direction, with eSyncDisabled OR'd
									// in. A change in enabled state alone therefore counts as a
									// direction change below.
									newDirection |= (int)SyncDirection.eSyncDisabled;
								}
								// Find existing folders from the earlier sync jobs.
								for (uint i = 0; i < syncJob.fileSetLength; i++)
								{
									String syncRFolder, syncLFolder;
									string syncGUID = "";
									SyncDirection syncDirection;

									syncJob.GetFilesetEntry(i, out syncLFolder, out syncRFolder, out syncDirection);

									if (syncJob2 != null)
									{
										syncGUID = (syncJob2.getGuid(syncLFolder));
									}

									// A stored entry matches when its Guid equals the UI pair's
									// Guid. With the same folders, only the direction is updated
									// if needed. With different folders, the entry is removed and
									// added again, which gives it a new Guid.
									if (syncGUID == entry.Guid)
									{
										// Match by Guid if it exists

										entry.IsFound = true;
										if ((leftFolder == syncLFolder) && (rightFolder == syncRFolder))
										{
											if (newDirection == (int)syncDirection)
											{
												entryFound = true;
												break;
											}
											// Otherwise, update the direction
											entryFound = true;
											syncJob.SetFilesetEntryDirection(syncLFolder, (SyncDirection)newDirection);
											bChanged = true;
											break;
										}
										entryFound = true;
										syncJob.RemoveFilesetEntry(syncLFolder); // Remove the old entry, we (presumably) will add the a new one one below
										syncJob.AddFilesetEntry(leftFolder, rightFolder, (SyncDirection)newDirection);
										syncJob.SetFilesetEntryDisplayNames(leftFolder, entry.LeftFolderRoot.FolderType.ToString(), entry.RightFolderRoot.FolderType.ToString());
										bChanged = true;


										// The new Guid is copied into both SyncFolderPairs and the
										// UI entry, so the next update still matches them.
										syncGUID = syncJob2.getGuid(leftFolder);
										for (int j = 0; j < SyncFolderPairs.Count; j++)
										{
											if (SyncFolderPairs[j].Guid == entry.Guid)
											{
												SyncFolderPairs[j].Guid = syncGUID;
											}
										}

										entry.Guid = syncGUID;
										break;
									}
								}
								// Add the new sync job
								if (!entryFound)
								{
									// A UI pair with no stored match becomes a new entry. Its
									// library-assigned Guid is written back to the UI entry.
									syncJob.AddFilesetEntry(leftFolder, rightFolder, (SyncDirection)newDirection);
									syncJob.SetFilesetEntryDisplayNames(leftFolder, entry.LeftFolderRoot.FolderType.ToString(), entry.RightFolderRoot.FolderType.ToString());

									string tmpGUID = syncJob2.getGuid(leftFolder);
									bChanged = true;

									// Update the GUID For in the collection used to sync paused or inprogress
									// this is new though so this may be redundant
									for (int j = 0; j < SyncFolderPairs.Count; j++)
									{
										if (SyncFolderPairs[j].Guid == entry.Guid)
										{
											SyncFolderPairs[j].Guid = tmpGUID;
										}
									}

									// Update the GUID for in the folder Pair, after the collection
									// has been matched by the old one
									entry.Guid = tmpGUID;
								}
							}
							else
							{
								TTrace.Debug.Send(String.Format("Attempted to create sync job with a null folder"));
							}
						} /* foreach */

						// Write
						if ((bChanged == true) && (syncJob.WriteSyncJob() == false))
						{
							TTrace.Debug.Send(String.Format("WriteSyncJob Failed"));
						}
					}
					else
					{
						// we've strated a new paired job with no folder pairs. don't do a write job, just delete any existing job. 
						// From the last entry down, so a removal doesn't move the entries still to come.
						for (uint i = syncJob.fileSetLength; i-- > 0; )
						{
							String lFolder, rFolder;
							SyncDirection sd;
							try
							{
								syncJob.GetFilesetEntry(i, out lFolder, out rFolder, out sd);
								syncJob.RemoveFilesetEntry(lFolder);
							}
							catch
							{
								TTrace.Warning.Send(String.Format("Could not remove folder {0}", syncName));
							}
						}
						try
						{
							syncJob.WriteSyncJob();
						}
						catch
						{
							TTrace.Error.Send(String.Format("Could not write sync job {0}", syncName));
						}
					}

					// Send to RunSyncJob
					try
					{
						// The preview always runs with the updated job. RunWorkerAsync throws if a
						// previous preview is still running, and that is only logged.
						bwFileList.RunWorkerAsync(syncJob);
					}
					catch (Exception e)
					{
						TTrace.Error.Send(String.Format("Unexpected exception running sync job: {0}, {1}", syncName, e.Message));
					}
				}
				else
				{
					TTrace.Debug.Send(String.Format("No Sync Job"));
				}
			}
			catch (Exception e)
			{
				TTrace.Error.Send(String.Format("Exception in UpdateFromFolderPairs: {0}", e.Message));
				pleaseWaitService.Hide();

				MetroMessageBoxDialogViewModel vm = new MetroMessageBoxDialogViewModel(new MetroMessageBoxModel
				{
					MessageBoxTitle = LanguageDictionary.Current.Translate<string>("171"),
					MessageBoxMessage1 = LanguageDictionary.Current.Translate<string>("105")
				});
				IServiceLocator serviceLocator = Catel.IoC.ServiceLocator.Default;
				IUIVisualizerService visualizerService = serviceLocator.ResolveType<IUIVisualizerService>();
				visualizerService.ShowDialog(vm);
			}

			return true;
		}

		/// <summary>
		/// Runs the sync after the preview. First it stops any thumbnail pass and waits for it to
		/// end. Then it sends the conflict resolutions, performs the sync, clears the re-evaluate
		/// flag and disconnects. A missing connection shows the lost-connection dialog instead.
		/// </summary>
		public void OnStart()
		{
			isComplete = false;
			try
			{
				if (bwThumbnailList.IsBusy)
				{
					bwThumbnailList.CancelAsync();
					// This blocks until bwThumbnailList's RunWorkerCompleted sets the event. The
					// lists below are cleared only after the worker has stopped reading them.
					_resetEvent.WaitOne();
				}
				remoteThumbnailList.Clear();
				localThumbnailList.Clear();
			}
			catch (Exception)
			{
			}
			try
			{
				DalviFen.ultrasyncConnection connection = App.Singleton.Ultrasynclib.GetConnection(ConnectionID);
				if (connection != null)
				{
					stopWatch.Reset();
					stopWatch.Start();
					IServiceLocator serviceLocator = Catel.IoC.ServiceLocator.Default;
					IMessageMediator messageMediator = serviceLocator.ResolveType<IMessageMediator>();
					try
					{
						foreach (ConflictPairModel pair in cdvm.ConflictModel.ConflictPairs)
						{
							// Resolutions must reach the library before PerformSync, or the stored
							// conflicts would be handled by the job's default rule.
							connection.ResolveConflict(pair.ConflictIndex, pair.ConflictResolution, true /* resolveCurrent */, false /*Always*/);
						}

						if (connection.PerformSync() == false)
						{
							// "CheckForErrors" carries 1 for a failed sync and 0 for success. On
							// failure the method returns without sending the status or
							// disconnecting.
							messageMediator.SendMessage(1, "CheckForErrors");
							return;
						}
						else
						{
							messageMediator.SendMessage(0, "CheckForErrors");

							// Now force the syncjob to clear the sync has Finished, and clear the "use the conflict always resolution
							string syncName = Device1.DeviceName + Device2.DeviceName;

							SyncJobObject storedSyncJob = App.Singleton.Ultrasynclib.GetSyncJob(syncName);
							if (storedSyncJob != null)
							{
								// we did our job when the conflict occured. 
								storedSyncJob.advancedAttributes &= ~(SyncAdvanced.eSyncReEvaluateConflicts);
								storedSyncJob.WriteSyncJob();
							}
						}
					}
					catch
					{
						// A resolution or sync that throws has failed, as a false PerformSync has.
						messageMediator.SendMessage(1, "CheckForErrors");
						return;
					}
					connection.SendStatusToRemote("Sync Complete");

					connection.Disconnect();
					connection = null;
				}
				else
				{
					Dispatcher currentDispatcher = Application.Current.Dispatcher;
					currentDispatcher.Invoke(new Action(() =>
				  {
					  try
					  {
						  MetroMessageBoxModel model = new MetroMessageBoxModel();
						  model.MessageBoxTitle = LanguageDictionary.Current.Translate<string>("104");
						  model.MessageBoxMessage1 = LanguageDictionary.Current.Translate<string>("105");
						  MetroMessageBoxDialogViewModel vm3 = new MetroMessageBoxDialogViewModel(model);

						  var service3 = GetService<IUIVisualizerService>();
						  service3.ShowDialog(vm3);
					  }
					  catch (Exception e)
					  {
						  TTrace.Error.Send(String.Format("Exception with MetroMessageBox Dialog: {0}", e.Message));
					  }
				  }));
				}
			}
			catch (Exception e)
			{
				TTrace.Error.Send(String.Format("Exception Performing Sync: {0}", e.Message));
			}
		}

		/// <summary>
		/// Stops the timer and the preview worker, and marks every listed file as not transferring.
		/// Then it drops the connection that the preview opened.
		/// </summary>
		public void OnCancel()
		{
			  stopWatch.Stop();

			  bwFileList.CancelAsync();
			  foreach (FileModel file in FromFiles)
			  {
			    file.bDoProgress = true;
			    file.IsTransferring = false;
			  }
			  foreach (FileModel file in ToFiles)
			  {
			    file.bDoProgress = true;
			    file.IsTransferring = false;
			  }
			// No preview run, or one that found no files, leaves no connection here.
			ultrasyncConnection?.Disconnect();
		}

  /// <summary>
  /// The int payload is ignored; each message counts as one file.
  /// </summary>
  private void OnDeleted(int nothing)
  {
    FilesDeleted += 1;
  }
  private void OnRenamed(int nothing)
  {
    FilesRenamed += 1;
  }

  private void OnSent(int nothing)
  {
    FilesSent += 1;
  }

  private void OnReceived(int nothing)
  {
    FilesReceived += 1;
  }

		/// <summary>
		/// The summary uses TotalFileSize, the expected bytes from the preview and conflict
		/// choices, as BytesTransferred. It does not count bytes received.
		/// </summary>
		private void OnSyncComplete(int nothing)
		{
			transferTime = stopWatch.Elapsed;

			SyncCompleteModel scm = new SyncCompleteModel();
			scm.BytesTransferred = TotalFileSize;
			scm.TransferTime = transferTime;
			scm.FilesSent = FilesSent;
			scm.FilesReceived = FilesReceived;
			scm.FilesRenamed = FilesRenamed;
			scm.FilesDeleted = FilesDeleted;

			scm.Conflicts = Conflicts;
			scm.Errors = Errors;

			SyncCompleteDialogViewModel vm = new SyncCompleteDialogViewModel(scm);
			var service = GetService<IUIVisualizerService>();
			service.ShowDialog(vm);
			}

		/// <summary>
		/// Info: Bytes Transferred is an unsigned long which will increment progressively. In this case if
		/// we are sending from another system at some point the progress bar will restart at Zero
		/// and progress up to 100.  Will need to count lump value to respect this.
		/// </summary>
		private void OnProgress(ulong bytesTransferred)
		{
			// With a zero total no percentage is computed, which avoids dividing by zero. The
			// completion check below is then true on every call.
			if (TotalFileSize > 0)
			{
				TransferredSoFar += bytesTransferred;
				if (TransferredSoFar > TotalFileSize) // timing/event issue
				{
					TransferredSoFar = TotalFileSize;
				}
				// TransferredSoFar * 100 is computed in ulong, so totals above about 1.8e17 bytes
				// would wrap.
				ulong percentageComplete = (TransferredSoFar * 100) / TotalFileSize;
				OverallCurrentProgress = (int)percentageComplete;
			}

			if (TransferredSoFar >= TotalFileSize)
			{
				transferTime = stopWatch.Elapsed;
				if (!isComplete)
				{
					isComplete = true;
				}
			}
		}

		/// <summary>
		/// Compares a proposed folder pair with the stored job's entries. Only the first stored
		/// entry that matches any rule decides the result. 4 means the same left and right with the
		/// same direction, and 5 means the same folders with a different direction. 1 means the
		/// same left folder only. 2 means the stored left contains the proposed left as a
		/// substring, and 3 means the proposed left contains the stored one. -1 means the same
		/// right folder. -3 means the right folders contain one another. 0 means no match or an
		/// error. f1Old receives the left folder of the last entry inspected.
		/// </summary>
		private int AlreadyExists(string leftfolder, string rightfolder, SyncDirection syncDirection, out string f1Old)
		{
			string syncName = Device1.DeviceName + Device2.DeviceName;
			f1Old = leftfolder;
			try
			{
				SyncJobObject storedSyncJob = App.Singleton.Ultrasynclib.GetSyncJob(syncName);
				if (storedSyncJob != null)
				{

					leftfolder = PathHelper.GetProperPath(leftfolder, false, false);
					rightfolder = PathHelper.GetProperPath(rightfolder, false, false);
					// Find existing folders
					for (uint i = 0; i < storedSyncJob.fileSetLength; i++)
					{
						// GetGetFilesetEntry returns a char*c. 
						// Do we want a folder that is a subset of this one, to to one that contains this one
						// Otherwise you can think of fixing this using the Hashes.

						String syncRFolder, syncLFolder;
						SyncDirection sd;
						storedSyncJob.GetFilesetEntry(i, out syncLFolder, out syncRFolder, out sd);
						f1Old = syncLFolder;
						if (syncLFolder != null && syncRFolder != null)
						{
							if (syncLFolder == leftfolder && syncRFolder == rightfolder)
							{
								if (syncDirection == sd)
								{
									return 4;
								}
								return 5;
							} // folder can already be there with a different direction.
							else if (syncLFolder == leftfolder)
							{
								return 1;
							}
							else if (syncLFolder.Contains(leftfolder)) // Is Left folder a subfolder of the proposed left folder
							{
								return 2;
							}
							else if (leftfolder.Contains(syncLFolder)) // available parent sync folder
							{
								// Its been found that this is legit to have the two syncfolders in there, (for example left
								// folde if c:/user) ,then (Right: is c:/user/folder. It just creates one more sync job.
								// resulting in two sync jobs that will relatively quick for each other. However, results should be okay
								// since it the two objects are the same they will be equal, and not require a copy. In the future,
								// consistency might be preferable, so this my be changed one day.
								return 3;
							}

							if (syncRFolder == rightfolder)
							{
								return -1;
							}
							else if (syncRFolder.Contains(rightfolder))
							{
								return -3;
							}
							else if (rightfolder.Contains(syncRFolder))
							{
								return -3;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				TTrace.Error.Send(String.Format("Error Checking for existing folder pair: {0}", e.Message));
			}
			return 0; // No direct folder path was found which means we aren't putting this sync will result in a new ultrasync job
		}

		/// <summary>
		/// Runs queued dispatcher work by pushing a nested frame. The frame ends once the
		/// Background-priority callback runs, which happens after every queued item of higher
		/// priority.
		/// </summary>
		private void DoEvents()
		{
			DispatcherFrame frame = new DispatcherFrame();
			Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
			Dispatcher.PushFrame(frame);
		}

		private object ExitFrame(object f)
		{
			((DispatcherFrame)f).Continue = false;
			return null;
		}

		/// <summary>
		/// Writes a PNG thumbnail that fits in 50×50 and keeps the aspect ratio. For example,
		/// 200×100 gives 50×25 and 100×200 gives 25×50. Any failure, such as a file that is not an
		/// image, leaves no thumbnail and is ignored.
		/// </summary>
		private void CreateLocalImage(string fileName, string destination)
		{
			try
			{
				using Image img = System.Drawing.Image.FromFile(fileName);

				int imgMaxHeight = 50;
				int imgMaxWidth = 50;
				int imgHeight = img.Height;
				int imgWidth = img.Width;
				// see which is greatest, and make that the max, then scale the other.
				if (imgWidth > imgHeight)
				{
					imgMaxHeight = imgMaxWidth * imgHeight / imgWidth;
				}
				else
				{
					// Square images take this branch and stay at 50×50.
					imgMaxWidth = imgMaxHeight * imgWidth / imgHeight;
				}
				using Image thumbnail = img.GetThumbnailImage(imgMaxWidth, imgMaxHeight, new Image.GetThumbnailImageAbort(ThumbnailCallback), IntPtr.Zero);
				thumbnail.Save(destination, System.Drawing.Imaging.ImageFormat.Png);
			}
			catch (Exception)
			{

			}
		}

		#endregion

		#region Fields
		/// <summary>
		/// Expected byte total for the current run. It is built during the preview, and it is the
		/// denominator for progress and the summary.
		/// </summary>
		public ulong TotalFileSize;
		private ulong TransferredSoFar;
		private bool isComplete;
		private readonly BackgroundWorker bwFileList;
		private readonly BackgroundWorker bwThumbnailList;
		public TimeSpan transferTime;
		private readonly Stopwatch stopWatch;
		private string thumbDir;
		/// <summary>
		/// Signalled when the thumbnail worker completes. OnStart waits on it after cancelling.
		/// </summary>
		private System.Threading.AutoResetEvent _resetEvent;
		private DalviFen.ultrasyncConnection ultrasyncConnection;
		/// <summary>
		/// This view model is created once in the constructor and reused for every run. Its
		/// conflict list is emptied only by ResetScreen.
		/// </summary>
		private readonly ConflictDialogViewModel cdvm;
		private bool bConflicts;
		private bool bNoFiles;
		private bool bError;
		private List<ThumbnailListEntry> remoteThumbnailList;
		private List<ThumbnailListEntry> localThumbnailList;

		/// <summary>
		/// Register the SyncModel property so it is known in the class.
		/// </summary>
		public static readonly PropertyData SyncModelProperty = RegisterProperty("SyncModel", typeof(SyncModel));
		/// <summary>
		/// Register the SyncFolderPairs property so it is known in the class.
		/// </summary>
		public static readonly PropertyData SyncFolderPairsProperty = RegisterProperty("SyncFolderPairs", typeof(ObservableCollection<SyncFolderPairModel>));
		/// <summary>
		/// Register the FromFiles property so it is known in the class.
		/// </summary>
  public static readonly PropertyData FromFilesProperty = RegisterProperty("FromFiles", typeof(ObservableCollection<FileModel>));
		/// <summary>
		/// Register the ToFiles property so it is known in the class.
		/// </summary>
  public static readonly PropertyData ToFilesProperty = RegisterProperty("ToFiles", typeof(ObservableCollection<FileModel>));

		/// <summary>
		/// Register the Device1 property so it is known in the class.
		/// </summary>
		public static readonly PropertyData Device1Property = RegisterProperty("Device1", typeof(MyDeviceModel));

		public static readonly PropertyData Device2Property = RegisterProperty("Device2", typeof(MyDeviceModel));

		/// <summary>
		/// Register the OverallCurrentProgress property so it is known in the class.
		/// </summary>
		public static readonly PropertyData OverallCurrentProgressProperty = RegisterProperty("OverallCurrentProgress", typeof(Int32));

		/// <summary>
		/// Register the FilesSent property so it is known in the class.
		/// </summary>
		public static readonly PropertyData FilesSentProperty = RegisterProperty("FilesSent", typeof(uint));

		/// <summary>
		/// Register the FilesReceived property so it is known in the class.
		/// </summary>   
 public static readonly PropertyData FilesReceivedProperty = RegisterProperty("FilesReceived", typeof(uint));

		/// <summary>
		/// Register the FilesRenamed property so it is known in the class.
		/// </summary>
 public static readonly PropertyData FilesRenamedProperty = RegisterProperty("FilesRenamed", typeof(uint));

		/// <summary>
		/// Register the FilesDeleted property so it is known in the class.
		/// </summary>
  public static readonly PropertyData FilesDeletedProperty = RegisterProperty("FilesDeleted", typeof(uint));

		/// <summary>
		/// Register the Conflicts property so it is known in the class.
		/// </summary>
		public static readonly PropertyData ConflictsProperty = RegisterProperty("Conflicts", typeof(uint));

		/// <summary>
		/// Register the Errors property so it is known in the class.
		/// </summary>
 public static readonly PropertyData ErrorsProperty = RegisterProperty("Errors", typeof(uint));

		/// <summary>
		/// Register the CompleteCount property so it is known in the class.
		/// </summary>
		public static readonly PropertyData CompleteCountProperty = RegisterProperty<int>("CompleteCount", typeof(int), 0);

		/// <summary>
		/// Register the ConnectionID property so it is known in the class.
		/// </summary>
		public static readonly PropertyData ConnectionIDProperty = RegisterProperty("ConnectionID", typeof(int));

		public static readonly PropertyData ClearResolutionsProperty = RegisterProperty("ClearResolutions", typeof(bool));
		#endregion

	}
}
