using System;
using System.Collections.ObjectModel;
using Catel.Data;
 
namespace RalleVan.Models
{
    /// <summary>
    /// Marked serializable, so restoring an instance relies on the protected constructor below.
    /// </summary>
    [Serializable]
    public class SyncModel : ModelBase
    {
        #region Constructors
        public SyncModel() { }

        /// <summary>
        /// Deserialization constructor, called by the serializer. Removing it breaks restoring a
        /// serialized SyncModel.
        /// </summary>
        protected SyncModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        #endregion
 
        #region Properties
        /// <summary>
        /// No default is registered, so this stays null until assigned. The same holds for
        /// FromFiles and ToFiles.
        /// </summary>
        public ObservableCollection<SyncFolderPairModel> SyncFolderPairs
        {
            get { return GetValue<ObservableCollection<SyncFolderPairModel>>(SyncFolderPairsProperty); }
            set { SetValue(SyncFolderPairsProperty, value); }
        }
        /// <summary>
        /// Register the SyncFolderPairs property so it is known in the class.
        /// </summary>
        public static readonly PropertyData SyncFolderPairsProperty = RegisterProperty("SyncFolderPairs", typeof(ObservableCollection<SyncFolderPairModel>));

        public MyDeviceModel Device1
        {
            get { return GetValue<MyDeviceModel>(Device1Property); }
            set { SetValue(Device1Property, value); }
        }
        /// <summary>
        /// Register the Device1 property so it is known in the class.
        /// </summary>
        public static readonly PropertyData Device1Property = RegisterProperty("Device1", typeof(MyDeviceModel));

        public MyDeviceModel Device2
        {
            get { return GetValue<MyDeviceModel>(Device2Property); }
            set { SetValue(Device2Property, value); }
        }
        /// <summary>
        /// Register the Device2 property so it is known in the class.
        /// </summary>
        public static readonly PropertyData Device2Property = RegisterProperty("Device2", typeof(MyDeviceModel));

        public ObservableCollection<FileModel> FromFiles
        {
            get { return GetValue<ObservableCollection<FileModel>>(FromFilesProperty); }
            set { SetValue(FromFilesProperty, value); }
        }
        /// <summary>
        /// Register the FromFiles property so it is known in the class.
        /// </summary>
        public static readonly PropertyData FromFilesProperty = RegisterProperty("FromFiles", typeof(ObservableCollection<FileModel>));

        public ObservableCollection<FileModel> ToFiles
        {
            get { return GetValue<ObservableCollection<FileModel>>(ToFilesProperty); }
            set { SetValue(ToFilesProperty, value); }
        }
        /// <summary>
        /// Register the ToFiles property so it is known in the class.
        /// </summary>
        public static readonly PropertyData ToFilesProperty = RegisterProperty("ToFiles", typeof(ObservableCollection<FileModel>));

        /// <summary>
        /// Defaults to 0. No range is enforced here, so any bounds on the value are up to the code
        /// that sets it.
        /// </summary>
        public int OverallCurrentProgress
        {
            get { return GetValue<int>(OverallCurrentProgressProperty); }
            set { SetValue(OverallCurrentProgressProperty, value); }
        }

        /// <summary>
        /// Register the OverallCurrentProgress property so it is known in the class.
        /// </summary>
        public static readonly PropertyData OverallCurrentProgressProperty = RegisterProperty("OverallCurrentProgress", typeof(int));

        /// <summary>
        /// Defaults to 0 until a connection is assigned.
        /// </summary>
        public int ConnectionID
        {
            get { return GetValue<int>(ConnectionIDProperty); }
            set { SetValue(ConnectionIDProperty, value); }
        }

        /// <summary>
        /// Register the ConnectionID property so it is known in the class.
        /// </summary>
        public static readonly PropertyData ConnectionIDProperty = RegisterProperty("ConnectionID", typeof(int));
 
        /// <summary>
        /// The counters are uint and registered with a default of 0. In an unchecked context,
        /// decrementing one at 0 wraps to 4294967295, so only count upward or check before
        /// subtracting.
        /// </summary>
        public uint FilesSent
        {
            get { return GetValue<uint>(FilesSentProperty); }
            set { SetValue(FilesSentProperty, value); }
        }
        /// <summary>
        /// Register the FilesSent property so it is known in the class.
        /// </summary>
        public static readonly PropertyData FilesSentProperty = RegisterProperty("FilesSent", typeof(uint), 0);

        public uint FilesReceived
        {
            get { return GetValue<uint>(FilesReceivedProperty); }
            set { SetValue(FilesReceivedProperty, value); }
        }
        /// <summary>
        /// Register the FilesReceived property so it is known in the class.
        /// </summary>
        public static readonly PropertyData FilesReceivedProperty = RegisterProperty("FilesReceived", typeof(uint), 0);

        public uint FilesRenamed
        {
            get { return GetValue<uint>(FilesRenamedProperty); }
            set { SetValue(FilesRenamedProperty, value); }
        }
        /// <summary>
        /// Register the FilesRenamed property so it is known in the class.
        /// </summary>
        public static readonly PropertyData FilesRenamedProperty = RegisterProperty("FilesRenamed", typeof(uint), 0);

        public uint FilesDeleted
        {
            get { return GetValue<uint>(FilesDeletedProperty); }
            set { SetValue(FilesDeletedProperty, value); }
        }
        /// <summary>
        /// Register the FilesDeleted property so it is known in the class.
        /// </summary>
        public static readonly PropertyData FilesDeletedProperty = RegisterProperty("FilesDeleted", typeof(uint), 0);

        /// <summary>
        /// The registration for Conflicts sits below Errors. Both default to 0.
        /// </summary>
        public uint Conflicts
        {
            get { return GetValue<uint>(ConflictsProperty); }
            set { SetValue(ConflictsProperty, value); }
        }

        public uint Errors
        {
            get { return GetValue<uint>(ErrorsProperty); }
            set { SetValue(ErrorsProperty, value); }
        }

        /// <summary>
        /// Register the Conflicts property so it is known in the class.
        /// </summary>
        public static readonly PropertyData ConflictsProperty = RegisterProperty("Conflicts", typeof(uint), 0);
        public static readonly PropertyData ErrorsProperty = RegisterProperty("Errors", typeof(uint), 0);

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public bool ClearResolutions
        {
            get { return GetValue<bool>(ClearResolutionsProperty); }
            set { SetValue(ClearResolutionsProperty, value); }
        }
        /// <summary>
        /// Register the ClearResolutions property so it is known in the class.
        /// </summary>
        public static readonly PropertyData ClearResolutionsProperty = RegisterProperty("ClearResolutions", typeof(bool), false);
        #endregion
    }
}
