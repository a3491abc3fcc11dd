/*
 * Drives one row of a folder-pair list. The view model wraps a FolderPairModel and uses Catel's
 * ViewModelToModel mapping to mirror the model's folders, roots, direction, sync flag and Guid.
 * Three commands each take the tapped pair as their parameter. The two folder commands open a
 * FolderPickerViewModel dialog seeded with that side's root and compare the picked path with the
 * pairs held by the parent FolderPairsViewModel. They then split the path into FolderRoot and
 * FolderRemainder and queue UpdateFolder on the thread pool. The direction command cycles the
 * pair's sync direction.
 */
namespace RalleVan.ViewModels
{
    using System;
    using System.Threading;

    using Catel.Data;
    using Catel.IoC;
    using Catel.MVVM;
    using Catel.MVVM.Services;

    using global::RalleVan.Common;
    using global::RalleVan.Localization;
    using global::RalleVan.Models;

    public class FolderPairViewModel : ViewModelBase
    {
        #region Constructors
        /// <summary>
        /// Without a model, the mapped properties hold only view-model values. SyncEnabled is set
        /// to true, which matches its registered default.
        /// </summary>
        public FolderPairViewModel()
            : base(true, false, false)
        {
            LeftFolderTapped = new Command<FolderPairModel>(OnLeftFolderTappedExecute);
            RightFolderTapped = new Command<FolderPairModel>(OnRightFolderTappedExecute);
            DirectionTapped = new Command<FolderPairModel>(OnDirectionTappedExecute);

            SyncEnabled = true;
        }

        /// <summary>
        /// Does the same set-up as the parameterless constructor, then attaches the given model.
        /// The commands act on the FolderPairModel passed as their parameter, not on this property.
        /// </summary>
        public FolderPairViewModel(FolderPairModel folderPairModel)
            : base(true, false, false)
        {
            LeftFolderTapped = new Command<FolderPairModel>(OnLeftFolderTappedExecute);
            RightFolderTapped = new Command<FolderPairModel>(OnRightFolderTappedExecute);
            DirectionTapped = new Command<FolderPairModel>(OnDirectionTappedExecute);

            SyncEnabled = true;

            this.FolderPairModel = folderPairModel;
        }
        #endregion
        /// <summary>
        /// [Model] marks this as the Catel model, and each property tagged
        /// ViewModelToModel("FolderPairModel") below reads and writes the model's same-named
        /// property. The setter is private, so only the constructor attaches a model.
        /// </summary>
        public static readonly PropertyData FolderPairModelProperty = RegisterProperty("FolderPairModel", typeof(FolderPairModel), null);
        [Model]
        public FolderPairModel FolderPairModel
        {
            get { return GetValue<FolderPairModel>(FolderPairModelProperty); }
            private set { SetValue(FolderPairModelProperty, value); }
        }

        public static readonly PropertyData LeftFolderProperty = RegisterProperty("LeftFolder", typeof(FolderModel), null);
        [ViewModelToModel("FolderPairModel")]
        public FolderModel LeftFolder
        {
            get { return GetValue<FolderModel>(LeftFolderProperty); }
            set { SetValue(LeftFolderProperty, value); }
        }

        public static readonly PropertyData RightFolderProperty = RegisterProperty("RightFolder", typeof(FolderModel), null);
        [ViewModelToModel("FolderPairModel")]
        public FolderModel RightFolder
        {
            get { return GetValue<FolderModel>(RightFolderProperty); }
            set { SetValue(RightFolderProperty, value); }
        }

        /// <summary>
        /// DirectionTapped changes Direction on the command's model parameter directly, so this
        /// property changes only through the mapping.
        /// </summary>
        public static readonly PropertyData DirectionProperty = RegisterProperty("Direction", typeof(FolderPairModel.Directions), null);
        [ViewModelToModel("FolderPairModel")]
        public FolderPairModel.Directions Direction
        {
            get { return GetValue<FolderPairModel.Directions>(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        /// <summary>
        /// Registered with a default of true, while the other properties here are registered with
        /// null.
        /// </summary>
        public static readonly PropertyData SyncEnabledProperty = RegisterProperty<bool>("SyncEnabled", typeof(bool), true);
        [ViewModelToModel("FolderPairModel")]
        public bool SyncEnabled
        {
            get { return GetValue<bool>(SyncEnabledProperty); }
            set { SetValue(SyncEnabledProperty, value); }
        }

        public static readonly PropertyData LeftFolderRootProperty = RegisterProperty("LeftFolderRoot", typeof(FolderModel), null);
        [ViewModelToModel("FolderPairModel")]
        public FolderModel LeftFolderRoot
        {
            get { return GetValue<FolderModel>(LeftFolderRootProperty); }
            set { SetValue(LeftFolderRootProperty, value); }
        }

        public static readonly PropertyData RightFolderRootProperty = RegisterProperty("RightFolderRoot", typeof(FolderModel), null);
        [ViewModelToModel("FolderPairModel")]
        public FolderModel RightFolderRoot
        {
            get { return GetValue<FolderModel>(RightFolderRootProperty); }
            set { SetValue(RightFolderRootProperty, value); }
        }

        public static readonly PropertyData GuidProperty = RegisterProperty("Guid", typeof(string), null);
        [ViewModelToModel("FolderPairModel")]
        public string Guid
        {
            get { return GetValue<string>(GuidProperty); }
            set { SetValue(GuidProperty, value); }
        }

        /// <summary>
        /// Returns a fixed string that does not depend on the pair.
        /// </summary>
        public override string Title { get { return "View model title"; } }  //View model title

        public Command<FolderPairModel> LeftFolderTapped { get; private set; } //Left folder tapped Command

        /// <summary>
        /// Method to invoke when the LeftFolderTapped command is executed.
        /// </summary>
        private void OnLeftFolderTappedExecute(FolderPairModel fpm)
        {
            try
            {
                if (fpm != null)
                {
                    String sPath = "";
                    Uri OtherImageURI = new Uri("pack://application:,,,/Assets/Other.png");
                    String sOtherFolderName = "[" + LanguageDictionary.Current.Translate<string>("14")+"]";
                    // Builds a local root entry with an empty path, a bracketed translated name
                    // and an image URI. The picker receives a clone of this entry next to the
                    // pair's LeftFolderRoot.
                    FolderModel OtherFolder = new FolderModel(sPath, sOtherFolderName, OtherImageURI, 0);
                    OtherFolder.IsLocal = true;
                    OtherFolder.bIsRoot = true;

                    FolderPickerViewModel fpvm = new FolderPickerViewModel(fpm.LeftFolderRoot, OtherFolder.Clone() as FolderModel);
                    // Without a left root the picker is never shown; only a warning is traced.
                    if (fpm.LeftFolderRoot != null)
                    {
                        // The picker starts at the left folder's root, not at its full
                        // root-plus-remainder path.
                        fpvm.InitialPath = fpm.LeftFolder.FolderRoot;
                        IUIVisualizerService service = this.GetService<IUIVisualizerService>();
                        service.ShowDialog(fpvm);

                        // A null SelectedPath after the dialog leaves the pair unchanged.
                        if (fpvm.SelectedPath != null)
                        {
                            // This is a hard cast, so a parent of any other type throws here and
                            // the outer catch logs it.
                            FolderPairsViewModel fpsvm = (FolderPairsViewModel) ParentViewModel;
                            foreach (FolderPairModel fpMod in fpsvm.FolderPairs)
                            {
                                // An existing pair's full path is its root plus its remainder, and
                                // it is compared with the picked path by exact, case-sensitive
                                // string equality. Every matching pair shows the same message
                                // dialog.
                                String sTempFP = fpMod.LeftFolder.FolderRoot + fpMod.LeftFolder.FolderRemainder;
                                if (sTempFP == fpvm.SelectedPath)
                                {
                                    TraceTool.TTrace.Error.Send("Duplicate Left Folder");

                                    RalleVan.Models.MetroMessageBoxModel msgMB = new RalleVan.Models.MetroMessageBoxModel();
                                    msgMB.MessageBoxTitle = LanguageDictionary.Current.Translate<string>("205");
                                    msgMB.MessageBoxMessage1 = LanguageDictionary.Current.Translate<string>("206");

                                    MetroMessageBoxDialogViewModel mmbdvm = new MetroMessageBoxDialogViewModel(msgMB);
                                    service.ShowDialog(mmbdvm);
                                }
                            }

                            // Inside the root, picking the root itself names the folder with its
                            // bracketed translated type and leaves bIsRoot unchanged. A deeper
                            // pick takes its name from PathHelper.GetFolderName and clears
                            // bIsRoot.
                            if (fpvm.SelectedPath.StartsWith(fpm.LeftFolderRoot.FolderRoot))
                            { 
                                if (fpvm.SelectedPath == fpm.LeftFolderRoot.FolderRoot)
                                {
                                    fpm.LeftFolder.FolderName = "[" + PathHelper.getTranslatedFolderType(PathHelper.GetFolderName(fpvm.SelectedPath)) + "]";
                                }
                                else
                                {
                                    fpm.LeftFolder.FolderName = PathHelper.GetFolderName(fpvm.SelectedPath);
                                    fpm.LeftFolder.bIsRoot = false;
                                }
                            }
                            else
                            {
                                // Outside the root, both root strings are emptied, so the
                                // remainder below becomes the whole picked path. LeftFolderRoot is
                                // an object on the pair, so later picks compare against an empty
                                // root, which StartsWith always matches.
                                fpm.LeftFolderRoot.FolderRoot = "";
                                fpm.LeftFolder.FolderRoot = "";
                                fpm.LeftFolder.FolderName = PathHelper.GetFolderName(fpvm.SelectedPath);
                                fpm.LeftFolder.bIsRoot = false;
                            }
                            // Example: root C:\Users\a\ and pick C:\Users\a\Docs give remainder
                            // Docs. Once the root has been cleared, pick D:\Data gives remainder
                            // D:\Data.
                            fpm.LeftFolder.FolderRemainder = fpvm.SelectedPath.Substring(fpm.LeftFolderRoot.FolderRoot.Length);

                            if (fpm.LeftFolder != null)
                            {
                                // UpdateFolder runs on a thread-pool thread, so the command
                                // returns without waiting for it. The lambda reads fpm.LeftFolder
                                // when the work item runs.
                                ThreadPool.QueueUserWorkItem(o => fpm.LeftFolder.UpdateFolder());
                            }
                        }
                    }
                    else
                    {
                        TraceTool.TTrace.Warning.Send("Left Root Folder not set in OnLeftFolderTappedExecute");
                    }
                }
                else
                {
                    TraceTool.TTrace.Warning.Send("Null FolderPairModel not set in OnLeftFolderTappedExecute");
                }
            }
            catch (Exception ee)
            {
                // Any exception is swallowed and logged with its message only, so the pair may be
                // left partly updated.
                TraceTool.TTrace.Error.Send("Error processing Left Folder in OnLeftFolderTappedExecute", ee.Message);
            }
        }

        public Command<FolderPairModel> RightFolderTapped { get; private set; } //Right folder tapped Command

        /// <summary>
        /// Method to invoke when the RightFolderTapped command is executed.
        /// </summary>
        private void OnRightFolderTappedExecute(FolderPairModel fpm)
        {
            try
            {
                // The as-cast yields null for a parent of another type, which skips the OS test
                // and selects the one-argument picker constructor.
                FolderPairsViewModel fpsvm = this.ParentViewModel as FolderPairsViewModel;
                // When the parent's second device reports MacOS, a message with an empty title is
                // shown through the default ServiceLocator. The command then returns before any
                // picker opens.
                if ((fpsvm != null) && (fpsvm.Device2.DeviceOSInt == (int)MyDeviceModel.OSTypes.MacOS))
                {
                    var serviceLocatorA = ServiceLocator.Default;
                    TraceTool.TTrace.Error.Send("Duplicate Right Folder");

                    RalleVan.Models.MetroMessageBoxModel msgMB = new RalleVan.Models.MetroMessageBoxModel();
                    msgMB.MessageBoxTitle = "";
                    msgMB.MessageBoxMessage1 = LanguageDictionary.Current.Translate<string>("209");

                    MetroMessageBoxDialogViewModel mmbdvm = new MetroMessageBoxDialogViewModel(msgMB);
                    IUIVisualizerService service = serviceLocatorA.ResolveType<IUIVisualizerService>();
                    service.ShowDialog(mmbdvm);

                    return;
                }


                if (fpm != null)
                {
                    FolderPickerViewModel fpvm = null;
                    if (fpsvm != null)
                    {
                        // When the parent is available, the picker is also offered the second
                        // device's OtherFolder entry.
                        fpvm = new FolderPickerViewModel(fpm.RightFolderRoot, fpsvm.Device2.OtherFolder);
                    }
                    else
                    {
                        fpvm = new FolderPickerViewModel(fpm.RightFolderRoot);
                    }

                    if (fpm.RightFolderRoot != null)
                    {
                        fpvm.InitialPath = fpm.RightFolder.FolderRoot;
                        IUIVisualizerService service = this.GetService<IUIVisualizerService>();
                        service.ShowDialog(fpvm);

                        if (fpvm.SelectedPath != null)
                        {
                            // Right-side paths are compared against the root and stored with
                            // forward slashes, so the duplicate test below compares that form.
                            String sFolderToCheck = fpvm.SelectedPath.Replace("\\", "/");
                            // Unlike the left side, the first match shows one message and ends the
                            // scan.
                            foreach (FolderPairModel fpMod in fpsvm.FolderPairs)
                            {
                                String sTempFP = fpMod.RightFolder.FolderRoot + fpMod.RightFolder.FolderRemainder;
                                if (sTempFP == sFolderToCheck)
                                {
                                    TraceTool.TTrace.Error.Send("Duplicate Right Folder");

                                    RalleVan.Models.MetroMessageBoxModel msgMB = new RalleVan.Models.MetroMessageBoxModel();
                                    msgMB.MessageBoxTitle = LanguageDictionary.Current.Translate<string>("205");
                                    msgMB.MessageBoxMessage1 = LanguageDictionary.Current.Translate<string>("206");

                                    MetroMessageBoxDialogViewModel mmbdvm = new MetroMessageBoxDialogViewModel(msgMB);
                                    service.ShowDialog(mmbdvm);

                                    break;
                                }
                            }

                            // The non-empty test is needed because every string starts with an
                            // empty root. This test uses the raw SelectedPath, while the folder
                            // names are taken from the forward-slash form.
                            if ((fpm.RightFolderRoot.FolderRoot != "") &&
                                (fpvm.SelectedPath.StartsWith(fpm.RightFolderRoot.FolderRoot)))
                            {
                                if (fpvm.SelectedPath == fpm.RightFolderRoot.FolderRoot)
                                {
                                    fpm.RightFolder.FolderName = "[" + PathHelper.getTranslatedFolderType(PathHelper.GetFolderName(sFolderToCheck)) + "]";
                                    
                                }
                                else
                                {
                                    fpm.RightFolder.FolderName = PathHelper.GetFolderName(sFolderToCheck);
                                    fpm.RightFolder.bIsRoot = false;
                                }
                            }
                            else
                            {
                                // Outside the root, the root becomes the //?/ prefix when the
                                // picker started under it and is emptied otherwise. The remainder
                                // then drops only that prefix.
                                if (fpvm.InitialPath.StartsWith(@"//?/"))
                                {
                                    fpm.RightFolderRoot.FolderRoot = @"//?/";
                                    fpm.RightFolder.FolderRoot = @"//?/";
                                }
                                else
                                {
                                    fpm.RightFolderRoot.FolderRoot = "";
                                    fpm.RightFolder.FolderRoot = "";
                                }

                                fpm.RightFolder.FolderName = PathHelper.GetFolderName(fpvm.SelectedPath);
                                fpm.RightFolder.bIsRoot = false;
                            }
                            // Replacing backslashes with slashes keeps the length, so root length
                            // is a valid cut point. Example: root /srv/data/ and pick
                            // /srv/data/docs give remainder docs; root //?/ and pick //?/C:/Work
                            // give remainder C:/Work.
                            fpm.RightFolder.FolderRemainder = sFolderToCheck.Substring(fpm.RightFolderRoot.FolderRoot.Length);

                            if (fpm.RightFolder != null)
                            {
                                // As on the left side, the refresh is queued on the thread pool
                                // and reads fpm.RightFolder when it runs.
                                ThreadPool.QueueUserWorkItem(o => fpm.RightFolder.UpdateFolder());
                            }
                        }
                    }
                    else
                    {
                        TraceTool.TTrace.Warning.Send("Right Root Folder not set in OnRightFolderTappedExecute");
                    }
                }
                else
                {
                    TraceTool.TTrace.Warning.Send("Null FolderPairModel not set in OnRightFolderTappedExecute");
                }
            }
            catch (Exception ee)
            {
                // Handled the same way as the left side: the exception is logged by message and
                // the pair may be partly changed.
                TraceTool.TTrace.Error.Send("Error processing Right Folder in OnRightFolderTappedExecute", ee.Message);
            }
        }
        public Command<FolderPairModel> DirectionTapped { get; private set; } //Direction tapped Command

        /// <summary>
        /// Method to invoke when the DirectionTapped command is executed.
        /// </summary>
        private void OnDirectionTappedExecute(FolderPairModel fm)
        {
            // Cycles the direction Bidirectional to Left to Right and back to Bidirectional on the
            // passed model. Any other enum value is left as it is.
            switch (fm.Direction)
            {
                case FolderPairModel.Directions.Bidirectional:
                    fm.Direction = FolderPairModel.Directions.Left;
                    break;

                case FolderPairModel.Directions.Left:
                    fm.Direction = FolderPairModel.Directions.Right;
                    break;

                case FolderPairModel.Directions.Right:
                    fm.Direction = FolderPairModel.Directions.Bidirectional;
                    break;
            }
        }
    }
}
