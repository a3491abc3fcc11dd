/*
 * Presents one FolderModel to a view. The constructor attaches the model, and every public
 * property except Title is tagged ViewModelToModel("FolderModel"), so Catel reads and writes the
 * model's same-named property. The view model adds no logic of its own. Counts, size, display
 * strings and image all come from whatever code changes the model, such as the folder handlers in
 * FolderPairViewModel, which set names and paths and queue UpdateFolder.
 */
namespace RalleVan.ViewModels
{
    using System;
    using System.Windows;
    using Catel.Data;
    using Catel.MVVM;

    using global::RalleVan.Common;
    using global::RalleVan.Models;
    using TraceTool;

    public class FolderViewModel : ViewModelBase
    {
        #region Constructors
        /// <summary>
        /// The model passed here is the only one this view model ever has, because the FolderModel
        /// setter is private.
        /// </summary>
        public FolderViewModel(FolderModel folderModel)
            : base(true, false, false)
        {
            FolderModel = folderModel;
        }
        #endregion
        public static readonly PropertyData FolderModelProperty = RegisterProperty("FolderModel", typeof(FolderModel), null);
        [Model]
        public FolderModel FolderModel
        {
            get { return GetValue<FolderModel>(FolderModelProperty); }
            private set { SetValue(FolderModelProperty, value); }
        }

        /// <summary>
        /// FolderRoot and FolderRemainder together form the folder's full path. FolderPairViewModel
        /// concatenates them for its duplicate checks and sets the remainder to the picked path
        /// minus the root.
        /// </summary>
        public static readonly PropertyData FolderRootProperty = RegisterProperty("FolderRoot", typeof(string), null);
        [ViewModelToModel("FolderModel")]
        public string FolderRoot
        {
            get { return GetValue<string>(FolderRootProperty); }
            set { SetValue(FolderRootProperty, value); }
        }

        public static readonly PropertyData FolderRemainderProperty = RegisterProperty("FolderRemainder", typeof(string), null);
        [ViewModelToModel("FolderModel")]
        public string FolderRemainder
        {
            get { return GetValue<string>(FolderRemainderProperty); }
            set { SetValue(FolderRemainderProperty, value); }
        }

        /// <summary>
        /// The pair handlers set this either to a bracketed translated folder type when the root
        /// itself is picked, or to a name taken from the picked path.
        /// </summary>
        public static readonly PropertyData FolderNameProperty = RegisterProperty("FolderName", typeof(string), null);
        [ViewModelToModel("FolderModel")]
        public string FolderName
        {
            get { return GetValue<string>(FolderNameProperty); }
            set { SetValue(FolderNameProperty, value); }
        }

        /// <summary>
        /// NumberOfFiles, NumberOfSubfolders and FolderSize are numeric, alongside the string
        /// properties FilesInfo and SizeInfo; nothing in this view model derives one form from the
        /// other.
        /// </summary>
        public static readonly PropertyData NumberOfFilesProperty = RegisterProperty("NumberOfFiles", typeof(int), null);
        [ViewModelToModel("FolderModel")]
        public int NumberOfFiles
        {
            get { return GetValue<int>(NumberOfFilesProperty); }
            set { SetValue(NumberOfFilesProperty, value); }
        }

        public static readonly PropertyData NumberOfSubfoldersProperty = RegisterProperty("NumberOfSubfolders", typeof(int), null);
        [ViewModelToModel("FolderModel")]
        public int NumberOfSubfolders
        {
            get { return GetValue<int>(NumberOfSubfoldersProperty); }
            set { SetValue(NumberOfSubfoldersProperty, value); }
        }        
        
        public static readonly PropertyData FilesInfoProperty = RegisterProperty("FilesInfo", typeof(string), null);
        [ViewModelToModel("FolderModel")]
        public string FilesInfo
        {
            get { return GetValue<string>(FilesInfoProperty); }
            set { SetValue(FilesInfoProperty, value); }
        }

        /// <summary>
        /// An unsigned 64-bit value, so it cannot be negative and can exceed the range of int.
        /// </summary>
        public static readonly PropertyData FolderSizeProperty = RegisterProperty("FolderSize", typeof(UInt64), null);
        [ViewModelToModel("FolderModel")]
        public UInt64 FolderSize
        {
            get { return GetValue<UInt64>(FolderSizeProperty); }
            set { SetValue(FolderSizeProperty, value); }
        }

        public static readonly PropertyData SizeInfoProperty = RegisterProperty("SizeInfo", typeof(string), null);
        [ViewModelToModel("FolderModel")]
        public string SizeInfo
        {
            get { return GetValue<string>(SizeInfoProperty); }
            set { SetValue(SizeInfoProperty, value); }
        }

        /// <summary>
        /// FolderPairViewModel builds entries with a pack URI to an image asset, which is the kind
        /// of value this property carries to the view.
        /// </summary>
        public static readonly PropertyData ImageUriProperty = RegisterProperty("ImageUri", typeof(Uri), null);
        [ViewModelToModel("FolderModel")]
        public Uri ImageUri
        {
            get { return GetValue<Uri>(ImageUriProperty); }
            set { SetValue(ImageUriProperty, value); }
        }

        public static readonly PropertyData bDoProgressProperty = RegisterProperty("bDoProgress", typeof(bool), null);
        [ViewModelToModel("FolderModel")]
        public bool bDoProgress
        {
            get { return GetValue<bool>(bDoProgressProperty); }
            set { SetValue(bDoProgressProperty, value); }
        }

        /// <summary>
        /// A WPF Visibility value rather than a bool, so a view can bind it directly to an
        /// element's Visibility.
        /// </summary>
        public static readonly PropertyData ShowGraphicProperty = RegisterProperty("ShowGraphic", typeof(Visibility), null);
        [ViewModelToModel("FolderModel")]
        public Visibility ShowGraphic
        {
            get { return GetValue<Visibility>(ShowGraphicProperty); }
            set { SetValue(ShowGraphicProperty, value); }
        }

        public static readonly PropertyData FolderTypeProperty = RegisterProperty("FolderType", typeof(FolderModel.FolderTypes), null);
        [ViewModelToModel("FolderModel")]
        public FolderModel.FolderTypes FolderType
        {
            get { return GetValue<FolderModel.FolderTypes>(FolderTypeProperty); }
            set { SetValue(FolderTypeProperty, value); }
        }
        /// <summary>
        /// Returns a fixed string that does not vary with the folder.
        /// </summary>
        public override string Title { get { return "FolderViewModel"; } }
    }
}
