/*
 * Loads, edits and saves the folder pairs of one sync job between two devices, for a Catel view
 * model. The job's name is Device1's DeviceName followed by Device2's. Init reads that job into
 * FolderPairs, sets PropagateDeletes from the job's skip-deletes bit and enables the type buttons
 * through the message mediator. It then refreshes every pair's folders on a thread-pool thread.
 * The add commands build default pairs that live only in the list. Removal arrives as a
 * "RemovePair" message, and OnRemovePair edits and writes the job before dropping the pair.
 * OnPropagateDeletes writes the delete setting back to the same job.
 */
using Catel.Data;
using Catel.MVVM;
using Catel.MVVM.Services;
using Catel.Messaging;
using Catel.IoC;
using RalleVan.Common;
using RalleVan.Models;
using RalleVan.Localization;
using DalviFen;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Threading;

namespace RalleVan.ViewModels
{
    /// <summary>
    /// Device1 only contributes to the job name here. Device2 supplies the remote folder roots, its
    /// TopFolders and the ConnectionID given to right-side folders. Left-side folders always get
    /// connection 0.
    /// </summary>
    public class FolderPairsViewModel : ViewModelBase
    {
        public FolderPairsViewModel()
            : base()
        {
            // Commands
            UpdateLeftFolder = new Command<FolderModel>(OnUpdateLeftFolderExecute);
            UpdateRightFolder = new Command<FolderModel>(OnUpdateRightFolderExecute);
            AddFolderPair = new Command<FolderPairModel>(OnAddFolderPairExecute);
            AddPicturesPair = new Command(OnAddPicturesPairExecute);
            AddVideoPair = new Command(OnAddVideoPairExecute);
            AddMusicPair = new Command(OnAddMusicPairExecute);
            AddDocumentsPair = new Command(OnAddDocumentsPairExecute);
            AddOtherPair = new Command(OnAddOtherPairExecute);
            // View to Model
            Device1 = new MyDeviceModel();
            Device2 = new MyDeviceModel();
            // These starting instances keep Device1, Device2 and FolderPairs non-null, so Init,
            // the commands and the message handler can read them right after construction.
            FolderPairs = new ObservableCollection<FolderPairModel>();
            // Listen for remove messages
            IMessageMediator messenger = this.ServiceLocator.ResolveType<IMessageMediator>();
            // Prevent duplicate entries
            messenger.Unregister<FolderPairModel>(this, OnRemovePair, "RemovePair");
            // Any message tagged "RemovePair" that carries a FolderPairModel reaches OnRemovePair.
            // That handler may show a dialog and write the sync job before it removes the pair
            // from FolderPairs.
            messenger.Register<FolderPairModel>(this, OnRemovePair, "RemovePair");
        }

        /// <summary>
        /// Marked as the model, so the properties below that carry
        /// ViewModelToModel("FolderPairsModel") map onto it. Its setter is private and it is not
        /// assigned in this class.
        /// </summary>
        [Model]
        public FolderPairsModel FolderPairsModel
        {
            get { return GetValue<FolderPairsModel>(FolderPairsModelProperty);}
            private set { SetValue(FolderPairsModelProperty, value); }
        }

        public static readonly PropertyData FolderPairsModelProperty =
            RegisterProperty("FolderPairsModel", typeof(FolderPairsModel));

        /// <summary>
        /// The list shown for the job. Init and CreateDefaultFolderPair append to it, OnRemovePair
        /// and ClearPairs remove from it, and AddFolderPair appends a caller-supplied pair.
        /// </summary>
        [ViewModelToModel("FolderPairsModel")]
        public ObservableCollection<FolderPairModel> FolderPairs
        {
            get { return GetValue<ObservableCollection<FolderPairModel>>(FolderPairsProperty); }
            set { SetValue(FolderPairsProperty, value); }
        }

        public static readonly PropertyData FolderPairsProperty = RegisterProperty("FolderPairs", typeof(ObservableCollection<FolderPairModel>));

        [ViewModelToModel("FolderPairsModel")]
        public MyDeviceModel Device1
        {
            get { return GetValue<MyDeviceModel>(Device1Property); }
            set { SetValue(Device1Property, value); }
        }

        public static readonly PropertyData Device1Property = RegisterProperty("Device1", typeof(MyDeviceModel));

        [ViewModelToModel("FolderPairsModel")]
        public MyDeviceModel Device2
        {
            get { return GetValue<MyDeviceModel>(Device2Property); }
            set { SetValue(Device2Property, value); }
        }

        public static readonly PropertyData Device2Property = RegisterProperty("Device2", typeof(MyDeviceModel));

        /// <summary>
        /// True means the job's eSyncSkipDeletes bit is clear. Init derives it from the job or from
        /// Device2's type, and OnPropagateDeletes writes it back.
        /// </summary>
        [ViewModelToModel("FolderPairsModel")]
        public bool PropagateDeletes
        {
            get { return GetValue<bool>(PropagateDeletesProperty); }
            set { SetValue(PropagateDeletesProperty, value); }
        }

        public static readonly PropertyData PropagateDeletesProperty = RegisterProperty("PropagateDeletes", typeof(bool));

        public Command<FolderModel> UpdateLeftFolder { get; private set; }

        private void OnUpdateLeftFolderExecute(FolderModel leftFolder)
        {
        }


        public Command<FolderModel> UpdateRightFolder { get; private set; }

        private void OnUpdateRightFolderExecute(FolderModel rightFolder)
        {
        }


        public Command<FolderPairModel> AddFolderPair { get; private set; }

        private void OnAddFolderPairExecute(FolderPairModel folderPair)
        {
            // Won't be added to sync job until folder pair is saved
            FolderPairs.Add(folderPair);
        }

        /// <summary>
        /// Each of the five add commands passes its own folder type to CreateDefaultFolderPair. The
        /// new pair goes only into the list and not into the sync job.
        /// </summary>
        public Command AddPicturesPair { get; private set; }

        private void OnAddPicturesPairExecute()
        {
            CreateDefaultFolderPair(FolderModel.FolderTypes.Pictures);
        }

        public Command AddVideoPair { get; private set; }

        private void OnAddVideoPairExecute()
        {
            CreateDefaultFolderPair(FolderModel.FolderTypes.Video);
        }

        public Command AddMusicPair { get; private set; }

        private void OnAddMusicPairExecute()
        {
            CreateDefaultFolderPair(FolderModel.FolderTypes.Music);
        }

        public Command AddDocumentsPair { get; private set; }

        private void OnAddDocumentsPairExecute()
        {
            CreateDefaultFolderPair(FolderModel.FolderTypes.Documents);
        }

        public Command AddOtherPair { get; private set; }

        private void OnAddOtherPairExecute()
        {
            CreateDefaultFolderPair(FolderModel.FolderTypes.Other);
        }

        /// <summary>
        /// Runs a nested dispatcher loop on the current thread until a Background-priority callback
        /// ends it. Background ranks below input and rendering, so pending higher-priority work,
        /// such as drawing a pair just added to FolderPairs, runs before the loop exits.
        /// </summary>
        private void DoEvents()
        {
            // This need to make UI work in init
            var frame = new DispatcherFrame();
            // The exit callback is queued before PushFrame starts the loop. Without it, the
            // frame's Continue would never become false and PushFrame would not return.
            Dispatcher.CurrentDispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }
        /// <summary>
        /// Setting Continue to false makes the PushFrame call in DoEvents return once this callback
        /// has run. The null return is discarded.
        /// </summary>
        private object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;

            return null;
        }

        /// <summary>
        /// Removes from the last index down, so each RemoveAt index is still valid and one removal
        /// notification is raised per item. With 3 pairs the calls are RemoveAt(2), RemoveAt(1),
        /// then RemoveAt(0).
        /// </summary>
        public void ClearPairs()
        {
            if(FolderPairs.Count > 0)
            {
                for (int i = FolderPairs.Count; i > 0; --i)
                {
                    FolderPairs.RemoveAt(i-1);
                }
                FolderPairs.Clear();
            }
        }

        /// <summary>
        /// Turns a folder-type name into a root path. The local side gets a Windows special folder,
        /// which GetFolderPath creates if it is missing, and the remote side gets the root of
        /// Device2's folder of that type. The parse is case-sensitive. If "Music" is passed with
        /// isLocal true, the result is the My Music path. A name that fails to parse is logged, and
        /// the starting value is returned: the My Pictures path locally, or Device2.OtherFolder's
        /// root remotely.
        /// </summary>
        private string GetRootFolder(string ft, bool isLocal)
        {
            string root = isLocal ? System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) : Device2.OtherFolder.FolderRoot;

            try
            {
                FolderModel.FolderTypes folderType = (FolderModel.FolderTypes)Enum.Parse(typeof(FolderModel.FolderTypes), ft);

                // Enum.Parse also accepts numeric strings. For example, "42" parses to an
                // undefined value, skips the switch and keeps the starting root.
                if (Enum.IsDefined(typeof(FolderModel.FolderTypes), folderType))
                {
                    switch (folderType)
                    {
                        case FolderModel.FolderTypes.Pictures:
                            {
                                root = isLocal ? System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create) : Device2.PicturesFolder.FolderRoot;
                                break;
                            }
                        case FolderModel.FolderTypes.Music:
                            {
                                root = isLocal ? System.Environment.GetFolderPath(Environment.SpecialFolder.MyMusic, Environment.SpecialFolderOption.Create) : Device2.MusicFolder.FolderRoot;
                                break;
                            }
                        case FolderModel.FolderTypes.Video:
                            {
                                root = isLocal ? System.Environment.GetFolderPath(Environment.SpecialFolder.MyVideos, Environment.SpecialFolderOption.Create) : Device2.VideoFolder.FolderRoot;
                                break;
                            }
                        case FolderModel.FolderTypes.Documents:
                            {
                                root = isLocal ? System.Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create) : Device2.DocumentsFolder.FolderRoot;
                                break;
                            }
                        // Covers Regular, Other and any other defined member. An empty local root
                        // makes Init's StartsWith check pass for every path, so the blank root is
                        // kept.
                        default:
                            {
                                root = isLocal ? "" : Device2.OtherFolder.FolderRoot;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                TraceTool.TTrace.Error.Send(String.Format("Unexpected exception in GetRootFolder: {0}, {1}", ft, ex.Message));
            }
            return root;
        }

        /// <summary>
        /// Device1 and Device2 must already be filled, because the job is found by their
        /// concatenated names. For example, "PC" and "Tab" look up "PCTab". Each stored entry
        /// becomes a FolderPairModel in FolderPairs, and then the folders are refreshed off the
        /// calling thread.
        /// </summary>
        public void Init()
        {
            string syncName = Device1.DeviceName + Device2.DeviceName;

            try
            {
                SyncJobObject2 sjo = null;
                // A null result sends control to the new-sync branch below, where no pairs are
                // loaded.
                SyncJobObject tempJob = App.Singleton.Ultrasynclib.GetSyncJob(syncName);

                if (tempJob != null)
                {
                    // An explicit cast throws InvalidCastException if the job is not a
                    // SyncJobObject2. The catch below then logs it, and no pairs are loaded.
                    sjo = (SyncJobObject2)tempJob;
                }

                // This is declared outside the loop, so an entry with an unrecognised direction
                // keeps the previous entry's direction. The first entry falls back to
                // Bidirectional.
                FolderPairModel.Directions currentDirection = FolderPairModel.Directions.Bidirectional;
                // Deal with ui restraint
                IMessageMediator messenger = GetService<IMessageMediator>();
                // Pictures and Video are always enabled. Music, Documents and Other are disabled
                // only when Device2 reports iOS.
                messenger.SendMessage(true, "PicturesButton");
                messenger.SendMessage(true, "VideoButton");
                if (Device2.DeviceOSInt == (int)MyDeviceModel.OSTypes.iOS)
                {
                    messenger.SendMessage(false, "MusicButton");
                    messenger.SendMessage(false, "DocumentsButton");
                    messenger.SendMessage(false, "OtherButton");
                }
                else
                {
                    messenger.SendMessage(true, "MusicButton");
                    messenger.SendMessage(true, "DocumentsButton");
                    messenger.SendMessage(true, "OtherButton");
                }

                if (tempJob != null)
                {
                    // Testing the masked bit ignores every other advanced attribute. The bit being
                    // set means deletes are skipped, so PropagateDeletes is false.
                    if ((tempJob.advancedAttributes & SyncAdvanced.eSyncSkipDeletes) == DalviFen.SyncAdvanced.eSyncSkipDeletes)
                    {
                        PropagateDeletes = false;
                    }
                    else
                    {
                        PropagateDeletes = true;
                    }

                    // This icon only seeds the FolderModel constructors. Each side's ImageUri is
                    // later replaced by the type check, and uri keeps the last remote icon into
                    // the next entry.
                    Uri uri = new Uri("pack://application:,,,/Assets/Other.png");
                    uint syncArrayCount = tempJob.fileSetLength;

                    if (syncArrayCount > 0)
                    {
                        // Sent only when the job holds at least one entry, so an empty job leaves
                        // the folder-exists state untouched.
                        messenger.SendMessage(true, "FolderExist");
                    }

                    for (uint i = 0; i < syncArrayCount; ++i)
                    {
                        string leftName, rightName, leftTranslatedName, rightTranslatedName;

                        string guid = "";
                        bool isEnabled = true;
                        SyncDirection direction;
                        // Returns the stored left path, right path and direction. The direction
                        // may include the eSyncDisabled flag.
                        tempJob.GetFilesetEntry(i, out leftName, out rightName, out direction);

                        if(sjo != null)
                        {
                            // The GUID is looked up by the left path. It stays "" when the job was
                            // not a SyncJobObject2.
                            guid = sjo.getGuid(leftName);
                        }
                        // The display names are expected to be FolderTypes member names, which
                        // GetRootFolder then parses.
                        tempJob.GetFilesetEntryDisplayNames(leftName, out leftTranslatedName, out rightTranslatedName);

                        int dir = (int)direction;
                        // A disabled entry stores its direction combined with eSyncDisabled. For
                        // example, eSyncLocalToRemote with that flag fails nothing in the mask
                        // test, so isEnabled becomes false. Subtracting the flag then leaves
                        // eSyncLocalToRemote, which the switch below maps to Right.
                        if ((dir & (int)SyncDirection.eSyncDisabled) == (int)SyncDirection.eSyncDisabled)
                        {
                            isEnabled = false;
                            dir = dir - (int)SyncDirection.eSyncDisabled;
                        }

                        leftTranslatedName = GetRootFolder(leftTranslatedName, true);
                        rightTranslatedName = GetRootFolder(rightTranslatedName, false);

                        string leftPath = PathHelper.GetProperPath(leftName, true, true);

                        // If the stored path does not lie under the derived root, the root is
                        // blanked. The folder is then built with an empty root rather than a
                        // mismatched one.
                        if (!leftPath.StartsWith(leftTranslatedName))
                            leftTranslatedName = "";

                        string rightPath = PathHelper.GetProperPath(rightName, false, true);

                        if (!rightPath.StartsWith(rightTranslatedName))
                            rightTranslatedName = "";

                        // Local-to-remote means the arrow points right, and remote-to-local points
                        // left.
                        switch (dir)
                        {
                            case (int)SyncDirection.eSyncBiDirectional:
                                {
                                    currentDirection = FolderPairModel.Directions.Bidirectional;
                                    break;
                                }
                            case (int)SyncDirection.eSyncLocalToRemote:
                                {
                                    currentDirection = FolderPairModel.Directions.Right;
                                    break;
                                }
                            case (int)SyncDirection.eSyncRemoteToLocal:
                                {
                                    currentDirection = FolderPairModel.Directions.Left;
                                    break;
                                }
                            default:
                                break;
                        }

                        // The remainder is computed from the stored full path against the chosen
                        // root. OnRemovePair later joins root and remainder to match this entry in
                        // the job again.
                        FolderModel fm = new FolderModel(PathHelper.GetProperPath(leftTranslatedName, true, true), PathHelper.getTranslatedFolderType(PathHelper.GetFolderName(leftName)), uri, 0);
                        fm.FolderRemainder = PathHelper.GetRemainder(leftTranslatedName, leftName,true);

                        FolderModel fmR = new FolderModel(PathHelper.GetProperPath(rightTranslatedName, false, true), PathHelper.getTranslatedFolderType(PathHelper.GetFolderName(rightName)), uri, Device2.ConnectionID);
                        fmR.FolderRemainder = PathHelper.GetRemainder(rightTranslatedName, rightName,false);

                        FolderPairModel fpm = new FolderPairModel();
                        fpm.Guid = guid;
                        fpm.Direction = currentDirection;
                        fpm.SyncEnabled = isEnabled;

                        // Left Side
                        fm.IsLocal = true;
                        fm.FolderRoot = PathHelper.GetProperPath(leftTranslatedName, true, true);
                        // Local type and icon come from substring matches against the Windows
                        // special folders, and this replaces the icon passed to the constructor.
                        fm.FolderType = DetermineType(fm.FolderRoot, out uri);
                        fm.ImageUri = uri;

                        String folderName = PathHelper.getTranslatedFolderType(PathHelper.GetFolderName(leftTranslatedName));

                        // The root shown for the pair is labelled by wrapping the translated
                        // folder name in brackets.
                        fpm.LeftFolderRoot = new FolderModel(PathHelper.GetProperPath(leftTranslatedName, true, true), "[" + folderName + "]", uri, 0);
                        fpm.LeftFolderRoot.bIsRoot = true;

                        // Right Side
                        fmR.IsLocal = false;
                        fmR.FolderRoot = PathHelper.GetProperPath(rightTranslatedName, false, true);
                        // Remote type and icon are matched against the App.Singleton remote roots
                        // rather than Device2's folders.
                        fmR.FolderType = RemoteDetermineType(fmR.FolderRoot, out uri);
                        fmR.ImageUri = uri;

                        folderName = PathHelper.getTranslatedFolderType(PathHelper.GetFolderName(rightTranslatedName));
                        fpm.RightFolderRoot = new FolderModel(PathHelper.GetProperPath(rightTranslatedName, false, true), "[" + folderName + "]", uri, Device2.ConnectionID);
                        fpm.RightFolderRoot.bIsRoot = true;

                        // Folder Pair
                        fpm.RightFolder = fmR;
                        fpm.LeftFolder = fm;

                        FolderPairs.Add(fpm);
                        // Pumping after each add lets the list redraw entry by entry while the job
                        // is read on the calling thread.
                        DoEvents();
                    }
                }
                else // NEW Sync
                {
                    // With no saved job, device type values 2 and 3 start with deletes not
                    // propagated, and every other value starts with them propagated.
                    if (Device2.DeviceTypeInt == 2 || Device2.DeviceTypeInt == 3)
                    {
                        PropagateDeletes = false;
                    }
                    else
                    {
                        PropagateDeletes = true;
                    }
                }
            }
            catch(Exception ex)
            {
                // An exception ends the read early, and the pairs already added stay in the list.
                // Control still reaches the refresh below.
                TraceTool.TTrace.Error.Send(String.Format("Unexpected exception reading sync job in FolderPairsViewModel Init: {0}, {1}", syncName, ex.Message));
            }

            // Update Model. The pool thread walks a copy taken here, so pairs added or removed
            // on the UI thread meanwhile don't change the list it walks.
            FolderPairModel[] pairs = FolderPairs.ToArray();
            // Init returns without waiting, so the folders may still be updating after it comes
            // back.
            ThreadPool.QueueUserWorkItem(o => UpdateFolderPairs(pairs));
        }

        /// <summary>
        /// Calls UpdateFolder on each non-null side, left before right. Pairs removed from
        /// FolderPairs after the snapshot was taken are still updated.
        /// </summary>
        private void UpdateFolderPairs(FolderPairModel[] pairs)
        {
            DoEvents();
            foreach (FolderPairModel item in pairs)
            {
                if(item.LeftFolder != null)
                    item.LeftFolder.UpdateFolder();

                if(item.RightFolder != null)
                    item.RightFolder.UpdateFolder();
            }
        }

        /// <summary>
        /// Builds an unsaved pair for one folder type. The left side is a Windows special folder,
        /// and the Other type gets an empty root. The right side comes from Device2. The pair is
        /// appended and both sides are refreshed on the calling thread. Because the method is
        /// public, callers may pass any type: Regular and every unlisted value are treated as
        /// Other.
        /// </summary>
        public void CreateDefaultFolderPair(FolderModel.FolderTypes ft)
        {
            FolderPairModel folderPairModel = new FolderPairModel();

            String rootPath = "";
            // The label ends up as the translated text in brackets, and the closing bracket is
            // added after the switch.
            String dispName = "[";
            Uri uri;
            switch (ft)
            {
                case FolderModel.FolderTypes.Pictures:
                    rootPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
                    uri = new Uri("pack://application:,,,/Assets/Pictures.png");
                    dispName += LanguageDictionary.Current.Translate<string>("10", "Text");
                    break;
                case FolderModel.FolderTypes.Video:
                    rootPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos);
                    uri = new Uri("pack://application:,,,/Assets/Videos.png");
                    dispName += LanguageDictionary.Current.Translate<string>("12", "Text");
                    break;
                case FolderModel.FolderTypes.Music:
                    rootPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic);
                    uri = new Uri("pack://application:,,,/Assets/Music.png");
                    dispName += LanguageDictionary.Current.Translate<string>("11", "Text");
                    break;
                case FolderModel.FolderTypes.Documents:
                    rootPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    uri = new Uri("pack://application:,,,/Assets/Documents.png");
                    dispName += LanguageDictionary.Current.Translate<string>("13", "Text");
                    break;
                default:
                    rootPath = "";
                    uri = new Uri("pack://application:,,,/Assets/Other.png");
                    dispName += LanguageDictionary.Current.Translate<string>("14", "Text");
                    // Rewriting ft makes the TopFolders scan and the right-side switch below use
                    // Other as well.
                    ft = FolderModel.FolderTypes.Other;
                    break;
            }

            dispName = dispName + "]";

            FolderModel leftFolder = new FolderModel(rootPath, dispName, uri, 0);
            leftFolder.IsLocal = true;
            leftFolder.bIsRoot = true;
            // LeftFolderRoot is a clone. Setting its FolderType changes only that copy, and
            // leftFolder keeps the type its constructor gave it. If Clone does not yield a
            // FolderModel, the pair keeps no left root and the failure is logged.
            folderPairModel.LeftFolderRoot = leftFolder.Clone() as FolderModel;
            if (folderPairModel.LeftFolderRoot != null)
            {
                folderPairModel.LeftFolderRoot.FolderType = ft;
            }
            else
            {
                TraceTool.TTrace.Error.Send(String.Format("Error getting folder root"));
            }

            // The first top folder of the matching type is changed in place and becomes
            // RightFolder itself. Only RightFolderRoot gets a copy.
            foreach (FolderModel fm in Device2.TopFolders)
            {
                if (fm.FolderType == ft)
                {
                    fm.IsLocal = false;
                    fm.ImageUri = uri;
                    fm.bIsRoot = true;
                    folderPairModel.RightFolder = fm;
                    folderPairModel.RightFolderRoot = fm.Clone() as FolderModel;
                    break;
                }
            }

            // By now ft is one of the five listed types, so this switch always clones one of
            // Device2's folders. A non-null clone replaces any TopFolders match found above.
            FolderModel rightFolder = null;

            switch (ft)
            {
                case FolderModel.FolderTypes.Pictures:
                    rightFolder = Device2.PicturesFolder.Clone() as FolderModel;
                    break;
                case FolderModel.FolderTypes.Video:
                    rightFolder = Device2.VideoFolder.Clone() as FolderModel;
                    break;
                case FolderModel.FolderTypes.Music:
                    rightFolder = Device2.MusicFolder.Clone() as FolderModel;
                    break;
                case FolderModel.FolderTypes.Documents:
                    rightFolder = Device2.DocumentsFolder.Clone() as FolderModel;
                    break;
                case FolderModel.FolderTypes.Other:
                    rightFolder = Device2.OtherFolder.Clone() as FolderModel;
                    break;
            }

            if (rightFolder != null)
            {
                rightFolder.IsLocal = false;
                rightFolder.ImageUri = uri;
                rightFolder.bIsRoot = true;
                folderPairModel.RightFolder = rightFolder;
                folderPairModel.RightFolderRoot = rightFolder.Clone() as FolderModel;
            }

            folderPairModel.Direction = FolderPairModel.Directions.Bidirectional;
            // The pair holds the original leftFolder, while LeftFolderRoot holds the clone made
            // earlier.
            folderPairModel.LeftFolder = leftFolder;
            // Don't add to sync job until folder pair is saved
            FolderPairs.Add(folderPairModel);

            if (folderPairModel.LeftFolder != null)
            {
                // Unlike Init, the refresh runs here on the calling thread before the method
                // returns.
                folderPairModel.LeftFolder.UpdateFolder();
            }

            if (folderPairModel.RightFolder != null)
            {
                folderPairModel.RightFolder.UpdateFolder();
            }

            IServiceLocator serviceLocator = Catel.IoC.ServiceLocator.Default;
            IMessageMediator messenger = serviceLocator.ResolveType<IMessageMediator>();
            // Tells listeners that the list now has at least one pair.
            messenger.SendMessage(true, "FolderExist");
        }

        /// <summary>
        /// Checks the path against the local special folders in a fixed order, Pictures, Videos,
        /// Music, then Personal, and the first substring hit wins. For example, with Personal at
        /// C:\Users\a\Documents, the path C:\Users\a\Documents\Notes yields Documents. A
        /// special-folder path returned as "" is contained in every string. A null path throws and
        /// is caught, which yields Regular with the Other icon. That is the only case that returns
        /// Regular.
        /// </summary>
        public FolderModel.FolderTypes DetermineType(String path, out Uri uri)
        {
            FolderModel.FolderTypes ft = FolderModel.FolderTypes.Regular;

            try
            {
                if (path.Contains(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures)))
                {
                    ft = FolderModel.FolderTypes.Pictures;
                    uri = new Uri("pack://application:,,,/Assets/Pictures.png");
                }
                else if (path.Contains(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos)))
                {
                    ft = FolderModel.FolderTypes.Video;
                    uri = new Uri("pack://application:,,,/Assets/Videos.png");
                }
                else if (path.Contains(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic)))
                {
                    ft = FolderModel.FolderTypes.Music;
                    uri = new Uri("pack://application:,,,/Assets/Music.png");
                }
                else if (path.Contains(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal)))
                {
                    ft = FolderModel.FolderTypes.Documents;
                    uri = new Uri("pack://application:,,,/Assets/Documents.png");
                }
                else
                {
                    ft = FolderModel.FolderTypes.Other;
                    uri = new Uri("pack://application:,,,/Assets/Other.png");
                }
            }
            catch
            {
                uri = new Uri("pack://application:,,,/Assets/Other.png");
            }
            return ft;
        }

        /// <summary>
        /// Works like DetermineType, but matches against the remote roots held by App.Singleton. A
        /// null path or null root throws inside the try, which yields Regular with the Other icon.
        /// </summary>
        public FolderModel.FolderTypes RemoteDetermineType(String path, out Uri uri)
        {
            FolderModel.FolderTypes ft = FolderModel.FolderTypes.Regular;
            try
            {
                if (path.Contains(App.Singleton.RemotePicturesRoot))
                {
                    ft = FolderModel.FolderTypes.Pictures;
                    uri = new Uri("pack://application:,,,/Assets/Pictures.png");
                }
                else if (path.Contains(App.Singleton.RemoteVideoRoot))
                {
                    ft = FolderModel.FolderTypes.Video;
                    uri = new Uri("pack://application:,,,/Assets/Videos.png");
                }
                else if (path.Contains(App.Singleton.RemoteMusicRoot))
                {
                    ft = FolderModel.FolderTypes.Music;
                    uri = new Uri("pack://application:,,,/Assets/Music.png");
                }
                else if (path.Contains(App.Singleton.RemoteDocumentsRoot))
                {
                    ft = FolderModel.FolderTypes.Documents;
                    uri = new Uri("pack://application:,,,/Assets/Documents.png");
                }
                else
                {
                    ft = FolderModel.FolderTypes.Other;
                    uri = new Uri("pack://application:,,,/Assets/Other.png");
                }
            }
            catch
            {
                uri = new Uri("pack://application:,,,/Assets/Other.png");
            }
            return ft;
        }

        /// <summary>
        /// When the job exists, this asks for confirmation. "Yes" removes the matching job entries,
        /// writes the job and then drops the pair from the list. "No" returns and changes nothing.
        /// With no job, or after an error, the pair is dropped from the list without a dialog.
        /// </summary>
        private void OnRemovePair(FolderPairModel fpm)
        {
            string syncName = Device1.DeviceName + Device2.DeviceName;

            try
            {
                SyncJobObject sjo = App.Singleton.Ultrasynclib.GetSyncJob(syncName);
                // Only the left name is normalised. Both names must then equal a stored entry's
                // left and right paths exactly for that entry to be removed.
                string leftname = fpm.LeftFolder.FolderRoot + fpm.LeftFolder.FolderRemainder;
                leftname = PathHelper.GetProperPath(leftname, false, false);

                string rightname = fpm.RightFolder.FolderRoot + fpm.RightFolder.FolderRemainder;

                if (sjo != null)
                {
                    MetroYesNoModel answerModel = new MetroYesNoModel();
                    answerModel.MessageBoxTitle = LanguageDictionary.Current.Translate<string>("179", "Text");
                    // The dialog carries the extra message text only when the job holds more than
                    // one entry.
                    if(sjo.fileSetLength > 1)
                    {
                        answerModel.MessageBoxMessage = LanguageDictionary.Current.Translate<string>("187", "Text");
                    }
                    else
                    {
                        answerModel.MessageBoxMessage = "";
                    }
                    MetroYesNoDialogViewModel vm = new MetroYesNoDialogViewModel(answerModel);
                    IServiceLocator serviceLocator = Catel.IoC.ServiceLocator.Default;
                    IUIVisualizerService visualizerService = serviceLocator.ResolveType<IUIVisualizerService>();

                    visualizerService.ShowDialog(vm);
                    // The dialog is modal, so Answer holds the user's choice by the time it is
                    // read here.
                    if (answerModel.Answer)
                    {
                        for (uint i = 0; i < sjo.fileSetLength; ++i)
                        {
                            string leftName, rightName;
                            SyncDirection direction;
                            sjo.GetFilesetEntry(i, out leftName, out rightName, out direction);
                            if (leftName == leftname && rightName == rightname)
                            {
                                // Entries are removed by their left path.
                                sjo.RemoveFilesetEntry(leftName);
                            }
                        }
                        try
                        {
                            // A write failure gets its own log line and does not stop the pair
                            // from leaving the list.
                            sjo.WriteSyncJob();
                        }
                        catch
                        {
                            TraceTool.TTrace.Error.Send(String.Format("Could not write sync job {0}", syncName));
                        }
                    }
                    else
                    {
                        // Returning here skips the list removal below, so a declined removal
                        // leaves the pair visible.
                        return;
                    }
                }
            }
            catch
            {
                TraceTool.TTrace.Error.Send(String.Format("Error removing folder pair from {0}", syncName));
            }

            // Not in the try statement in case error, need to remove anyway

            FolderPairs.Remove(fpm);
            // When the last pair is gone, listeners are told that no folder remains.
            if (FolderPairs.Count() == 0)
            {
                IServiceLocator serviceLocator = Catel.IoC.ServiceLocator.Default;
                IMessageMediator messenger = serviceLocator.ResolveType<IMessageMediator>();
                messenger.SendMessage(false, "FolderExist");
            }
        }

        /// <summary>
        /// Keeps the box's state in PropagateDeletes, sets or clears the skip flag from it, then
        /// saves the job. With no job, nothing is written. Errors are only logged.
        /// </summary>
        public void OnPropagateDeletes(bool propagateDeletes)
        {
            PropagateDeletes = propagateDeletes;
            string syncName = Device1.DeviceName + Device2.DeviceName;

            try
            {
                SyncJobObject sjo = App.Singleton.Ultrasynclib.GetSyncJob(syncName);

                if (sjo != null)
                {
                    if (PropagateDeletes)
                    {
                        // ANDing with the complement clears only the skip bit and keeps every
                        // other advanced attribute set. ORing, as in the else branch, sets only
                        // that bit.
                        sjo.advancedAttributes &= (~(SyncAdvanced.eSyncSkipDeletes));
                    }
                    else
                    {
                        sjo.advancedAttributes |= SyncAdvanced.eSyncSkipDeletes;
                    }

                    sjo.WriteSyncJob();
                }
            }
            catch(Exception ex)
            {
                TraceTool.TTrace.Error.Send(String.Format("Unexpected exception in OnPropagateDeletes: {0}, {1}", syncName, ex.Message));
            }
        }
    }
}
