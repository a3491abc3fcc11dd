using System;
using Catel.Data;
using System.Collections.ObjectModel;

using RalleVan.Localization;
using DalviFen;

namespace RalleVan.Models
{
    /// <summary>
    /// A device with a display name, type and image, its top-level folders, and one slot per kind
    /// of folder. After any public constructor, TopFolders is a fresh empty collection.
    /// </summary>
    [Serializable]
    public class MyDeviceModel : ModelBase
    {
        #region Constructors
        /// <summary>
        /// The name comes from the translation entry "21"/"Text". If that resource key is missing,
        /// the name is empty instead of the constructor failing. The image defaults to Unknown.png
        /// from the application's own resources.
        /// </summary>
        public MyDeviceModel()
            : base()
        {
            try
            {
                this.DeviceName = LanguageDictionary.Current.Translate<string>("21", "Text");
            }
            catch (System.Windows.ResourceReferenceKeyNotFoundException)
            {
                this.DeviceName = "";
            }
            this.DeviceType = "";
            this.DeviceImage = new Uri("pack://application:,,,/Assets/Unknown.png");
            Init();
        }

        /// <summary>
        /// Copies name, type and image only. Folders, ConnectionID, UltraSyncDevice and the flags
        /// are not copied, and TopFolders starts empty.
        /// </summary>
        public MyDeviceModel(MyDeviceModel myDeviceModel)
            : base()
        {
            this.DeviceName = myDeviceModel.DeviceName;
            this.DeviceType = myDeviceModel.DeviceType;
            this.DeviceImage = myDeviceModel.DeviceImage;
            Init();
        }

        /// <summary>
        /// Chains to the default constructor, so the translation lookup, default image and Init run
        /// first and are then overwritten. Init therefore runs twice, and the second empty
        /// collection replaces the first.
        /// </summary>
        public MyDeviceModel(string deviceName, string deviceType, Uri deviceImage)
            : this()
        {
            this.DeviceName = deviceName;
            this.DeviceType = deviceType;
            this.DeviceImage = deviceImage;
            Init();
        }

        /// <summary>
        /// Each call replaces TopFolders with a new empty collection. Items in the previous
        /// collection are dropped, and views bound to it see a property change.
        /// </summary>
        private void Init()
        {
            TopFolders = new ObservableCollection<FolderModel>();
        }

        #endregion

        #region Serialization Constructor

        /// <summary>
        /// Init is not called, so TopFolders holds whatever was serialized, or null if nothing was.
        /// </summary>
        protected MyDeviceModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
       #region Device types may not be used since this became a static list

        public enum OSTypes
        {
            WindowsOS = 0,
            AndroidOS = 1,
            MacOS = 2,
            iOS = 3
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the DeviceName.
        /// </summary>
        public string DeviceName
        {
            get { return GetValue<string>(DeviceNameProperty); }
            set { SetValue(DeviceNameProperty, value); }
        }
        /// <summary>
        /// Register DeviceName as string.Empty
        /// </summary>
        public static readonly PropertyData DeviceNameProperty = RegisterProperty<string>("DeviceName", typeof(string), string.Empty);


        /// <summary>
        /// Gets or sets the DeviceType.
        /// </summary>
        public string DeviceType
        {
            get { return GetValue<string>(DeviceTypeProperty); }
            set { SetValue(DeviceTypeProperty, value); }
        }
        /// <summary>
        /// Registar DeviceType as null
        /// </summary>
        public static readonly PropertyData DeviceTypeProperty = RegisterProperty("DeviceType", typeof(string), null, null);


        /// <summary>
        /// Temporary devices only
        /// </summary>
        public int DeviceTypeInt
        {
            get { return GetValue<int>(DeviceTypeIntProperty); }
            set { SetValue(DeviceTypeIntProperty, value); }
        }
        /// <summary>
        /// Both integers default to 0 and are not set by any constructor.
        /// </summary>
        public static readonly PropertyData DeviceTypeIntProperty = RegisterProperty<int>("DeviceTypeInt", typeof(int),0);

        /// <summary>
        /// Temporary devices only
        /// </summary>
        public int DeviceOSInt
        {
            get { return GetValue<int>(DeviceOSIntProperty); }
            set { SetValue(DeviceOSIntProperty, value); }
        }
        public static readonly PropertyData DeviceOSIntProperty = RegisterProperty<int>("DeviceOSInt", typeof(int), 0);

        public Uri DeviceImage
        {
            get { return GetValue<Uri>(DeviceImageProperty); }
            set { SetValue(DeviceImageProperty, value); }
        }
        public static readonly PropertyData DeviceImageProperty = RegisterProperty("DeviceImage", typeof(Uri), null, null);
        
        
        /// <summary>
        /// UltraSyncDevice
        /// Remote interface used to connect to device
        /// </summary>
        public DiscoveredDevice UltraSyncDevice
        {
            get { return GetValue<DiscoveredDevice>(UltraSyncDeviceProperty); }
            set { SetValue(UltraSyncDeviceProperty, value); }
        }
        /// <summary>
        /// Register UltraSyncDevice as null
        /// </summary>
        public static readonly PropertyData UltraSyncDeviceProperty = RegisterProperty("UltraSyncDevice", typeof(DiscoveredDevice), null, null, false);
        
        
        /// <summary>
        /// Gets or sets the TopFolders collection.
        /// </summary>
        public ObservableCollection<FolderModel> TopFolders
        {
            get { return GetValue<ObservableCollection<FolderModel>>(TopFoldersProperty); }
            set { SetValue(TopFoldersProperty, value); }
        }
        /// <summary>
        /// Register TopFolders as null
        /// </summary>
        public static readonly PropertyData TopFoldersProperty = RegisterProperty("TopFolders", typeof(ObservableCollection<FolderModel>), null, null);


        /// <summary>
        /// Gets or sets the PicturesFolder.
        /// </summary>
        public FolderModel PicturesFolder
        {
            get { return GetValue<FolderModel>(PicturesFolderProperty); }
            set { SetValue(PicturesFolderProperty, value); }
        }
        /// <summary>
        /// Register PicturesFolder as null
        /// </summary>
        public static readonly PropertyData PicturesFolderProperty = RegisterProperty("PicturesFolder", typeof(FolderModel), null, null);


        /// <summary>
        /// Gets or sets the MusicFolder.
        /// </summary>
        public FolderModel MusicFolder
        {
            get { return GetValue<FolderModel>(MusicFolderProperty); }
            set { SetValue(MusicFolderProperty, value); }
        }
        /// <summary>
        /// Register MusicFolder as null
        /// </summary>
        public static readonly PropertyData MusicFolderProperty = RegisterProperty("MusicFolder", typeof(FolderModel), null, null);


        /// <summary>
        /// Gets or sets the VideoFolder.
        /// </summary>
        public FolderModel VideoFolder
        {
            get { return GetValue<FolderModel>(VideoFolderProperty); }
            set { SetValue(VideoFolderProperty, value); }
        }
        /// <summary>
        /// Register VideoFolder as null
        /// </summary>
        public static readonly PropertyData VideoFolderProperty = RegisterProperty("VideoFolder", typeof(FolderModel), null, null);


        /// <summary>
        /// Gets or sets the DocumentsFolder.
        /// </summary>
        public FolderModel DocumentsFolder
        {
            get { return GetValue<FolderModel>(DocumentsFolderProperty); }
            set { SetValue(DocumentsFolderProperty, value); }
        }
        /// <summary>
        /// Register DocumentsFolder as null
        /// </summary>
        public static readonly PropertyData DocumentsFolderProperty = RegisterProperty("DocumentsFolder", typeof(FolderModel), null, null);


        /// <summary>
        /// Gets or sets the OtherFolder.
        /// </summary>
        public FolderModel OtherFolder
        {
            get { return GetValue<FolderModel>(OtherFolderProperty); }
            set { SetValue(OtherFolderProperty, value); }
        }        
        /// <summary>
        /// Register OtherFolder as null
        /// </summary>
        public static readonly PropertyData OtherFolderProperty = RegisterProperty("OtherFolder", typeof(FolderModel), null, null);


        /// <summary>
        /// Gets or sets the connection id - TEMP
        /// </summary>
        public int ConnectionID
        {
            get { return GetValue<int>(ConnectionIDProperty); }
            set { SetValue(ConnectionIDProperty, value); }
        }
        /// <summary>
        /// Register ConnectionID as null
        /// </summary>
        public static readonly PropertyData ConnectionIDProperty = RegisterProperty("ConnectionID", typeof(int), null, null);

        /// <summary>
        /// Gets or sets the IsStillThere indicator
        /// </summary>
        public bool IsStillThere
        {
            get { return GetValue<bool>(IsStillThereProperty); }
            set { SetValue(IsStillThereProperty, value); }
        }
        /// <summary>
        /// Register IsStillThere as false
        /// </summary>
        public static readonly PropertyData IsStillThereProperty = RegisterProperty<bool>("IsStillThere", typeof(bool), false);

        #endregion
    }
}
